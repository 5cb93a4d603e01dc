/*
 * Holds a weighted pool of segment parts, each with a name, an integer weight and camp and boss
 * flags. Select draws an index by weight from the parts not yet in records. Record marks a draw
 * and empties records once it holds as many entries as there are parts, so repeated draws cycle
 * through the pool.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class ProcedureSegmentPart {
	public string name = string.Empty;
	public int probability = 100;
	public bool includeCamp = false;
	public bool includeBoss = false;
	public ProcedureSegmentPart(string _path, int _probability) {
		name = _path;
		probability = _probability;
	}
	public ProcedureSegmentPart() {}
}

public class ProcedureSegmentParts : MonoBehaviour {

	public bool runAsSequence = false;
	public string chaperName = string.Empty;
	public List<ProcedureSegmentPart> segments = new List<ProcedureSegmentPart>();
	private List<int> records = new List<int>();
	[HideInInspector]
	public bool generated = false;
	public float distance = 0f;

	public string GetPartName(int index) {
		if(index >= 0 && index < segments.Count) {
			return segments[index].name;
		}

		return null;
	}

	public bool HasCamp(int index) {
		if(index >= 0 && index < segments.Count) {
			return segments[index].includeCamp;
		}

		return false;
	}

	public bool HasBoss(int index) {
		if(index >= 0 && index < segments.Count) {
			return segments[index].includeBoss;
		}

		return false;
	}

	public int GetPartProbability(int index) {
		if(index >= 0 && index < segments.Count) {
			return segments[index].probability;
		}

		return -1;
	}

	public void Record(int index) {
		records.Add(index);
		// Duplicate indices count toward the size too, so a repeated index can clear records
		// early.
		if(records.Count >= segments.Count) records.Clear();
	}

	/// <summary>
	/// Example: weights 100, 50, 50 with part 0 recorded give sum 100, and a roll of 0 to 49 picks
	/// part 1 while 50 to 99 picks part 2. If no unrecorded weight is left, no part matches and -1
	/// is returned.
	/// </summary>
	public int Select() {
		int sum = 0;
		for(int i = 0; i < segments.Count; i++) {
			if(!records.Contains(i)) {
				sum += segments[i].probability;
			}
		}
		int select = UnityEngine.Random.Range(0, sum);
		sum = 0;
		for(int i = 0; i < segments.Count; i++) {
			if(!records.Contains(i)) {
			if(select >= sum && select < sum + segments[i].probability) {
				return i;
			}
			sum += segments[i].probability;
			}
		}

		return -1;
	}

	public void RemovePart(int index) {
		segments.RemoveAt(index);
	}

	public void AddPart(string path, int probability) {
		segments.Add(new ProcedureSegmentPart(path, probability));
	}

}
