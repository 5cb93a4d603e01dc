/*
 * Builds the run's order of segment paths from SequenceData lists. SetSequenceList expands the
 * lists and resets state. ExtentSequenceBy then calls Generate step by step, which picks a
 * weighted part per entry and appends its path to generated, a "chapter-camp" label to
 * displayName, and a tag to specials: 0 for plain, 2 for camp, 3 for boss, plus a leading 1 and a
 * trailing 4. Select hands out generated paths in order. In looped mode nothing is generated
 * ahead, and SelectByDistance picks parts directly from the sequence.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ProcedureSegmentCreator : Singleton<ProcedureSegmentCreator> {

	/// <summary>
	/// seq is the next sequence entry Generate will use, and gen is the next generated index Select
	/// will return.
	/// </summary>
	private int seq;
	private int gen;

	private List<ProcedureSegmentParts> sequence = new List<ProcedureSegmentParts>();
	public List<string> generated = new List<string>();
	public List<string> displayName = new List<string>();
	public List<int> specials = new List<int>();
	private string chapter = string.Empty;
	private int camp = 0;
	public int total = 0;
	public bool looped = false;

	public void Save() {
	}

	public void Load() {
	}

	public static void Clear() {
	}

	public List<ProcedureSegmentParts> InitSegmentParts(List<ProcedureSegmentParts> data) {

		// Each part of a runAsSequence entry becomes its own inactive temporary
		// ProcedureSegmentParts with one part and the same chapter and distance, so three parts
		// become three entries visited in order.
		List<ProcedureSegmentParts> expanded = new List<ProcedureSegmentParts>();
		for(int i = 0; i < data.Count; i++) {

			if(!data[i].runAsSequence) {
				expanded.Add(data[i]);
			} else {
				for(int j = 0; j < data[i].segments.Count; j++) {
					GameObject gameObj = new GameObject("ProcedureSegmentParts-Temp");
					ProcedureSegmentParts parts = gameObj.AddComponent<ProcedureSegmentParts>();
					parts.chaperName = data[i].chaperName;
					parts.distance = data[i].distance;
					parts.segments.Add(data[i].segments[j]);
					expanded.Add(parts);
					parts.enabled = false;
					gameObj.SetActive(false);
				}
			}
		}
		return expanded;
	}

	public void SetSequenceList(List<GameObject> sequenceObjects) {
		sequence = new List<ProcedureSegmentParts>();
		for(int i = 0; i < sequenceObjects.Count; i++) {
			// Each object must carry SequenceData, or GetComponent returns null and the call
			// throws.
			sequence.AddRange(InitSegmentParts(sequenceObjects[i].GetComponent<SequenceData>().sequence));
		}

		InitSequence();

	}

	private void InitSequence() {
		seq = 0;
		chapter = string.Empty;
		camp = 0;
		total = sequence.Count;
		generated.Clear();
		displayName.Clear();
		specials.Clear();

		// The leading 1 shifts specials by one against generated, so specials[i + 1] describes
		// generated[i]. This is why the index helpers below add to or subtract from indices.
		if(!looped) specials.Add(1);
	}

	/// <summary>
	/// Returns the generated index of the next camp after from, or from itself when there is none.
	/// </summary>
	public int GetNextCampIndex(int from) {
		for(int i = from + 2; i < specials.Count; i++) {
			if(specials[i] == 2) return i - 1;
		}

		return from;
	}

	/// <summary>
	/// Example: specials [1,0,3,0,3,4] with bossNumber 1 finds the second 3 at index 4 and returns
	/// 3. The result is -1 when there are too few bosses.
	/// </summary>
	public int GetBossSegmentIndex(int bossNumber) {
		int cnt = 0;
		for(int i = 0; i < specials.Count; i++) {
			if(specials[i] == 3) {
				if(cnt == bossNumber) return i - 1;
				cnt++;

			}
		}
		return -1;
	}

	public int GetRemainBossCnt(int from) {
		int cnt = 0;
		for(int i = from + 2; i < specials.Count; i++) {
			if(specials[i] == 3) {
				cnt++;
			}
		}
		Debug.Log("GetRemainBossCnt cnt " + cnt);
		return cnt;
	}

	/// <summary>
	/// from + 1 must be inside specials. The result is 0 in looped mode or when no earlier camp
	/// exists.
	/// </summary>
	public int GetPrevCampIndex(int from) {

		if(!looped) {
		for(int i = from + 1; i >= 0; i--) {
			if(specials[i] == 2) return i - 1;
		}
		}

		return 0;
	}

	public void SetGeneratedIndex(int index) {
		gen = index;
	}

	public int GetGeneratedIndex() {
		return gen;
	}

	public int GetSequenceIndex() {
		return seq;
	}

	/// <summary>
	/// Looks only at part 0 of the entry, not at the part Generate actually chose.
	/// </summary>
	public bool HasBoss(int id) {
		if(id >= sequence.Count) return false;
		return sequence[id].HasBoss(0);
	}

	/// <summary>
	/// Generates up to count more segments and stops early once the sequence runs out. Every call then
	/// moves the end tag 4 to the end, even if nothing was generated, so specials stays one ahead
	/// of generated.
	/// </summary>
	public void ExtentSequenceBy(int count) {
		// In looped mode the call does nothing, and the end tag is left alone too.
		if(!looped) {
		int size = seq + count;
		while(seq < size) {
			string path = Generate();
			if(path == null) break;
			generated.Add(path);
			displayName.Add(chapter + "-" + camp);
		}
		// Only one 4 is ever present, so removing and adding it again keeps it last.
		specials.Remove(4);
		specials.Add(4);
		}
	}

	public string GetSequnceOnDistance(int index, int distance) {
		if(looped) {
			ProcedureSegmentParts parts = null;
			for(int i = 0; i < sequence.Count; i++) {
				parts = sequence[i];
				// Takes the first entry whose distance reaches the requested one or that has not
				// been used yet, and marks it used. If none matches, the last entry is used.
				if(sequence[i].distance >= distance || !sequence[i].generated) {
					sequence[i].generated = true;
					Debug.Log("Sequence Index " + i);
					break;
				}
			}
			if(parts != null) {
				int next = parts.Select();
				Debug.Log("Part " + parts.GetPartName(next));
				if(next >= 0) {
					Debug.Log("GetSequnceOnDistance " + next);
					// Recording the pick keeps Select from repeating it until the pool is
					// exhausted.
					parts.Record(next);
					return parts.GetPartName(next);
				}
			}
		}
		return null;
	}

	public string GetSequnceOn(int index) {
		if(!looped && index >= 0 && index < generated.Count) {
			return generated[index];
		}
		return null;
	}

	public string GetDisplayNameOn(int index) {
		if(index >= 0 && index < displayName.Count) {
			return displayName[index];
		}
		return null;
	}

	/// <summary>
	/// gen advances only on success, so a failed call can be retried at the same index.
	/// </summary>
	public string Select() {
		string ret = GetSequnceOn(gen);
		if(ret != null) {
			gen++;
		}
		return ret;
	}

	public string SelectByDistance(int distance) {
		string ret = GetSequnceOnDistance(gen, distance);
		if(ret != null) {
			gen++;
		}
		return ret;
	}

	public string Generate() {
		string ret = null;
		if(seq < sequence.Count && seq >= 0) {

			int select = sequence[seq].Select();

			ret = sequence[seq].GetPartName(select);

			// A new non-empty chapter name restarts the camp count, while an empty name keeps the
			// current chapter.
			if(chapter != sequence[seq].chaperName && sequence[seq].chaperName != string.Empty) {
				camp = 0;
				chapter = sequence[seq].chaperName;
			}

			// Camp takes precedence over boss. camp is counted here, before ExtentSequenceBy
			// builds the label, so a camp segment carries the new count.
			if(sequence[seq].HasCamp(select)) {
				specials.Add(2);
				camp++;
			} else if(sequence[seq].HasBoss(select)) {
				specials.Add(3);
			} else {
				specials.Add(0);
			}

			seq++;
		}

		return ret;
	}
}
