// The loop mode's level: the loop sequence (segments chosen by the distance run) and its segments Prefabs/Segment/
// Loop_*: columns of moss the heads grip, food, a skate path from the segment's foot to its top, and score boards
// choosing the axis the distance is counted on. Also the story's skateboard segments (Skate, SkateMonkeys).
using System.Collections.Generic;
using UnityEngine;

static class LoopSegments
{
	const float H = 24;

	// Called by the game scene: registers the loop's prefabs and segments and returns the loop sequence.
	public static GameObject Sequence(GameObject parent)
	{
		LoopPrefabs.Register();
		Segments.Register("Loop_Start", H, Start);
		Segments.Register("Loop_Climb", H, b => Climb(b, false));
		Segments.Register("Loop_Crates", H, b => Climb(b, true));
		Engine.RegisterPrefab("Prefabs/Segment/Loop_Side", Side);
		Segments.Register("Skate", 16, SkateStory);
		Segments.Register("SkateMonkeys", 12, SkateMonkeys);

		GameObject root = B.Go("LoopSequence", parent, typeof(SequenceData));
		root.GetComponent<SequenceData>().sequence = new List<ProcedureSegmentParts>
		{
			Parts(root, 0, "Loop_Start"),
			Parts(root, 48, "Loop_Climb", "Loop_Crates"),
			Parts(root, 96, "Loop_Side"),
			Parts(root, 100000, "Loop_Climb", "Loop_Crates", "Loop_Side"),
		};
		root.SetActive(false);
		return root;
	}

	static ProcedureSegmentParts Parts(GameObject root, float distance, params string[] names)
	{
		var p = B.Go("Parts" + distance, root, typeof(ProcedureSegmentParts)).GetComponent<ProcedureSegmentParts>();
		p.chaperName = "Loop";
		p.distance = distance;
		foreach (string n in names) p.AddPart(n, 100);
		return p;
	}

	// The first segment: its path reaches down well below the entrance, so a board can be brought in from off screen.
	// Either side of the entrance, where the first swings go, a heart (worth 50 food at full health: the first skate
	// charge) and a field of bones and fish.
	static void Start(SegmentBuilder b)
	{
		Loop(b, true, new Vector2(0, -16), new Vector2(0, -8), new Vector2(0, 0), new Vector2(2, 8), new Vector2(-2, 16), new Vector2(0, H));
		b.Sticker("Moss", 0, H / 2, 8.8f, H);
		foreach (int x in SegmentBuilder.Sides)
		{
			b.Pickup("Heart", FoodType.HitPoint, x * 3.5f, 0.8f);
			for (int i = 0; i < 8; i++) b.Food(i % 2 == 0 ? FoodType.Dog : FoodType.Cat, x * (1.5f + i % 4), -0.6f + i / 4 * 2.4f);
		}
	}

	static void Climb(SegmentBuilder b, bool crates)
	{
		Loop(b, true, new Vector2(0, 0), new Vector2(-3, 6), new Vector2(3, 12), new Vector2(-3, 18), new Vector2(0, H));
		b.Sticker("Moss", 0, H / 2, 8.8f, H);
		for (float y = 4; y < H; y += 4) b.Food(FoodType.Dog, y % 8 == 0 ? 1.5f : -1.5f, y);
		if (crates)
			foreach (float y in new float[] { 6, 12, 18 })
			{
				// A loose crate on the path, knocked away by a skating board (BounceDeviceChecker).
				GameObject c = b.Add("Crate", y == 12 ? 3 : -3, y, typeof(Rigidbody2D), typeof(BoxCollider2D));
				c.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
				c.GetComponent<BoxCollider2D>().size = new Vector2(1.5f, 1.5f);
				c.AddComponent<DeviceRepulseEntity>();
			}
	}

	static void Loop(SegmentBuilder b, bool countY, params Vector2[] path)
	{
		Loop(b.Segment, b.Objs, countY, path);
	}

	static void Loop(ProcedureSegment ps, GameObject objs, bool countY, params Vector2[] path)
	{
		CPC_WayPoint way = B.Go("Way", B.Go("Path", ps.gameObject), typeof(CPC_WayPoint)).GetComponent<CPC_WayPoint>();
		foreach (Vector2 p in path)
			way.points.Add(new CPC_Point { position = p, rotationCurve = AnimationCurve.Linear(0, 0, 1, 1), positionCurve = AnimationCurve.Linear(0, 0, 1, 1) });
		way.playOnAwakeTime = 2.5f;
		ps.path = way;
		// The score board at the entrance: the axis the distance follows from here on.
		ScoreBoard sb = SegmentBuilder.Add("ScoreBoard", objs, 0, 0, typeof(BoxCollider2D), typeof(ScoreBoard)).GetComponent<ScoreBoard>();
		sb.GetComponent<BoxCollider2D>().isTrigger = true;
		sb.GetComponent<BoxCollider2D>().size = new Vector2(SegmentBuilder.Width, 3);
		sb.countX = !countY;
		sb.countY = countY;
	}

	// A stretch to the right, with no terrain links: its board counts the distance along x.
	static GameObject Side()
	{
		ProcedureSegment ps = B.Go("Loop_Side", null).AddComponent<ProcedureSegment>();
		ps.estimateTime = 30;
		foreach (float x in new[] { 0, H })
		{
			SegmentGate gate = SegmentBuilder.Add(x == 0 ? "Enter" : "Exit", ps.gameObject, x, 0, typeof(BoxCollider2D)).AddComponent<SegmentGate>();
			gate.transform.localEulerAngles = new Vector3(0, 0, 90);
			gate.GetComponent<BoxCollider2D>().isTrigger = true;
			gate.GetComponent<BoxCollider2D>().size = new Vector2(SegmentBuilder.Width / 4, 0.4f);
			if (x == 0) ps.enter = gate; else ps.exit = gate;
		}
		GameObject objs = B.Go("Objs", ps.gameObject);
		GameObject moss = SegmentBuilder.Add("Moss", objs, H / 2, 0, typeof(Rigidbody2D), typeof(BoxCollider2D));
		moss.layer = LayerMask.NameToLayer("OnlySticker");
		moss.GetComponent<BoxCollider2D>().size = new Vector2(H, 8.8f);
		moss.AddComponent<Sticker>();
		for (float x = 4; x < H; x += 4) SegmentBuilder.Food(objs, FoodType.Dog, x, x % 8 == 0 ? 1.5f : -1.5f);
		Loop(ps, objs, false, new Vector2(0, 0), new Vector2(6, -2), new Vector2(12, 2), new Vector2(18, -2), new Vector2(H, 0));
		return ps.gameObject;
	}

	// The story's skateboards: a board waits either side of the entrance, where the first swings go; gripping one
	// starts its ride up the segment.
	static void SkateStory(SegmentBuilder b)
	{
		foreach (int x in SegmentBuilder.Sides)
		{
			Car car = Board(b.Objs, x * 3, 1, 4, new Vector2(0, 0), new Vector2(-x * 2, 5), new Vector2(-x * 4, 10), new Vector2(-x * 3, 14));
			car.path.playOnAwake = false;
			car.target.GetComponent<Sticker>().OnSticked.Add(new EventDelegate(car, "Skate"));
			// The right-hand board is one without a particle object.
			if (x > 0) car.particle = null;
		}
		b.Sticker("Moss", 0, 14.5f, 8.8f, 3);
	}

	// Monkeys skating to and fro on boards; a monkey that hits the player makes the group pause.
	static void SkateMonkeys(SegmentBuilder b)
	{
		b.Sticker("Moss", 0, 6, 8.8f, 12);
		SkateMonkeyGroup group = b.Add("SkateMonkeyGroup", 0, 0).AddComponent<SkateMonkeyGroup>();
		foreach (int side in new[] { -1, 1 })
		{
			Car car = Board(group.gameObject, side * 3, 4 + side, 3, new Vector2(0, 0), new Vector2(-side * 6, 0));
			car.path.revertOnComplete = true;
			car.path.playOnAwake = true;
			car.idleEffect = true;
			car.target.GetComponent<Sticker>().canStick = false;
			EnemyEntity monkey = car.target.gameObject.AddComponent<EnemyEntity>();
			car.target.gameObject.layer = LayerMask.NameToLayer("Entity");
			monkey.hitPoint = 2;
			monkey.minDropCount = monkey.maxDropCount = 0;
			monkey.OnHitPlayer.Add(new EventDelegate(group, "Pause"));
			LoopPrefabs.Skeleton(car.target.gameObject, "skate");
		}
	}

	static Car Board(GameObject parent, float x, float y, float seconds, params Vector2[] points)
	{
		Car car = LoopPrefabs.Skate("Board", parent);
		car.transform.localPosition = new Vector3(x, y, 0);
		CPC_WayPoint path = B.Go("Path", car.gameObject).AddComponent<CPC_WayPoint>();
		foreach (Vector2 p in points) path.points.Add(new CPC_Point { position = p });
		path.playOnAwakeTime = seconds;
		path.selectedCamera = car.target;
		car.path = path;
		return car;
	}
}
