// The loop mode's prefabs: Prefabs/UI/DLC (its HUD and screens), the chasing boss and its stage-one
// marker, the skateboard Skate02, the Sign, Cave and Record markers.
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

static class LoopPrefabs
{
	public static void Register()
	{
		// Sign and Cave are empty objects with only a transform. Skate02 is built with no parent.
		Engine.RegisterPrefab("Prefabs/UI/DLC", DLC);
		Engine.RegisterPrefab("Prefabs/Entity/MiniGame/MiniGame_Boss", Boss);
		Engine.RegisterPrefab("Prefabs/Entity/MiniGame/MiniGame_StageOne", StageOne);
		Engine.RegisterPrefab("Prefabs/Entity/Skate02", () => Skate("Skate02", null).gameObject);
		Engine.RegisterPrefab("Prefabs/Entity/Sign", () => B.Go("Sign", null));
		Engine.RegisterPrefab("Prefabs/Entity/Cave", () => B.Go("Cave", null));
		Engine.RegisterPrefab("Prefabs/Entity/Record", Record);
	}

	public static SkeletonAnimation Skeleton(GameObject parent, string anim, bool ui = false)
	{
		// With ui true, the object gets a RectTransform, so it can sit in a canvas tree. Otherwise
		// it gets a plain Transform. Every skeleton built here loops its one named animation.
		SkeletonAnimation s = (ui ? B.UI("Skeleton", parent) : B.Go("Skeleton", parent)).AddComponent<SkeletonAnimation>();
		s.loop = true;
		s.AnimationName = anim;
		return s;
	}

	static GameObject DLC()
	{
		// Same pattern as the shared prefab: five sibling panels under an overlay canvas, the last
		// one drawn on top.
		GameObject root = B.Root("DLC");
		Distance(root);
		Energy(root);
		GameOver(root);
		Complete(root);
		BestScore(root);
		return root;
	}

	static void Distance(GameObject root)
	{
		// Moves the panel 600 units up from its anchor and leaves its size alone, because no width
		// is given.
		DistancePanel d = B.UI<DistancePanel>("DistancePanel", root).With(0, 600);
		d.label = B.Text("distanceLabel", d.gameObject);
	}

	static void Energy(GameObject root)
	{
		DLCEnergyPanel p = B.UI<DLCEnergyPanel>("DLCEnergyPanel", root).With(280, -560);
		GameObject g = p.gameObject;
		p.skateBtn = B.Button("skateBtn", g);
		p.outlineBody = B.Image("outlineBody", g);
		// outlineBody alone gets an Outline effect. The normal and full outline colors below are
		// the two outline colors stored on the panel.
		p.outlineBody.gameObject.AddComponent<Outline>();
		p.outlineCircle = B.Image("outlineCircle", g);
		p.readyProgress1 = B.Image("readyProgress1", g);
		p.readyProgress2 = B.Image("readyProgress2", g);
		p.readyProgress3 = B.Image("readyProgress3", g);
		p.progress1 = B.Image("progress1", g);
		p.progress2 = B.Image("progress2", g);
		p.progress3 = B.Image("progress3", g);
		// The three counters and the full indicator start inactive. maxEffect is a plain object
		// with a ParticleSystem and no RectTransform, placed inside the UI tree.
		p.cnt1 = B.Image("cnt1", g).Off();
		p.cnt2 = B.Image("cnt2", g).Off();
		p.cnt3 = B.Image("cnt3", g).Off();
		p.fullIndicator = B.Image("fullIndicator", g).Off();
		p.maxEffect = B.Go("maxEffect", g, typeof(ParticleSystem));
		p.grade1Color = new Color(0.4f, 0.8f, 1f);
		p.grade2Color = new Color(1f, 0.8f, 0.2f);
		p.grade3Color = new Color(1f, 0.3f, 0.3f);
		p.normalOutlineColor = Color.white;
		p.fullOutlineColor = new Color(1f, 0.9f, 0f);
	}

	static void GameOver(GameObject root)
	{
		DLCGameOver p = B.UI<DLCGameOver>("DLCGameOver", root, typeof(Animator));
		GameObject g = p.gameObject;
		p.hintLabel = B.Text("hintLabel", g);
		p.progressBar = B.Image("progressBar", g);
		// avatar is a bare RectTransform 314 units left of its anchor, with no graphic.
		p.avatar = B.Rect("avatar", g, -314, 0);
		p.lightImg = B.Image("lightImg", g);
		p.tapButton = B.Button("tapButton", g, "COMIC_TAP");
	}

	static void Complete(GameObject root)
	{
		DLCCompletePanel p = B.UI<DLCCompletePanel>("DLCCompletePanel", root);
		GameObject g = p.gameObject;
		// The banner is a UI skeleton, needed under the canvas, and is renamed from "Skeleton" so
		// lookups by name or path find it as "banner".
		p.banner = Skeleton(g, "idle", true);
		p.banner.name = "banner";
		p.scoreValue = B.Text("scoreValue", g);
		p.bestScoreValue = B.Text("bestScoreValue", g);
		p.rankValue = B.Text("rankValue", g);
		p.rankPlus = B.Image("rankPlus", g);
		// The cast holds because B.Text builds through B.UI, which always adds a RectTransform.
		p.newRecord = (RectTransform)B.Text("newRecord", g, "DLC_text17").transform;
		p.continueBtn = B.Button("continueBtn", g, "BUTTON_CONTINUE");
		p.exitBtn = B.Button("exitBtn", g, "BUTTON_EXIT");
		p.rankBtn = B.Button("rankBtn", g, "BUTTON_RANK");
	}

	static void BestScore(GameObject root)
	{
		DLCBestScore p = B.UI<DLCBestScore>("DLCBestScore", root);
		// The banner uses the same text key as the complete panel's newRecord text.
		p.banner = B.Text("newRecordBanner", p.gameObject, "DLC_text17").gameObject;
		p.particle = B.UI("particle", p.gameObject, typeof(ParticleSystem));
	}

	// The boss that chases the player once the stages run out: a bee flying after the heads.
	static GameObject Boss()
	{
		// Zero gravity and frozen rotation leave the body to move only under applied forces. The
		// 1.2 trigger circle reports overlaps without pushing anything.
		GameObject root = B.Go("MiniGame_Boss", null, typeof(Rigidbody2D), typeof(CircleCollider2D));
		Rigidbody2D body = root.GetComponent<Rigidbody2D>();
		body.gravityScale = 0;
		body.freezeRotation = true;
		root.GetComponent<CircleCollider2D>().radius = 1.2f;
		root.GetComponent<CircleCollider2D>().isTrigger = true;
		// Enemy is what adds the Boss component, so it must run before GetComponent<Boss>().
		// Before it, the lookup would find nothing and setting stageTwo would throw.
		Enemy(root, 1);
		root.GetComponent<Boss>().stageTwo = true;
		Skeleton(root, "idle");
		root.AddComponent<Bee>();
		ChaseEntity chase = root.AddComponent<ChaseEntity>();
		chase.range = EnemyKinds.Sensor("Range", root, 0, 0, 40);
		chase.chasingSpeed = 3;
		// The chase gets its range object from EnemyKinds.Sensor with the values shown, then a
		// chasing speed of 3 and a force of 40.
		chase.force = 40;
		return root;
	}

	// The boss's far-off form: a marker kept below the screen along the paths, shown by its indicator.
	static GameObject StageOne()
	{
		GameObject root = B.Go("MiniGame_StageOne", null);
		// Unlike the chasing form, this one deals no damage and has no body or collider of its
		// own.
		Enemy(root, 0);
		Skeleton(root, "idle");
		return root;
	}

	static void Enemy(GameObject root, int damage)
	{
		// Both boss forms share these settings: they cannot be hit, hold 99 hit points, drop
		// nothing, show an off-screen indicator and are flagged as the loop mode's boss, always
		// shown.
		EnemyEntity e = root.AddComponent<EnemyEntity>();
		e.damage = damage;
		e.hitable = false;
		e.hitPoint = 99;
		e.minDropCount = e.maxDropCount = 0;
		e.showOutScreenIndicator = true;
		Boss boss = root.AddComponent<Boss>();
		boss.isDLC = true;
		boss.alwaysShow = true;
	}

	// A skateboard: the board body carries the sticker the locked head holds while it rides its path.
	public static Car Skate(string name, GameObject parent)
	{
		Car car = B.Go(name, parent, typeof(Car)).GetComponent<Car>();
		// The board is a child of the car and carries the physics: a kinematic body and a 0.8
		// trigger circle. The Sticker drives that same body and leaves no footprints. car.target
		// points at the board's transform.
		GameObject board = B.Go("Skate", car.gameObject, typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(SkateEntity), typeof(Sticker));
		board.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
		board.GetComponent<CircleCollider2D>().radius = 0.8f;
		board.GetComponent<CircleCollider2D>().isTrigger = true;
		// This depends on a layer named "OnlySticker" being defined in the project.
		board.layer = LayerMask.NameToLayer("OnlySticker");
		board.GetComponent<Sticker>().controller = board.GetComponent<Rigidbody2D>();
		board.GetComponent<Sticker>().produceFootprint = false;
		car.target = board.transform;
		car.particle = B.Go("Particle", board, typeof(ParticleSystem));
		car.normalState = B.Go("Normal", board);
		// The wheel animator hangs under normalState. tapState is a sibling of normalState under
		// the board.
		B.Go("Wheels", car.normalState, typeof(Animator));
		car.tapState = B.Go("Tap", board);
		// Each of these fields holds a sound event name, one each for start, loop, end and loop
		// end.
		car.SE_start_skate = "Play_Skate_Start";
		car.SE_lp_skate = "Play_Skate_LP";
		car.SE_end_skate = "Play_Skate_End";
		car.SE_lp_end_skate = "Play_Skate_LP_End";
		return car;
	}

	static GameObject Record()
	{
		RecordLine r = B.Go("Record", null, typeof(RecordLine)).GetComponent<RecordLine>();
		r.line = B.Go("Line", r.gameObject, typeof(SpriteRenderer));
		r.breakParticle = B.Go("Break", r.gameObject, typeof(ParticleSystem));
		// The break effect starts inactive. The line is a sprite renderer child of the record.
		r.breakParticle.SetActive(false);
		return r.gameObject;
	}
}
