// Stand-in for Ferr2D's path component; the terrain mesh and its checker texture are art, so a half-grid move has nothing to shift here.
using UnityEngine;

public class Ferr2D_Path : MonoBehaviour {
	public void MoveHalfGrid(Vector2 dir) {
	}
}

namespace Ferr {
	public static class Ferr2D { }
}
