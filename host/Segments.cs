// The level content: segment prefabs under Prefabs/Segment/<name>, each filled by a SegmentBuilder, and the sequence
// data naming them. GAME_SEQUENCE may name another sequence ("Start,Food|Treats,Exit": entries in play order, a
// "|" between the parts one entry picks from, a "/" between chapters, named 1, 2...), so a test can run a given segment.
using System;
using System.Collections.Generic;
using UnityEngine;

static class Segments
{
	// Four chapters, each ending at a camp and a boss's lair; the captive waits after the last.
	public const string Story = "Start,Grip,Food,Treats,Pickups,Thorns,Camp,Lair/Grip,Food|Treats,Camp,Lair/Pickups,Brambles,Camp,Lair/"
		+ "Grip,Thorns,Camp,Lair,Captive";
	static readonly Dictionary<string, (bool camp, bool boss)> kinds = new Dictionary<string, (bool, bool)>();

	// A segment of the given height (enter gate at y 0, exit gate at y height); camp and boss tag it in the sequence.
	public static void Register(string name, float height, Action<SegmentBuilder> fill, bool camp = false, bool boss = false)
	{
		kinds[name] = (camp, boss);
		Engine.RegisterPrefab("Prefabs/Segment/" + name, () =>
		{
			var b = new SegmentBuilder(name, height);
			fill(b);
			return b.Root;
		});
	}

	// The SequenceData the ProcedureManager reads: a ProcedureSegmentParts an entry.
	public static GameObject Sequence(GameObject parent)
	{
		GameObject go = B.Go("Sequence", parent);
		SequenceData data = go.AddComponent<SequenceData>();
		data.sequence = new List<ProcedureSegmentParts>();
		string[] chapters = (Environment.GetEnvironmentVariable("GAME_SEQUENCE") ?? Story).Split('/');
		for (int chapter = 0; chapter < chapters.Length; chapter++)
		foreach (string entry in chapters[chapter].Split(','))
		{
			ProcedureSegmentParts parts = B.Go(entry, go).AddComponent<ProcedureSegmentParts>();
			parts.chaperName = (chapter + 1).ToString();
			foreach (string name in entry.Split('|'))
			{
				parts.AddPart(name, 100);
				kinds.TryGetValue(name, out var kind);
				parts.segments[parts.segments.Count - 1].includeCamp = kind.camp;
				parts.segments[parts.segments.Count - 1].includeBoss = kind.boss;
			}
			data.sequence.Add(parts);
		}
		go.SetActive(false);
		return go;
	}

	// The first segments. The player enters at (0, 0), the cat holding on and the dog swinging 1.4 around it.
	public static void RegisterStory()
	{
		Register("Start", 4, b => { });
		// Moss to grip on, pools of water by the walls that cannot be gripped, a stepping stone that holds once.
		Register("Grip", 6, b =>
		{
			b.Sticker("Moss", 0, 2, 8.8f, 7);
			foreach (int x in SegmentBuilder.Sides)
			{
				Sticker water = b.Sticker("Water", x * 5.2f, 2, 1.6f, 7);
				water.canStick = false;
				water.transform.localPosition += Vector3.back;
			}
			b.Sticker("Stone", 0, 6, 1.5f, 1).limitTimes = 1;
		});
		// Food by the entrance, on both sides (the first swing goes either way): a bone for the dog, a cookie for
		// both, a fish for the cat and a group of cookies paying a bonus when eaten whole.
		Register("Food", 8, b =>
		{
			foreach (int x in SegmentBuilder.Sides)
			{
				b.Food(FoodType.Dog, x * 1.8f, -0.7f);
				b.Food(FoodType.Both, x * 1f, -1.2f);
				b.Food(FoodType.Cat, x * 2.75f, 0.5f);
				b.Group("Cookies", x * 3.5f, 0.7f, FoodType.Both, new[] { new Vector2(x * -0.26f, -0.78f), new Vector2(x * -0.15f, 0.1f),
					new Vector2(x * 0.35f, -0.1f), new Vector2(0, 0.72f) });
			}
		});
		// Food flying round a path, food drawn to the player by magnets and a sack dropping food when attacked.
		Register("Treats", 8, b =>
		{
			GroupFood fly = b.Group("FlyingFood", 0, 0, FoodType.Both, new Vector2[3]);
			fly.bonus = false;
			FlyingFood path = fly.gameObject.AddComponent<FlyingFood>();
			path.path = b.Path(fly.gameObject, 3, new Vector2(-3, 1.4f), new Vector2(3, 1.4f), new Vector2(3, -1.4f), new Vector2(-3, -1.4f));
			GroupFood magnet = b.Group("MagnetFood", 0, 6, FoodType.Both, SegmentBuilder.Ring(3, 0.8f));
			magnet.magnet = true;
			magnet.bonus = false;
			foreach (int x in SegmentBuilder.Sides) b.FoodBag("FoodBag", x * 4.7f, -0.4f, "Prefabs/Food/Drop");
		});
		// A heart (worth 50 at full health), a refill of every heart, the invincible star and the giant's mushroom.
		Register("Pickups", 6, b =>
		{
			foreach (int x in SegmentBuilder.Sides)
			{
				b.Pickup("Heart", FoodType.HitPoint, x * 1.73f, -0.71f);
				b.Pickup("Refill", FoodType.Refill, x * 2.71f, -0.37f);
				b.Pickup("Star", FoodType.Invicible, x * 2.4f, -0.59f);
				b.Giant("Mushroom", x * 3.85f, 0.6f);
			}
		});
		// A field of thorns (a tap while a head is on them hurts) with a way round by the walls, a refill and a cookie;
		// the brambles have an invincible star by the entrance too.
		Register("Thorns", 8, b => Thorns(b, false));
		Register("Brambles", 8, b => Thorns(b, true));
		Register("Exit", 4, b => { });
		// A bare stretch: an empty entry in its links and no "Objs" child.
		Register("Bare", 4, b => { b.Segment.links.Add(null); b.Objs.name = "Props"; });
		Engine.RegisterPrefab("Prefabs/Food/Drop", () => SegmentBuilder.Group(null, "DropFood", 0, 0, FoodType.Both, SegmentBuilder.Ring(3, 0.6f)).gameObject);
	}

	static void Thorns(SegmentBuilder b, bool star)
	{
		Sticker thorns = star ? b.Sticker("Brambles", 0, 0.5f, SegmentBuilder.Width, 3) : b.Sticker("Thorns", 0, 0.5f, 9, 4);
		thorns.canStick = false;
		thorns.gameObject.AddComponent<DamageArea>();
		foreach (int x in SegmentBuilder.Sides)
		{
			b.Pickup("Refill", FoodType.Refill, x * 1.91f, -0.04f);
			b.Food(FoodType.Both, x * 1f, -1.2f);
			if (star) b.Pickup("Star", FoodType.Invicible, x * 2.4f, -0.59f);
		}
	}
}

// Builds a segment prefab: the ProcedureSegment with its enter and exit gates, the terrain walls on both sides with
// their TerrainLinks, and the "Objs" child that holds the content, placed from the enter gate.
class SegmentBuilder
{
	public const float Width = 12;
	public static readonly int[] Sides = { 1, -1 };
	public readonly GameObject Root, Objs;
	public readonly ProcedureSegment Segment;

	public SegmentBuilder(string name, float height)
	{
		Root = B.Go(name, null);
		Segment = Root.AddComponent<ProcedureSegment>();
		Segment.enter = Gate("Enter", 0);
		Segment.exit = Gate("Exit", height);
		Segment.estimateTime = 30;
		foreach (int side in new[] { -1, 1 })
		{
			GameObject t = Box(side < 0 ? "TerrainLeft" : "TerrainRight", Root, side * (Width + 1) / 2, height / 2, 1, height, "Terrain");
			t.AddComponent<Ferr2D_Path>();
			t.AddComponent<Ferr2DT_PathTerrain>();
			Segment.links.Add(Link(t, side < 0 ? TerrainLinkType.EnterLeft : TerrainLinkType.EnterRight, -height / 2));
			Segment.links.Add(Link(t, side < 0 ? TerrainLinkType.ExitLeft : TerrainLinkType.ExitRight, height / 2));
		}
		Objs = B.Go("Objs", Root);
	}

	SegmentGate Gate(string name, float y)
	{
		SegmentGate gate = Box(name, Root, 0, y, Width / 4, 0.4f, null).AddComponent<SegmentGate>();
		gate.GetComponent<BoxCollider2D>().isTrigger = true;
		gate.type = y == 0 ? TerrainType.Enter : TerrainType.Exit;
		return gate;
	}

	static TerrainLink Link(GameObject terrain, TerrainLinkType type, float y)
	{
		TerrainLink link = B.Go(type.ToString(), terrain).AddComponent<TerrainLink>();
		link.transform.localPosition = new Vector3(0, y, 0);
		link.type = type;
		return link;
	}

	static GameObject Box(string name, GameObject parent, float x, float y, float w, float h, string layer, params Type[] types)
	{
		GameObject go = B.Go(name, parent, types);
		go.transform.localPosition = new Vector3(x, y, 0);
		BoxCollider2D box = go.GetComponent<BoxCollider2D>() ?? go.AddComponent<BoxCollider2D>();
		box.size = new Vector2(w, h);
		if (layer != null) go.layer = LayerMask.NameToLayer(layer);
		return go;
	}

	// n points on a circle of radius r, the first at the top.
	public static Vector2[] Ring(int n, float r)
	{
		var at = new Vector2[n];
		for (int i = 0; i < n; i++)
		{
			float a = (90 + 360f * i / n) * Mathf.Deg2Rad;
			at[i] = new Vector2(Mathf.Cos(a), Mathf.Sin(a)) * r;
		}
		return at;
	}

	public GameObject Add(string name, float x, float y, params Type[] types)
	{
		return Add(name, Objs, x, y, types);
	}

	public static GameObject Add(string name, GameObject parent, float x, float y, params Type[] types)
	{
		GameObject go = B.Go(name, parent, types);
		go.transform.localPosition = new Vector3(x, y, 0);
		return go;
	}

	public GameObject Wall(string name, float x, float y, float w, float h)
	{
		return Box(name, Objs, x, y, w, h, "Terrain");
	}

	// Ground a head grips on (a trigger on OnlySticker that the heads' "Hook" finds).
	public Sticker Sticker(string name, float x, float y, float w, float h)
	{
		return Box(name, Objs, x, y, w, h, "OnlySticker", typeof(Rigidbody2D)).AddComponent<Sticker>();
	}

	static readonly string[] FoodNames = { "Fish", "Bone", "Cookie" };

	public static Food Food(GameObject parent, FoodType type, float x, float y)
	{
		Food food = Add(FoodNames[(int)type], parent, x, y, typeof(CircleCollider2D)).AddComponent<Food>();
		food.GetComponent<CircleCollider2D>().isTrigger = true;
		food.GetComponent<CircleCollider2D>().radius = 0.4f;
		food.type = type;
		return food;
	}

	public Food Food(FoodType type, float x, float y)
	{
		return Food(Objs, type, x, y);
	}

	// Food of one type at the given places around (x, y), eaten as a group.
	public static GroupFood Group(GameObject parent, string name, float x, float y, FoodType type, Vector2[] at)
	{
		GroupFood group = Add(name, parent, x, y).AddComponent<GroupFood>();
		foreach (Vector2 p in at) Food(group.gameObject, type, p.x, p.y);
		return group;
	}

	public GroupFood Group(string name, float x, float y, FoodType type, Vector2[] at)
	{
		return Group(Objs, name, x, y, type, at);
	}

	public Pickup Pickup(string name, FoodType type, float x, float y)
	{
		Pickup p = Add(name, x, y, typeof(CircleCollider2D)).AddComponent<Pickup>();
		p.GetComponent<CircleCollider2D>().isTrigger = true;
		p.GetComponent<CircleCollider2D>().radius = 0.4f;
		p.type = type;
		return p;
	}

	// The giant's mushroom: a zone whose first head in (on the Player layer) calls GiantBrick.Giant.
	public TriggerArea Giant(string name, float x, float y)
	{
		TriggerArea zone = Add(name, x, y, typeof(CircleCollider2D), typeof(GiantBrick)).AddComponent<TriggerArea>();
		zone.GetComponent<CircleCollider2D>().isTrigger = true;
		zone.GetComponent<CircleCollider2D>().radius = 0.4f;
		zone.interactiveLayer = LayerMask.GetMask("Player");
		zone.OnEntered.Add(new EventDelegate(zone.GetComponent<GiantBrick>(), "Giant"));
		return zone;
	}

	// A closed path through the points (relative to the parent), one lap in the given seconds.
	public CPC_WayPoint Path(GameObject parent, float seconds, params Vector2[] points)
	{
		CPC_WayPoint path = Add("Path", parent, 0, 0).AddComponent<CPC_WayPoint>();
		path.looped = true;
		path.playOnAwakeTime = seconds;
		foreach (Vector2 p in points) path.points.Add(new CPC_Point { position = p });
		return path;
	}

	// A sack on the Entity layer: a hit (AcceptDamageEntity) breaks its Brick, which drops the given food prefab and
	// tells the FoodBag to show it broken.
	public Brick FoodBag(string name, float x, float y, string drop)
	{
		GameObject go = Box(name, Objs, x, y, 0.8f, 0.8f, "Entity", typeof(Rigidbody2D));
		go.GetComponent<Rigidbody2D>().isKinematic = true;
		B.Go("Sack", go, typeof(Animator));
		Brick brick = go.AddComponent<Brick>();
		brick.hitPoint = 1;
		brick.normalState = B.Go("Normal", go);
		brick.brokenState = B.Go("Broken", go);
		brick.brokenDropList.Add(new DropItem { item = Resources.Load(drop) as GameObject, probability = 1 });
		brick.OnBroken.Add(new EventDelegate(go.AddComponent<FoodBag>(), "Break"));
		AcceptDamageEntity hit = go.AddComponent<AcceptDamageEntity>();
		hit.OnDamage.Add(new EventDelegate(brick, "Break"));
		return brick;
	}
}
