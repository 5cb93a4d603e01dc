/*
 * Places one level segment at runtime and fits it to its neighbours. Awake brings paired terrain
 * links at the edges to the same height, works out the "Objs" root's offset from the links'
 * average position, and flips gate colours so they alternate from segment to segment. SetPosition
 * moves the segment so its enter gate lands on a given point. It then snaps its entry terrain to
 * the exit link positions that the previous segment stored in ProcedureManager, stores its own
 * exit links for the next segment, and re-centres the entity root. Start switches off food,
 * spawners and creatures in segments the player has already passed.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Ferr;
public class ProcedureSegment : MonoBehaviour {
	public SegmentGate enter;
	public SegmentGate exit;
	public List<TerrainLink> links = new List<TerrainLink>();
	[HideInInspector]
	public int seq;
	private Transform entityRoot;
	public GameObject checkPointerLoader;
	public SceneType scene;
	public float limitedTime;
	public GameObject background;
	/// <summary>
	/// Shared by every segment: holds the exit gate colour of the last segment that ran CheckGrid.
	/// </summary>
	private static bool isBlack = false;
	public CPC_WayPoint path;
	/// <summary>
	/// Offset from the average link position to the entity root; it is set in Awake and applied
	/// again in SetPosition.
	/// </summary>
	private Vector3 centerDelta = Vector3.zero;
	public float cameraSize = 11f;
	public Vector2 cameraOffset = Vector2.zero;
	public float maxCameraSize = 14.5f;
	[HideInInspector]
	public string displayName = string.Empty;
	public float estimateTime = 60f;

	/// <summary>
	/// Searches up the parents and returns null for a transform that is not inside a segment.
	/// </summary>
	public static Transform GetSegmentRoot(Transform from) {
		ProcedureSegment segment = from.GetComponentInParent<ProcedureSegment>();
		if(segment != null)
			return segment.transform;

		return null;
	}

	void OnDestroy() {
		links.Clear();
		checkPointerLoader = null;
		entityRoot = null;
		enter = null;
		exit = null;
	}

	private int GetLinkTypeCnt(TerrainLinkType type) {
		int cnt = 0;
		for(int i = 0; i < links.Count; i++) {
			if(links[i].type == type) cnt++;
		}
		return cnt;
	}

	void Awake() {

		entityRoot = transform.Find("Objs");
		if(links.Count > 0 && entityRoot) {
			float leftY = 0f;
			float rightY = 0f;
			int alive = 0;
			centerDelta = Vector3.zero;
			for(int i = 0; i < links.Count; i++) {
				if(links[i] == null) {
					Debug.LogError("Terrain link is none " + gameObject.name);
					continue;
				}
				alive++;
				// ExitLeft heights go into leftY and EnterLeft heights into rightY. The Right
				// types only fill a value that is still 0, so a link sitting at exactly y = 0
				// counts as unset.
				if(links[i].type == TerrainLinkType.ExitLeft) {
					leftY = links[i].transform.position.y;
				} else if(links[i].type == TerrainLinkType.EnterLeft) {
					rightY = links[i].transform.position.y;
				} else if(links[i].type == TerrainLinkType.ExitRight) {
					if(leftY == 0f) leftY = links[i].transform.position.y;
				} else if(links[i].type == TerrainLinkType.EnterRight) {
					if(rightY == 0f) rightY = links[i].transform.position.y;
				}
			}

			// ExitRight links take leftY and EnterRight links take rightY, so each pair shares one
			// height. For example, ExitLeft at y 2 moves an ExitRight at y 3 down to y 2. All live
			// link positions are then added up.
			for(int i = 0; i < links.Count; i++) {
				if(links[i] == null) continue;
				if(links[i].type == TerrainLinkType.ExitRight) {
					links[i].transform.position = new Vector3(links[i].transform.position.x, leftY, links[i].transform.position.z);
				} else if(links[i].type == TerrainLinkType.EnterRight) {
					links[i].transform.position = new Vector3(links[i].transform.position.x, rightY, links[i].transform.position.z);
				}
				centerDelta += links[i].transform.position;
			}
			// Example: links at (0,0) and (10,2) with the root at (5,4,z) give a centre of (5,1,0)
			// and a delta of (0,3,z), so the root's z is carried in the delta.
			if(alive > 0) {
				centerDelta.z = 0;
				centerDelta /= alive;
				centerDelta = entityRoot.transform.position - centerDelta;
			}
		}

		if(path) {
			// Sets the path's parent to local z -7 and keeps its x and y.
			path.transform.parent.localPosition = new Vector3(path.transform.parent.localPosition.x, path.transform.parent.localPosition.y, -7);
		}
		CheckGrid();
	}

	/// <summary>
	/// If this enter gate matches the previous segment's exit colour, both gates are flipped and
	/// the background path shifts half a grid cell along x. The exit colour is then stored for the
	/// next segment.
	/// </summary>
	private void CheckGrid() {
		if(enter && enter.isBlack == isBlack) {
			enter.isBlack = !enter.isBlack;
			if(exit) exit.isBlack = !exit.isBlack;
			if(background) {
				Ferr2D_Path path = background.GetComponent<Ferr2D_Path>();
				if(path) path.MoveHalfGrid(new Vector2(1,0));
			}
		}

		if(exit) {
			isBlack = exit.isBlack;
		}
	}

	// Use this for initialization
	void Start () {
		if(enter  == null ||
			exit == null)
			throw new Exception("Segment's gate not set properly! " + gameObject);

		// Segments with a seq below the current visited index have been passed, so their food is
		// hidden, doors flipped, spawners capped at zero, creatures and their cars hidden, and
		// areas revealed at once.
		if(seq < ProcedureManager.GetInstance().GetCurrentVisitedIndex()) {

			Food[] foods = entityRoot ? entityRoot.gameObject.GetComponentsInChildren<Food>() : null;
			if(foods != null) {
				for(int i = 0; i < foods.Length; i++) {
					foods[i].gameObject.SetActive(false);
				}
			}

			Door[] doors = entityRoot ? entityRoot.gameObject.GetComponentsInChildren<Door>() : null;
			if(doors != null) {
				for(int i = 0; i < doors.Length; i++) {
					doors[i].ChangeToOpposide();
				}
			}

			Spawner[] spawners = entityRoot ? entityRoot.gameObject.GetComponentsInChildren<Spawner>() : null;
			if(spawners != null) {
				for(int i = 0; i < spawners.Length; i++) {
					spawners[i].maxExistCount = 0;
				}
			}
	
			Creature[] creatures = entityRoot ? entityRoot.gameObject.GetComponentsInChildren<Creature>() : null;
			if(creatures != null) {
				for(int i = 0; i < creatures.Length; i++) {
					Car car = creatures[i].GetComponentInParent<Car>();
					if(car) car.gameObject.SetActive(false);
					creatures[i].gameObject.SetActive(false);
				}
			}

			AreaEntity[] areas = gameObject.GetComponentsInChildren<AreaEntity>();
			if(areas != null) {
				for(int i = 0; i < areas.Length; i++) {
					areas[i].RevealImmidately();
				}
			}
		}

		// The camera size and offset from this segment are applied only while ProcedureManager is
		// not activated.
		if(!ProcedureManager.GetInstance().activated) {
			CameraManager.GetInstance().SetTargetSize(cameraSize);
			CameraManager.GetInstance().SetTargetOffset(cameraOffset);
		}
	}

	void OnEnterCheckPointer(object sender) {
			if(ProcedureManager.GetInstance().GetLastRecordIndex() != seq) {
				return;
			}
	}

	/// <summary>
	/// Returns Vector3.zero when there is no loader or CheckPointer, which callers cannot tell
	/// apart from a real origin.
	/// </summary>
	public Vector3 GetCheckPointerPosition() {
		if(checkPointerLoader == null) return Vector3.zero;
		CheckPointer cp = checkPointerLoader.GetComponentInChildren<CheckPointer>();
		if(cp) {
			return cp.transform.position + cp.birthOffset;
		}
		return Vector3.zero;
	}

	public void ActivateCheckPointer() {
		if(checkPointerLoader == null) return;
		CheckPointer cp = checkPointerLoader.GetComponentInChildren<CheckPointer>();
		if(cp) {
			cp.Activate(true);
		}
		return;
	}

	public void TransitionCheckPointer() {
		if(checkPointerLoader == null) return;
		CheckPointer cp = checkPointerLoader.GetComponentInChildren<CheckPointer>();
		if(cp) {
			cp.Transition();
		}
	}

	/// <summary>
	/// Needs enter to be set: the whole segment moves in x and y only, until the enter gate sits on
	/// position.
	/// </summary>
	public void SetPosition(Vector3 position) {
		Vector3 delta = position - enter.transform.position;
		delta.z = 0;
		transform.position += delta;
		if(links != null) {
			int alive = 0;
			for(int i = 0; i < links.Count; i++) {
				if(links[i] == null) continue;
				alive++;
				Vector3 linkPos = Vector3.zero;
				// The Ferr2D_Path holding an entry link is moved by the gap to the stored link
				// position. A stored Vector3.zero means no link and skips the snap.
				if(links[i].type == TerrainLinkType.EnterLeft) {
					linkPos = ProcedureManager.GetInstance().GetLeftLinkPosition();
					Ferr2D_Path path = links[i].GetComponentInParent<Ferr2D_Path>();
					if(linkPos != Vector3.zero && path) {
						delta = linkPos - links[i].transform.position;
						delta.z = 0;
						path.transform.position += delta;
					}
				} 
				if(links[i].type == TerrainLinkType.EnterRight) {
					linkPos = ProcedureManager.GetInstance().GetRightLinkPosition();
					Ferr2D_Path path = links[i].GetComponentInParent<Ferr2D_Path>();
					if(linkPos != Vector3.zero && path) {
						delta = linkPos - links[i].transform.position;
						delta.z = 0;
						path.transform.position += delta;
					}
				}
			}
			// With fewer than four live links, the stored positions are cleared first, so the next
			// segment only snaps to exits that this segment writes.
			if(alive < 4) {
				ProcedureManager.GetInstance().SetLeftLinkPosition(Vector3.zero);
				ProcedureManager.GetInstance().SetRightLinkPosition(Vector3.zero);
			}

			// Stores this segment's exit link positions for the next segment's SetPosition.
			for(int i = 0; i < links.Count; i++) {
				if(links[i] == null) continue;
				if(links[i].type == TerrainLinkType.ExitLeft) {
					ProcedureManager.GetInstance().SetLeftLinkPosition(links[i].transform.position);
				}
				if(links[i].type == TerrainLinkType.ExitRight) {
					ProcedureManager.GetInstance().SetRightLinkPosition(links[i].transform.position);
				}
			}

			if(entityRoot) {

				// The centre is computed after the snapping above, so the entity root follows the
				// moved terrain.
				Vector3 center = Vector3.zero;
				for(int i = 0; i < links.Count; i++) {
						if(links[i] == null) continue;
						center += links[i].transform.position;
				}
				// With zero or one live link, the entity root keeps the position the segment move
				// gave it.
				if(alive == 0 || alive == 1) return;
				center.z = 0;
				center /= alive;
				entityRoot.transform.position = center + centerDelta;
			}
		}
	}

	/// <summary>
	/// Sets the same triggered flags that SegmentGate latches on player contact, and HasEntered and
	/// HasLeaved read them.
	/// </summary>
	public void Enter() {
		enter.triggered = true;
	}

	public void Leave() {
		exit.triggered = true;
	}

	public bool HasEntered() {
		return enter.triggered;
	}

	public bool HasLeaved() {
		return exit.triggered;
	}
}
