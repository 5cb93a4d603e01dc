// Stand-in for Ferr2D's path terrain (the mesh is art; only its vertex colour is kept).
using UnityEngine;

public class Ferr2DT_PathTerrain : MonoBehaviour {
	public Color vertexColor = Color.white;
}
