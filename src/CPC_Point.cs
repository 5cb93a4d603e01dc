/*
 * A serializable path point: a position, a rotation starting as identity, and a curve type with
 * its AnimationCurve for position and for rotation.
 */
using System;
using UnityEngine;

[Serializable]
public class CPC_Point
{
	public Vector3 position;
	public Quaternion rotation = Quaternion.identity;
	public CPC_ECurveType curveTypePosition;
	public CPC_ECurveType curveTypeRotation;
	public AnimationCurve positionCurve;
	public AnimationCurve rotationCurve;
}
