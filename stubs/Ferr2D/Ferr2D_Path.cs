// Stand-in for Ferr2D's path component; the terrain mesh and its checker texture are art, so a half-grid move only shifts the texture offset.
using UnityEngine;

public class Ferr2D_Path : MonoBehaviour {
	public Vector2 gridOffset;

	public void MoveHalfGrid(Vector2 dir) {
		gridOffset += dir * 0.5f;
	}
}

namespace Ferr {
	public static class Ferr2D { }
}
