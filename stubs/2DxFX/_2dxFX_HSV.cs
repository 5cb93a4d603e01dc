// Stand-in for 2DxFX's HSV sprite shader effect (settings only; shading is art).
using UnityEngine;

public class _2dxFX_HSV : MonoBehaviour {
	public float _ValueBrightness = 1f;
	public bool ActiveChange = true;
}
