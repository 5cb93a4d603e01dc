// Scene 2 (the game): the camera, the managers, the ProcedureManager with its sequence data and the Player; and the
// prefabs the game loads in play (drop groups, scene transitions, effects, buffers, world UI).
using System;
using UnityEngine;
using UnityEngine.UI;

static class GameScene
{
	public static void Register()
	{
		Engine.RegisterScene(2, "Game", Build);
		SystemUI.Register();
		Segments.RegisterStory();
		CampSegments.Register(); // CAMPS: the camp, boss lair and captive segments
		DeviceSegments.Register();
		EnemySegments.Register();
		Prefabs();
		Layers();
	}

	static void Build()
	{
		Camera cam = B.Go("Main Camera", null, typeof(Camera)).GetComponent<Camera>();
		cam.gameObject.tag = "MainCamera";
		cam.orthographicSize = 6.67f;
		cam.transform.position = new Vector3(0, 0, -10);
		B.Go("TimeManager", null, typeof(TimeManager));
		B.Go("PlayerRecord", null, typeof(PlayerRecord));
		B.Go("TutorialManager", null, typeof(TutorialManager));
		B.Go("PowerUpManager", null, typeof(PowerUpManager));
		B.Go("UICamera", B.Go("UIManager", null, typeof(UIManager)), typeof(Camera));
		BackgroundPicker bg = B.Go("Background", null).AddComponent<BackgroundPicker>();
		foreach (SceneType type in Enum.GetValues(typeof(SceneType)))
			bg.backgrounds.Add(B.Go("Background_" + type, bg.gameObject, typeof(SpriteRenderer)));
		for (int i = 1; i < bg.backgrounds.Count; i++) bg.backgrounds[i].SetActive(false);
		// The Player wakes first: its Init creates Prefabs/System, whose StoryPanel counts the bosses from the saved
		// count while no ProcedureManager is awake yet.
		PlayerRig.Build();
		GameObject procedure = B.Go("ProcedureManager", null, typeof(ProcedureManager), typeof(MiniGameManager));
		ProcedureManager pm = procedure.GetComponent<ProcedureManager>();
		pm.activated = true;
		pm.sequenceData.Add(Segments.Sequence(procedure));
		pm.loopSequence = LoopSegments.Sequence(procedure);
	}

	// The project's 2D collision matrix: a head's "Hook" (Sticker) meets only stickers (OnlySticker), the chain's
	// links do not meet each other, OnlyTerrain meets only the terrain, OnlyPlayer only the heads (Player).
	static void Layers()
	{
		int sticker = LayerMask.NameToLayer("Sticker"), only = LayerMask.NameToLayer("OnlySticker");
		int chain = LayerMask.NameToLayer("Chain"), onlyTerrain = LayerMask.NameToLayer("OnlyTerrain");
		int onlyPlayer = LayerMask.NameToLayer("OnlyPlayer"), player = LayerMask.NameToLayer("Player");
		for (int i = 0; i < 32; i++)
		{
			Physics2D.IgnoreLayerCollision(sticker, i, i != only);
			Physics2D.IgnoreLayerCollision(only, i, i != sticker);
			Physics2D.IgnoreLayerCollision(onlyTerrain, i, i != LayerMask.NameToLayer("Terrain") && i != LayerMask.NameToLayer("Wall"));
			Physics2D.IgnoreLayerCollision(onlyPlayer, i, i != player);
		}
		Physics2D.IgnoreLayerCollision(chain, chain);
	}

	// Effects the game spawns; those whose life the code leaves to the prefab vanish after the given seconds.
	static readonly (string name, float life)[] Effects =
	{
		("Great_en", 1.5f), ("Light", 0), ("food+1", 1), ("food+5", 1), ("food+50", 1), ("FootPrint", 3), ("CatExplode", 1),
		("Ban", 0.8f), ("HasPoint", 1), ("NoPoint", 1), ("CatPoint", 1), ("DogPoint", 1), ("HpPoint", 1),
	};

	static void Prefabs()
	{
		foreach (var e in Effects)
			Engine.RegisterPrefab("Prefabs/Effect/" + e.name, () =>
			{
				GameObject go = B.Go(e.name, null, typeof(SpriteRenderer));
				if (e.life > 0) go.AddComponent<TimedObjectDestructor>().timeOut = e.life;
				if (e.name == "Light") go.AddComponent<SpriteColorChange>();
				return go;
			});
		Engine.RegisterPrefab("Prefabs/System/DropGroup", () => B.Go("DropGroup", null, typeof(DropGroup)));
		Engine.RegisterPrefab("Prefabs/System/SceneMask", () => B.Go("SceneMask", null, typeof(SpriteRenderer)));
		Engine.RegisterPrefab("Prefabs/System/SceneCover", () => B.Go("SceneCover", null, typeof(SpriteRenderer)));
		Engine.RegisterPrefab("Prefabs/System/SceneClose", SceneClose);
		Engine.RegisterPrefab("Prefabs/System/CircleSticker", () =>
		{
			GameObject go = B.Go("CircleSticker", null, typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(Sticker));
			go.layer = LayerMask.NameToLayer("OnlySticker");
			return go;
		});
		Engine.RegisterPrefab("Prefabs/Buffer/ExtentMaxVelocity", () => B.Go("ExtentMaxVelocity", null, typeof(ExtentMaxVelocity)));
		Engine.RegisterPrefab("Prefabs/UI/HitpointBar", HitpointBar);
		Engine.RegisterPrefab("Prefabs/UI/OutScreenIndicator", OutScreenIndicator);
		Engine.RegisterPrefab("Prefabs/UI/TimeIndicator", () =>
		{
			TimeIndicator t = B.Root("TimeIndicator").AddComponent<TimeIndicator>();
			t.group = B.UI<CanvasGroup>("group", t.gameObject);
			t.progress = B.Image("progress", t.group.gameObject);
			return t.gameObject;
		});
	}

	// The wall closing the level behind the player, its gate set on the first segment's entrance.
	static GameObject SceneClose()
	{
		GameObject go = B.Go("SceneClose", null, typeof(Ferr2D_Path));
		GameObject wall = B.Go("Wall", go, typeof(BoxCollider2D));
		wall.layer = LayerMask.NameToLayer("Terrain");
		wall.transform.localPosition = new Vector3(0, -1.5f, 0);
		wall.GetComponent<BoxCollider2D>().size = new Vector2(SegmentBuilder.Width, 1);
		GameObject gate = B.Go("Gate", go, typeof(BoxCollider2D), typeof(SegmentGate));
		gate.GetComponent<BoxCollider2D>().isTrigger = true;
		gate.GetComponent<BoxCollider2D>().size = new Vector2(SegmentBuilder.Width / 4, 0.4f);
		return go;
	}

	static GameObject HitpointBar()
	{
		HitpointBar h = B.Root("HitpointBar").AddComponent<HitpointBar>();
		h.group = B.UI<CanvasGroup>("group", h.gameObject);
		GameObject g = h.group.gameObject;
		h.background = B.Image("background", g);
		h.middle = B.Image("middle", g);
		h.progress = B.Image("progress", g);
		h.split = B.Image("split", g).gameObject;
		h.undeadIcon = B.Image("undeadIcon", g);
		h.keyIcon = B.Image("keyIcon", g);
		h.left = (RectTransform)B.UI("left", g, typeof(Animator)).transform;
		h.right = (RectTransform)B.UI("right", g, typeof(Animator)).transform;
		h.normalColor = Color.red;
		h.undeadColor = new Color(0.5f, 0.5f, 0.5f);
		return h.gameObject;
	}

	static GameObject OutScreenIndicator()
	{
		OutScreenIndicator o = B.Root("OutScreenIndicator").AddComponent<OutScreenIndicator>();
		o.group = B.UI<CanvasGroup>("group", o.gameObject);
		GameObject g = o.group.gameObject;
		o.indicator = B.Image("indicator", g).gameObject;
		o.boss = B.UI("boss", g);
		B.UI("face", o.boss, typeof(Image), typeof(ImageColorChange));
		o.dlcBoss = B.UI("dlcBoss", g);
		B.Image("bossA", o.dlcBoss);
		B.Image("bossB", o.dlcBoss);
		o.label = B.Text("label", g);
		return o.gameObject;
	}
}
