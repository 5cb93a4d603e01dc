using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CPC_WayPoint : MonoBehaviour
{
	private Vector3 originalPosition;

	// this is the object being moved along the path
	public Transform selectedCamera;

	// if enabled then the rotation of the selected camera is also modified along the path
	public bool rotationEffect;
	private Rigidbody2D selectedRigidBody;

	public Transform target;
	public bool playOnAwake;

	public Vector3 offset = Vector3.zero;
	public CPC_Visual visual;

	// if the path end position reaches the start position then the camera position jumps back to the start
	public bool looped;

	// choose what to do after the last waypoint of the path has been reached
	public CPC_EAfterLoop afterLoop;
	public float playOnAwakeTime = 10f;

	// the current waypoint index where the camera is at any point in time
	private int currentWaypointIndex;

	// value between 0 and 1 representing the proportion of that current way point that the camera has made.
	private float currentTimeInWaypoint;

	// amount of time each point in the path will take. If not equal then some points will appear to move faster
	private float timePerSegment;

	// all the parameters for each key bezier point such as the curve type, rotation etc.
	public List<CPC_Point> points = new List<CPC_Point> ();

	public List<EventDelegate> OnCompletePath = new List<EventDelegate> ();

	public List<EventDelegate> OnReachedWaypoint = new List<EventDelegate> ();

	private bool paused;
	private bool playing;

	// start playing from a specific time in the path
	public float startTime;

	// play the path in reverse order
	public bool revert;

	// revert the path to the reverted state and vice verse when completed
	public bool revertOnComplete;
	public bool alwaysShow = true;

	// copy the previous waypont and use it in this one
	public void CopyFrom(CPC_WayPoint copyFrom)
	{			
		points = new List<CPC_Point> (copyFrom.points.ToArray ());
		offset = copyFrom.offset;

		// some parameters from the inspector
		revert = copyFrom.revert;
		revertOnComplete = copyFrom.revertOnComplete;
		excuteOnce = copyFrom.excuteOnce;
		startTime = copyFrom.startTime;

		playOnAwakeTime = copyFrom.playOnAwakeTime;
		looped = copyFrom.looped;
		alwaysShow = copyFrom.alwaysShow;
	}

	// if a camera is set as the target then this is return becasue the origin is set at its location
	public Transform GetTarget()
	{		
		if (selectedCamera) {			
			return selectedCamera;
		} else {			
			return transform;
		}
	}

	// play the path when awaking
	void Start()
	{		
		Init ();
		if (playOnAwake) {			
			PlayPath (playOnAwakeTime);
		}
	}

	// play once when an event occurs
	public bool excuteOnce;
	private bool played;
	private Vector2 intersectedPoint = Vector2.zero;

	public bool IsIntersected(Vector2 from, Vector2 to, ref Vector2 result, ref Vector2 point)
	{		
		intersectedPoint = Vector2.zero;
		var intersects = 0;
		for (var i = 0; i < points.Count; i++) {
			Vector2 segment, toCenter, normal;
			if (i + 1 < points.Count) {				
				// Every segment is tested, including the closing one from last to first, whatever
				// looped is.
				intersects = LineUtils.GetIntersection (from, to, (Vector2)points [i].position, (Vector2)points [i + 1].position, ref intersectedPoint);					
				segment = (Vector2)(points [i + 1].position - points [i].position);
				var center = new Vector2(points[i].position.x, points[i].position.y) +  segment * 0.5f;
				toCenter = (center - from).normalized;
				// Rotating the segment direction by Cross with back gives (y, -x). A segment along
				// +x gets the normal (0, -1).
				normal = (Vector2)Vector3.Cross (Vector3.back, segment.normalized);					
			} else {				
				intersects = LineUtils.GetIntersection (from, to, (Vector2)points [i].position, (Vector2)points [0].position, ref intersectedPoint);									
				segment = (Vector2)(points [0].position - points [i].position);
				var center = new Vector2(points[i].position.x, points[i].position.y) +  segment * 0.5f;
				toCenter = (center - from).normalized;
				normal = (Vector2)Vector3.Cross (Vector3.back, segment.normalized);				
			}
			var dir = (to - from);
			var angle = Mathf.Acos (Vector2.Dot (normal, toCenter)) * Mathf.Rad2Deg;
			// Above 90 degrees the normal points back toward from, and result is pushed against
			// it.
			if (angle > 90f) {
				result = result - normal;
			}
			if (intersects == 1) {									
				var segmentAngle = Mathf.Acos (Vector2.Dot (segment.normalized, dir.normalized)) * Mathf.Rad2Deg;					
				// Adds whichever sense of the segment direction lies within 90 degrees of the line
				// from to.
				if (segmentAngle > 90f) {										
					result = result + -segment.normalized;
				} else {										
					result = result + segment.normalized;
				}			
				point = intersectedPoint;										
			}
		}

		// intersects is overwritten for each segment, so the returned flag is that of the closing
		// segment, while point keeps the last hit found.
		return intersects == 1;		
	}

	// set the key curve types for each point which allows for easier modifications in the inspector
	public void Init()
	{
		if (selectedCamera) {			
			// With a Rigidbody2D, motion goes through MovePosition and MoveRotation instead of the
			// transform.
			selectedRigidBody = selectedCamera.GetComponent<Rigidbody2D> ();                                            
		}
		foreach (CPC_Point point in points) {			
			// Linear types replace any edited curve with the identity curve.
			if (point.curveTypeRotation == CPC_ECurveType.Linear) {				
				point.rotationCurve = AnimationCurve.Linear (0, 0, 1, 1);
			}
			if (point.curveTypePosition == CPC_ECurveType.Linear) {				
				point.positionCurve = AnimationCurve.Linear (0, 0, 1, 1);
			}
		}
	}

	public void StartPath()
	{		
		// True unless excuteOnce is set and the path has already been played once.
		if ((excuteOnce) && (!played) || !excuteOnce) {			
			PlayPath (playOnAwakeTime);
		}
	}

	public void PlayPath(float time)
	{			
		// Without a camera nothing starts, and played stays false.
		if (!selectedCamera) {			
			return;
		}

		if (time <= 0f) {			
			time = 0.001f; // method breaks if the time is zero
		}		

		paused = false;
		playing = true;
		played = true;
		// Ensures only one FollowPath runs at a time.
		StopAllCoroutines ();
		StartCoroutine (FollowPath (time));
	}

	public void StopPath()
	{		
		playing = false;
		paused = false;
		StopAllCoroutines ();
	}

	public void RevertPath(bool reverted)
	{		
		revert = reverted;
	}

	// update the time the camera takes to move from one waypoint to the next waypoint
	public void UpdateTimeInSeconds(float seconds)
	{		
		// Segment count is points.Count when looped, because the last point joins back to the
		// first, and points.Count - 1 otherwise. For example, 10 seconds over 5 points gives 2.5
		// per segment, or 2 when looped.
		timePerSegment = seconds / (looped ? points.Count : points.Count - 1);
	}

	// pause the path
	public void PausePath()
	{			
		paused = true;
		playing = false;
	}

	// resume follow path and other coroutines
	public void ResumePath()
	{				
		// Resuming only restores playing if the path was actually paused.
		if (paused) {			
			playing = true;
		}		
		paused = false;
	}

	public bool IsPaused()
	{	
		return paused;
	}

	public bool IsPlaying()
	{		
		return playing;
	}

	public int GetCurrentWayPoint()
	{		
		return currentWaypointIndex;
	}

	public float GetCurrentTimeInWaypoint()
	{		
		return currentTimeInWaypoint;
	}

	public void SetCurrentWayPoint(int value)
	{
		currentWaypointIndex = value;
	}

	public void SetCurrentTimeInWaypoint(float value)
	{		
		currentTimeInWaypoint = value;
	}

	// refresh the camera position from its original position
	public void RefreshTransform()
	{				
		if (selectedRigidBody) {			
			selectedRigidBody.MovePosition (GetOriginalPosition () + GetBezierPosition (currentWaypointIndex, currentTimeInWaypoint) + offset);
			if (rotationEffect) {				
				selectedRigidBody.MoveRotation (GetLerpRotation (currentWaypointIndex, currentTimeInWaypoint).eulerAngles.z);
			}
		} else {			
			selectedCamera.transform.position = GetOriginalPosition () + GetBezierPosition (currentWaypointIndex, currentTimeInWaypoint) + offset;
			if (rotationEffect) {
				selectedCamera.transform.rotation = GetLerpRotation (currentWaypointIndex, currentTimeInWaypoint);
			}
		}
	}

	public Vector2 GetDirection()
	{		
		var next = revert ? currentWaypointIndex - 1 : currentWaypointIndex + 1 ;
		if (next < 0) {			
			next = points.Count - 1;
		}
		if (next >= points.Count) {			
			next = 0;
		}
		return (Vector2)(points [next].position - points [currentWaypointIndex].position);
	}

	IEnumerator _PausePath()
	{			
		paused = true;
		playing = false;
		yield return 0;
	}

	private Vector3 GetOriginalPosition()
	{		
		// Path points are relative to the parent's position, or to the world origin without a
		// parent.
		originalPosition = selectedCamera.parent ? selectedCamera.transform.parent.position : Vector3.zero;
		return originalPosition;
	}

	private IEnumerator FollowPath(float time)
	{		
		UpdateTimeInSeconds (time);
		// Splits startTime into a segment index and a 0 to 1 fraction. For example, startTime 6
		// with 2.5 per segment gives index 2 and fraction (6 - 5) / 2.5 = 0.4.
		currentWaypointIndex = (int)(startTime / timePerSegment);
		if (revert && points.Count > 2) {						
			var count = points.Count;
			// In reverse with more than two points, start one segment earlier, wrapping below
			// zero. Index 0 of 4 points becomes 3.
			currentWaypointIndex = (currentWaypointIndex - 1 + count) % count;
		}
		currentTimeInWaypoint = Mathf.Max (Mathf.Min ((startTime - currentWaypointIndex * timePerSegment) / (timePerSegment), 1), 0);

		if (revert) {			
			// In reverse the fraction is measured from the far end of the segment.
			currentTimeInWaypoint = 1f - currentTimeInWaypoint;
		}

		while (currentWaypointIndex < points.Count && currentWaypointIndex >= 0) {			
			while (currentTimeInWaypoint < 1f) {				
				if (!paused) {					
					// The fraction advances by frame time only while not paused, so a pause holds
					// the camera in place while frames keep yielding.
					currentTimeInWaypoint += Time.deltaTime / timePerSegment;
					// Reverse playback evaluates the same segment from its end back toward its
					// start point.
					var value = revert ? (1f - currentTimeInWaypoint) : currentTimeInWaypoint;
					if (selectedRigidBody) {                        
						selectedRigidBody.MovePosition (GetOriginalPosition () + (GetBezierPosition (currentWaypointIndex, value) + offset));
						if (rotationEffect) {							
							selectedRigidBody.MoveRotation (GetLerpRotation (currentWaypointIndex, value).eulerAngles.z);
						}
					} else {						
						selectedCamera.transform.position = GetOriginalPosition () + (GetBezierPosition (currentWaypointIndex, value) + offset);
						if (rotationEffect) {							
							selectedCamera.transform.rotation = GetLerpRotation (currentWaypointIndex, value);
						}						
					}
				}
		       	yield return 0;
			}	

			// set up for the next way point
			currentTimeInWaypoint = 0;
			// change the next "next" waypoint for non looping curves			
			if (revert) {				
				currentWaypointIndex--;
			} else {				
				currentWaypointIndex++;
			}

			// GetNextIndex wraps the last index to 0, so stopping here keeps an open path off the
			// closing segment. The move either finishes or turns back.
			if ((currentWaypointIndex == points.Count - 1) && !revert && !looped) {				
				
				if (revertOnComplete) {				
					if (points.Count > 2) {						
						// Turning back resumes at the final segment, which is then run backwards
						// from its end.
						currentWaypointIndex = points.Count - 2;
					} else {						
						currentWaypointIndex = 0;
					}
					RevertPath (!revert);
				} else {					
					EventDelegate.Execute (OnCompletePath);
					break;
				}			
			}

			if ((currentWaypointIndex < 0) && revert && !looped) { 				
				if (revertOnComplete) {					
					currentWaypointIndex = 0;
					RevertPath (!revert);
				} else {					
					EventDelegate.Execute (OnCompletePath);
					break;
				}			
			}

			// if on the last point then get the position of the next point which is the first point
			if ((currentWaypointIndex == points.Count) && !revert && afterLoop == CPC_EAfterLoop.RepeatLoop) {				
				currentWaypointIndex = 0;
			}

			if ((currentWaypointIndex < 0) && revert && afterLoop == CPC_EAfterLoop.RepeatLoop) {				
				currentWaypointIndex = points.Count - 1;
			}
			// Fires after every finished segment, including after a wrap, but not when the path
			// completes through break.
			EventDelegate.Execute (OnReachedWaypoint);
		}

		StopPath ();
	}

	// if on the last point then get the position of the first point
	int GetNextIndex(int index)
	{		
		if (index == points.Count - 1) {
			return 0;
		} else {
			return index + 1;
		}
	}

	// return the rotation at a certain percentage along the path
	public Quaternion GetRotation(float percent)
	{	
		// For example, 5 open points give an interval of 0.25, so percent 0.6 gives I = 2 and T =
		// 0.4.
		var interval = (looped ? 1f / points.Count : 1f / (points.Count - 1));
		int I = (int)(percent / interval); 			
		float T = (percent - (I * interval)) / interval;                                // percentage through the segment of the path (0-1)
		return GetLerpRotation (I, T);
	}

	// return the position at a certain percentage along the path
	public Vector3 GetPosition(float percent, bool curverd = true)
	{
		var interval = (looped ? 1f / points.Count : 1f / (points.Count - 1));
		int I = (int)(percent / interval); 			
		float T = (percent - (I * interval)) / interval;                                // percentage through the segment of the path (0-1)			
		return GetBezierPosition (I, T, curverd) + offset;
	}

	public float GetLength()
	{
		return 0;
	}

	// calculate the position of the camera based on time in the current segment of the path
	// time is the percentage between 0 and 1 that the current position is along the segment
	// pointIndex is the segment index at which the position is calculated
	private Vector3 GetBezierPosition(int pointIndex, float time, bool curved = true)
	{				
		var t = curved ? points [pointIndex].positionCurve.Evaluate (time) : time;		
		var nextPoint = GetNextIndex (pointIndex);		
		return Vector3.Lerp (points [pointIndex].position, points [nextPoint].position, t);
	}

	private Quaternion GetLerpRotation(int pointIndex, float time)
	{		
		// Uses the start point's curve. Unclamped, so curve values outside 0 to 1 overshoot the
		// two rotations.
		return Quaternion.LerpUnclamped (points [pointIndex].rotation, points [GetNextIndex(pointIndex)].rotation, points [pointIndex].rotationCurve.Evaluate (time));
	}
}
