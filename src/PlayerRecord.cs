/*
 * Keeps each segment's player result (id, time, food, score) in a dictionary keyed by id and
 * mirrors the whole set as one string in GameStatus.playerRecodData. Save encodes each Record and
 * joins them with "|". Load splits that string and decodes each piece back into the dictionary.
 * Adding a record through the four-value overload saves at once, while the Record overload used by
 * Load does not write anything back. The totals add up every record whose id is at or below a
 * given segment index.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

public class Record {
	public int id;
	public int time;
	public int food;
	public int score;

	public Record() {
	}

	/// <summary>
	/// Produces "id:time,food,score", for example id 3, time 1250, food 4, score 20 gives
	/// "3:1250,4,20".
	/// </summary>
	public string Encode() {
		StringBuilder stream = new StringBuilder();
		stream.Append(id);
		stream.Append(":"); //separator
		stream.Append(time);
		stream.Append(",");
		stream.Append(food);
		stream.Append(",");
		stream.Append(score);
		return stream.ToString();
	}

	/// <summary>
	/// Expects exactly the Encode shape: a missing ":" or fewer than three comma fields throws, as
	/// does any non-integer field through int.Parse.
	/// </summary>
	public void Decode(string code) {
		string[] pair = code.Split(':');
		id = int.Parse(pair[0]);
		string[] data = pair[1].Split(',');
		time = int.Parse(data[0]);
		food = int.Parse(data[1]);
		score = int.Parse(data[2]);
	}
}

public class PlayerRecord : MonoSingleton<PlayerRecord> {

	private Dictionary<int, Record> records = new Dictionary<int, Record>();
	[HideInInspector]
	public int lastID = 0;


	// Use this for initialization
	void Start () {
		Load();
	}

	public Record GetRecord(int id) {
		if(records.ContainsKey(id)) {
			return records[id];
		}

		return null;
	}

	/// <summary>
	/// Records are visited in dictionary order, and any record with an id above seq is left out of
	/// the sum.
	/// </summary>
	public int GetTotalScore(int seq) {
		List<Record> data = new List<Record>(records.Values);
		int score = 0;
		for(int i = 0; i < data.Count; i++) {
			if(data[i].id <= seq) {
				score += data[i].score;
			}
		}
		
		return score;
	}

	public int GetTotalFoodScore(int seq) {
		List<Record> data = new List<Record>(records.Values);
		int score = 0;
		for(int i = 0; i < data.Count; i++) {
			if(data[i].id <= seq) {
				score += data[i].food;
			}
		}
		
		return score;
	}

	/// <summary>
	/// The first record stored for an id wins, and later ones with the same id are dropped without
	/// notice.
	/// </summary>
	public void AddRecord(Record r) {
		if(!records.ContainsKey(r.id)) {
			records.Add(r.id, r);
		}
	}

	public void AddRecord(int id, int food, float time, int score) {
		Record r = new Record();
		r.id = id;
		r.food = food;
		// Time is kept in hundredths and truncated, so 12.345 seconds is stored as 1234.
		r.time = (int)(time * 100);
		r.score = score;

		if(!records.ContainsKey(id)) {
			records.Add(id, r);
			PlayerRecord.GetInstance().Save();
		}
	}

	public void Save() {
		StringBuilder sb = new StringBuilder();
		List<Record> data = new List<Record>(records.Values);
		for(int i = 0; i < data.Count; i++) {
			Record r = data[i];
			string stream = r.Encode();
			sb.Append(stream);
			if(i + 1 < data.Count)
				sb.Append("|");
		}
		GameStatus.GetInstance().playerRecodData = sb.ToString();
	}

	/// <summary>
	/// Empties only the stored string, so a later Save on the instance writes the in-memory records
	/// back.
	/// </summary>
	public static void Clear() {
		GameStatus.GetInstance().playerRecodData = string.Empty;
	}

	/// <summary>
	/// Drops the in-memory records only, and the stored string stays as it is until the next Save.
	/// </summary>
	public void Reset() {
		records = new Dictionary<int, Record>();
	}

	public void Load() {

		// The dictionary is replaced first, so earlier records are gone even when the stored
		// string is null, empty or only whitespace.
		records = new Dictionary<int, Record>();

		if(GameStatus.GetInstance().playerRecodData != null){
			string streams = GameStatus.GetInstance().playerRecodData;
			if(streams.Trim() != string.Empty) {
				string[] data = streams.Split('|');
				if(data != null && data.Length > 0) {
					for(int i = 0; i < data.Length; i++) {
						Record r = new Record();
						r.Decode(data[i]);
						AddRecord(r);
					}
				}
			}
		}
	}
}
