// Stand-in for 2DxFX's shiny reflection sprite shader effect (settings only; shading is art).
using UnityEngine;

public class _2dxFX_Shiny_Reflect : MonoBehaviour {
	public float ShinyLightCurveTime;
	public float AnimationSpeedReduction = 3f;
}
