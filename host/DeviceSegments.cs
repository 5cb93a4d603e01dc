// The devices and level mechanics: segments holding each device, ground, hazard, brick and piece of level logic, wired
// as a level designer would (Sticker and EventDelegate lists, TriggerArea events, game events, timers), around the
// place the player enters (0, 0). Glass behind them cannot be gripped, so a tap holds on a device or waits for one.
using System;
using UnityEngine;
using static EnemyKinds;

static class DeviceSegments
{
	public static void Register()
	{
		Segments.Register("Sticky", 8, Sticky);
		Segments.Register("Ground", 8, Ground);
		Segments.Register("Hazards", 8, Hazards);
		Segments.Register("Crate", 8, Crate);
		Segments.Register("Spikes", 8, Spikes);
		Segments.Register("Volley", 8, Volley);
		Segments.Register("Bricks", 8, Bricks);
		Segments.Register("Doorway", 8, Doorway);
		Segments.Register("Logic", 8, Logic);
	}

	// For `show`: each switcher in play with its state on, each door (shut or open, the way it goes, and its leaf's
	// offset from the shut pose), and each device, its tilt in degrees, "lit" while a head is over it and "punched" while its
	// "Body" is punched by a grip.
	public static void Show()
	{
		var all = new System.Collections.Generic.List<string>();
		foreach (GameObject go in Engine.AllObjects)
		{
			Switcher sw = go.activeInHierarchy ? go.GetComponent<Switcher>() : null;
			if (sw != null) all.Add(go.name.Replace("(Clone)", "") + " " + (sw.isState1 ? sw.state1 : sw.state2).name);
			Door door = go.activeInHierarchy ? go.GetComponent<Door>() : null;
			if (door != null) all.Add(string.Format(System.Globalization.CultureInfo.InvariantCulture, "Door {0} {1:0.00}", door.isClosed ? "shut" : "open", door.firstState.localPosition.x));
			Device d = go.activeInHierarchy ? go.GetComponent<Device>() : null;
			if (d == null) continue;
			float z = ((go.transform.localEulerAngles.z % 360 + 540) % 360) - 180;
			_2dxFX_HSV hsv = go.GetComponentInChildren<_2dxFX_HSV>();
			Transform body = go.transform.Find("Body");
			all.Add(go.name.Replace("(Clone)", "") + " " + Mathf.RoundToInt(z) + "°" + (hsv && hsv._ValueBrightness > 1 ? " lit" : "")
				+ (body && Mathf.Abs(body.localScale.x - 1) > 0.01f ? " punched" : ""));
		}
		if (all.Count > 0) Console.WriteLine("  devices " + string.Join(", ", all));
	}

	// Glass over the whole segment, behind everything: a head cannot hold on it; moss where the player enters.
	static void Glass(SegmentBuilder b, float height)
	{
		Sticker glass = b.Sticker("Glass", 0, height / 2, SegmentBuilder.Width, height + 4);
		glass.canStick = false;
		glass.transform.localPosition += Vector3.forward * 2;
		b.Sticker("Moss", 0, 0, 3.2f, 2f).transform.localPosition += Vector3.forward;
	}

	// A kinematic body the devices move, with the "Body" art a grip punches and brightens.
	static GameObject Rig(GameObject parent, string name, float x, float y, float degrees = 0)
	{
		GameObject go = SegmentBuilder.Add(name, parent, x, y, typeof(Rigidbody2D));
		go.GetComponent<Rigidbody2D>().isKinematic = true;
		go.GetComponent<Rigidbody2D>().gravityScale = 0;
		go.transform.localEulerAngles = new Vector3(0, 0, degrees);
		B.Go("Body", go, typeof(SpriteRenderer), typeof(_2dxFX_HSV));
		return go;
	}

	// The part of a device a head holds on: moves with the device's body, brightens it while a head is over it.
	static Sticker Grip(GameObject parent, string name, float x, float y, float w, float h, Rigidbody2D controller = null)
	{
		GameObject go = SegmentBuilder.Add(name, parent, x, y, typeof(Rigidbody2D), typeof(BoxCollider2D));
		go.layer = LayerMask.NameToLayer("OnlySticker");
		go.GetComponent<BoxCollider2D>().size = new Vector2(w, h);
		Sticker s = go.AddComponent<Sticker>();
		s.controller = controller ?? parent.GetComponent<Rigidbody2D>();
		Device d = parent.GetComponentInParent<Device>();
		if (d != null)
		{
			s.OnEnter.Add(On(d, "Enter"));
			s.OnLeave.Add(On(d, "Leave"));
		}
		return s;
	}

	// ---- 1. sticky devices ----

	static void Sticky(SegmentBuilder b)
	{
		Glass(b, 8);

		// A pendulum swinging 40 degrees either side of straight down from its pivot.
		GameObject bobGo = Rig(b.Objs, "Bob", 1.4f, 3.2f, 40);
		Bob bob = bobGo.AddComponent<Bob>();
		bob.SE_on_sticked = "Play_Bob_Stick";
		bob.vibrateTime = 3;
		Grip(bobGo, "Weight", 0, -1.8f, 1f, 1f);

		// A chopstick that tilts a notch each time a head holds on it.
		GameObject chopGo = Rig(b.Objs, "Chopstick", -1.6f, 1.0f);
		ChopSticker chop = chopGo.AddComponent<ChopSticker>();
		chop.SE_on_sticked = "Play_Chop_Stick";
		chop.degree = 15;
		Grip(chopGo, "Stick", 0, 0, 2.4f, 0.5f).OnSticked.Add(On(chop, "Rotate"));

		// A windmill whose blades turn it the other way when held; the tap button stops it while pressed.
		GameObject millGo = Rig(b.Objs, "Windmill", -1.6f, 3.4f);
		Windmill mill = millGo.AddComponent<Windmill>();
		mill.SE_on_sticked = "Play_Windmill_Stick";
		mill.SE_on_active = "Play_Windmill_On";
		mill.SE_on_unactive = "Play_Windmill_Off";
		mill.speed = 0.6f;
		Grip(millGo, "BladeA", 0, 0, 2.6f, 0.5f).OnSticked.Add(On(mill, "Flip"));
		Grip(millGo, "BladeB", 0, 0, 0.5f, 2.6f).OnSticked.Add(On(mill, "Flip"));

		// A floating bridge of three steps hanging down; the middle one breaks once stood on.
		FloatingBridge bridge = SegmentBuilder.Add("FloatingBridge", b.Objs, 1.6f, 5.8f).AddComponent<FloatingBridge>();
		bridge.count = 3;
		bridge.gapDistance = 1.2f;
		bridge.canBreakSteps.Add(1);
		bridge.brokenParticle = B.Go("Broken", bridge.gameObject, typeof(ParticleSystem));
		for (int i = 0; i < 3; i++)
		{
			GameObject stepGo = Rig(bridge.gameObject, "FloatingStep", 0, -1.2f * i);
			FloatingStep step = stepGo.AddComponent<FloatingStep>();
			step.SE_on_sticked = "Play_Step_Stick";
			stepGo.AddComponent<StepAreaEntity>().breakTime = 0.5f;
			Sticker s = Grip(stepGo, "Plank", 0, 0, 1f, 0.5f);
			s.OnSticked.Add(On(step, "OnSticked"));
			s.OnSticked.Add(On(step, "OnSteped"));
			s.OnUnSticked.Add(On(bridge, "OnUnSteped"));
		}

		// A button pressed by holding on it: it stops the windmill, counts down 3 s and springs back.
		GameObject tapGo = Rig(b.Objs, "TapButton", 0.1f, 2.8f);
		TapButton tap = tapGo.AddComponent<TapButton>();
		tap.SE_on_sticked = "Play_Button_Stick";
		tap.SE_OnTaped = "Play_Button_Press";
		tap.recoverTime = 3;
		tap.showTimeCounter = true;
		tap.normalState = B.Go("Normal", tapGo, typeof(SpriteRenderer));
		tap.tapedState = B.Go("Pressed", tapGo, typeof(SpriteRenderer));
		Sticker ts = Grip(tapGo, "Pad", 0, 0, 1f, 1f);
		ts.OnSticked.Add(On(tap, "OnSticked"));
		ts.OnSticked.Add(On(tap, "Taped"));
		tap.OnPressed.Add(On(mill, "UnActivate"));
		tap.OnReleased.Add(On(mill, "Activate"));
	}

	// A zone around (x, y) reacting to the heads (the Player layer).
	static TriggerArea Zone(GameObject parent, string name, float x, float y, float r, bool once = true)
	{
		GameObject go = SegmentBuilder.Add(name, parent, x, y, typeof(Rigidbody2D), typeof(CircleCollider2D));
		go.GetComponent<Rigidbody2D>().isKinematic = true;
		go.GetComponent<CircleCollider2D>().isTrigger = true;
		go.GetComponent<CircleCollider2D>().radius = r;
		go.layer = LayerMask.NameToLayer("Ignore Raycast");
		TriggerArea t = go.AddComponent<TriggerArea>();
		t.interactiveLayer = LayerMask.GetMask("Player");
		t.onlyExcuteOnce = once;
		return t;
	}

	static GameObject Particle(string name, GameObject parent)
	{
		return B.Go(name, parent, typeof(ParticleSystem));
	}

	// ---- 2. moving ground ----

	static void Ground(SegmentBuilder b)
	{
		Glass(b, 8);

		// An umbrella the lift opens on its way up and closes on its way back, with a warning first.
		Umbrella umbrella = SegmentBuilder.Add("Umbrella", b.Objs, 3f, 2.6f).AddComponent<Umbrella>();
		umbrella.openState = B.Go("Open", umbrella.gameObject, typeof(SpriteRenderer));
		umbrella.closeState = B.Go("Closed", umbrella.gameObject, typeof(SpriteRenderer));
		umbrella.particle = Particle("Alert", umbrella.gameObject);

		// A lift going up 1.5 and back over 4 s; it rests at the top and the bottom (stages 2 and 4 of the mask) and
		// can be held only on its way up and at the top (stages 1 and 2).
		Platform lift = b.Sticker("Lift", 1.6f, 1.4f, 1.2f, 0.6f).gameObject.AddComponent<Platform>();
		lift.axis = Vector2.up;
		lift.vibrateTime = 4;
		lift.vibrateDistance = 1.5f;
		lift.resetTime = 0.5f;
		lift.resetInStage = AttributeMask.Stage2 | AttributeMask.Stage4;
		lift.collideDetectInStage = AttributeMask.Stage1 | AttributeMask.Stage2;
		lift.OnStageOne.Add(On(umbrella, "Warning"));
		lift.OnStageTwo.Add(On(umbrella, "Open"));
		lift.OnStageFour.Add(On(umbrella, "Close"));

		// A row of three forks arched 1 high, each stabbing up and down after a warning shine.
		ForkGroup forks = SegmentBuilder.Add("Forks", b.Objs, 1.5f, 5.6f).AddComponent<ForkGroup>();
		forks.count = 3;
		forks.xAxisDistance = 3;
		forks.yAxisDistance = 1;
		forks.vibreateAxis = Vector2.up;
		forks.delays.AddRange(new[] { 0f, 0.5f, 1f });
		Fork fork = SegmentBuilder.Add("Fork", forks.gameObject, 0, 0, typeof(SpriteRenderer), typeof(_2dxFX_Shiny_Reflect)).AddComponent<Fork>();
		fork.SE_shake = "Play_Fork_Shake";
		fork.SE_attack = "Play_Fork_Attack";
		fork.particle = Particle("Spark", fork.gameObject);
		GameObject spike = SegmentBuilder.Add("Spike", fork.gameObject, 0, 0, typeof(Rigidbody2D), typeof(BoxCollider2D));
		spike.layer = LayerMask.NameToLayer("Entity");
		spike.GetComponent<Rigidbody2D>().isKinematic = true;
		spike.GetComponent<BoxCollider2D>().size = new Vector2(0.3f, 1f);
		Platform stab = spike.AddComponent<Platform>();
		stab.vibrateTime = 6;
		stab.vibrateDistance = 0.8f;
		stab.OnStageOne.Add(On(fork, "Shiny"));
		stab.OnStageTwo.Add(On(fork, "UnShiny"));

		// Lily pads that switch every 2 s between one that holds and one that does not.
		Switcher lilies = SegmentBuilder.Add("Lilies", b.Objs, -1.6f, 1.2f).AddComponent<Switcher>();
		lilies.cdTime = 2;
		lilies.state1 = b.Sticker("LilyOpen", -1.6f, 1.2f, 1f, 1f).gameObject;
		lilies.state2 = b.Sticker("LilyShut", -1.6f, 1.2f, 1f, 1f).gameObject;
		lilies.state2.GetComponent<Sticker>().canStick = false;

		// A spinning door: a bar turning round its middle, sounding while on screen.
		GameObject spin = Rig(b.Objs, "SpinDoor", -2.8f, 4.2f);
		Windmill turn = spin.AddComponent<Windmill>();
		turn.speed = 1.2f;
		SpinDoor sd = spin.AddComponent<SpinDoor>();
		sd.SE_on_EnterView = "Play_SpinDoor_Loop";
		sd.SE_on_LeaveView = "Stop_SpinDoor_Loop";
		GameObject bar = SegmentBuilder.Add("Bar", spin, 0, 0, typeof(BoxCollider2D));
		bar.layer = LayerMask.NameToLayer("Entity");
		bar.GetComponent<BoxCollider2D>().size = new Vector2(2.4f, 0.3f);
		sd.rigdBody = spin.GetComponent<Rigidbody2D>();

		// A conveyor carrying a held head up its lower half and down its upper half.
		ScrollingEntity belt = SegmentBuilder.Add("Conveyor", b.Objs, -2.9f, 1.8f, typeof(Rigidbody2D), typeof(BoxCollider2D)).AddComponent<ScrollingEntity>();
		belt.gameObject.layer = LayerMask.NameToLayer("OnlySticker");
		belt.GetComponent<Rigidbody2D>().isKinematic = true;
		belt.GetComponent<BoxCollider2D>().isTrigger = true;
		belt.GetComponent<BoxCollider2D>().size = new Vector2(1.2f, 4f);
		belt.speed = 1.5f;
		belt.direction = Vector2.up;
		foreach (int side in new[] { -1, 1 })
		{
			GameObject part = SegmentBuilder.Add(side < 0 ? "BeltUp" : "BeltDown", belt.gameObject, 0, side, typeof(Rigidbody2D), typeof(BoxCollider2D));
			part.layer = LayerMask.NameToLayer("OnlySticker");
			part.GetComponent<Rigidbody2D>().isKinematic = true;
			part.GetComponent<BoxCollider2D>().isTrigger = true;
			part.GetComponent<BoxCollider2D>().size = new Vector2(1.2f, 2f);
			part.AddComponent<ScrollingSegment>().direction = side < 0 ? Vector2.up : Vector2.down;
		}

		// Ice: held, it slides off the way the heads point, twice, with the slow-motion hint the first two times.
		Sticker iceGrip = b.Sticker("Ice", -0.4f, 2.0f, 1.4f, 0.6f);
		GameObject iceGo = iceGrip.gameObject;
		SlipEntity ice = iceGo.AddComponent<SlipEntity>();
		ice.time = 1;
		ice.speed = 0.08f;
		ice.hitPoint = 2;
		ice.SE_on_sticked = "Play_Ice_Stick";
		ice.SE_start_highSpeed = "Play_Ice_Slide";
		ice.SE_end_highSpeed = "Play_Ice_Stop";
		ice.particle = Particle("Trail", iceGo);
		ice.hint = B.Go("Hint", iceGo, typeof(SpriteRenderer));
		iceGrip.OnSticked.Add(On(ice, "Slip"));
		iceGrip.OnUnSticked.Add(On(ice, "UnSlip"));
		iceGo.AddComponent<SlipDetect>();

		// Wind blowing a head that holds on in its reach away from its fan, on a slide of ice.
		GameObject fan = SegmentBuilder.Add("Fan", b.Objs, 2.8f, -1.2f);
		GameObject windGo = SegmentBuilder.Add("Wind", fan, 0, 0, typeof(Rigidbody2D), typeof(CircleCollider2D));
		windGo.GetComponent<Rigidbody2D>().isKinematic = true;
		windGo.GetComponent<CircleCollider2D>().isTrigger = true;
		windGo.GetComponent<CircleCollider2D>().radius = 1.2f;
		windGo.layer = LayerMask.NameToLayer("Ignore Raycast");
		Wind wind = windGo.AddComponent<Wind>();
		wind.range = windGo.AddComponent<Range>();
		wind.range.interactiveLayer = LayerMask.GetMask("Player");
		wind.constant = true;
		wind.SE_open_wind = "Play_Wind_Open";
		GameObject gust = B.Go("Gust", null, typeof(Rigidbody2D), typeof(CircleCollider2D));
		gust.layer = LayerMask.NameToLayer("OnlySticker");
		gust.GetComponent<CircleCollider2D>().radius = 0.3f;
		gust.AddComponent<Sticker>();
		SlipEntity slide = gust.AddComponent<SlipEntity>();
		slide.speed = 0.06f;
		slide.hitPoint = 1;
		slide.destructOnEnd = true;
		slide.SE_start_highSpeed = "Play_Wind_Blow";
		wind.sticker = gust;

		// Food drawn to the player.
		b.Group("MagnetFood", -1.6f, 3f, FoodType.Both, SegmentBuilder.Ring(3, 0.5f)).magnet = true;
	}

	// A gate over the entrance sliding open each time a head comes near and shutting each time one leaves; a head in
	// its way while it shuts holds it back (its DoorDetector hands the bump to the Door).
	static void Doorway(SegmentBuilder b)
	{
		Glass(b, 8);
		Door door = SegmentBuilder.Add("Door", b.Objs, 0, -1).AddComponent<Door>();
		door.SE_openDoor = "Play_Door_Open";
		door.SE_closeDoor = "Play_Door_Close";
		GameObject leaf = SegmentBuilder.Add("Leaf", door.gameObject, 0, 0, typeof(SpriteRenderer), typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(DoorDetector));
		leaf.layer = LayerMask.NameToLayer("Terrain");
		leaf.GetComponent<Rigidbody2D>().isKinematic = true;
		leaf.GetComponent<BoxCollider2D>().size = new Vector2(3, 0.4f);
		door.firstState = leaf.transform;
		door.secondState = SegmentBuilder.Add("OpenPose", door.gameObject, 3, 0).transform;
		TriggerArea near = Zone(b.Objs, "DoorSensor", 0, 0, 1.6f, false);
		near.OnEntered.Add(On(door, "Open"));
		near.OnLeaved.Add(On(door, "Close"));
	}

	// ---- 3. hazards ----

	// A body on the Entity layer, solid, that hits push about (a RepulseEntity sounding when hit).
	static GameObject Dummy(GameObject parent, string name, float x, float y, bool dynamic)
	{
		GameObject go = Body(name, parent, x, y, 0.4f, null, dynamic);
		go.AddComponent<RepulseEntity>().SE_onRepulse = "Play_" + name + "_Hit";
		return go;
	}

	static RangeDamage Blast(GameObject parent, float r0, float r1, float time)
	{
		RangeDamage d = EnemyKinds.Blast("Blast", parent, r0, r1, time);
		d.excuteOnce = true;
		return d;
	}

	static void Hazards(SegmentBuilder b)
	{
		Glass(b, 8);

		// A bomb lit when a head comes near: 3 s of ticking, then a blast hurting heads and knocking the dummy.
		GameObject bombGo = SegmentBuilder.Add("Bomb", b.Objs, 0, 2.2f, typeof(SpriteRenderer));
		BombEntity bomb = bombGo.AddComponent<BombEntity>();
		bomb.storageTime = 3;
		bomb.rangeDamage = Blast(bombGo, 0.5f, 2.5f, 0.5f);
		bomb.hint = B.Go("Fuse", bombGo, typeof(SpriteRenderer));
		bomb.activeState = B.Go("Lit", bombGo, typeof(SpriteRenderer));
		bomb.particle = Particle("BombBurst", null);
		bomb.SE_bomb_trigger = "Play_Bomb_Trigger";
		bomb.SE_bomb_count = "Play_Bomb_Count";
		bomb.SE_bomb_count_last = "Play_Bomb_Count_Last";
		bomb.SE_bomb_explode = "Play_Bomb_Explode";
		Zone(b.Objs, "BombSensor", 0, 0.6f, 1.2f).OnEntered.Add(On(bomb, "Trigger"));

		// A dummy right of the bomb in a net: the blast knocks it into the pit, which eliminates it, and switches off the
		// dummy's whisker trigger in the net.
		GameObject dummy = Dummy(b.Objs, "Dummy", 1.6f, 2.4f, true);
		GameObject whisker = SegmentBuilder.Add("DummyWhisker", dummy, 0, 0, typeof(CircleCollider2D));
		whisker.GetComponent<CircleCollider2D>().isTrigger = true;
		whisker.GetComponent<CircleCollider2D>().radius = 0.2f;
		GameObject pit = SegmentBuilder.Add("Pit", b.Objs, 2.9f, 2.4f, typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(Eliminator));
		pit.GetComponent<Rigidbody2D>().isKinematic = true;
		pit.GetComponent<BoxCollider2D>().isTrigger = true;
		pit.GetComponent<BoxCollider2D>().size = new Vector2(1, 3);
		pit.layer = LayerMask.NameToLayer("Ignore Raycast");
		Eliminator elim = pit.GetComponent<Eliminator>();
		elim.eliminateObj = dummy;
		GameEventDispatcher gone = pit.AddComponent<GameEventDispatcher>();
		gone.dispatchOn = GameEventType.Part_Common_FlagDisappear;
		elim.OnEliminate.Add(On(gone, "Dispatch"));
		GameObject net = SegmentBuilder.Add("Net", b.Objs, 1.6f, 2.4f, typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(DisableCollider));
		net.GetComponent<Rigidbody2D>().isKinematic = true;
		net.GetComponent<CircleCollider2D>().isTrigger = true;
		net.GetComponent<CircleCollider2D>().radius = 0.6f;
		net.layer = LayerMask.NameToLayer("Ignore Raycast");
		net.GetComponent<DisableCollider>().disableObj = whisker;
		bomb.rangeDamage.OnHitAny.Add(On(net.GetComponent<DisableCollider>(), "Activate"));
	}

	// Thorns by the entrance: a tap made while the free head is over them hurts.
	static void Spikes(SegmentBuilder b)
	{
		Glass(b, 8);
		Sticker thorns = b.Sticker("Thorns", 1.4f, 0.2f, 1.2f, 1.6f);
		thorns.canStick = false;
		thorns.gameObject.AddComponent<DamageArea>();
	}

	// A giant's mushroom by the entrance and a crate a giant knocks away; a saw sweeping into a post.
	static void Crate(SegmentBuilder b)
	{
		Glass(b, 8);
		b.Giant("Mushroom", 1.0f, -1.0f);
		GameObject crate = Body("Crate", b.Objs, 2.4f, 0.4f, 0.4f, null);
		DeviceRepulseEntity knock = crate.AddComponent<DeviceRepulseEntity>();
		knock.particle = Particle("Splinters", null);
		GameObject feel = SegmentBuilder.Add("Feel", crate, 0, 0, typeof(CircleCollider2D), typeof(DeviceRepulseDetector));
		feel.GetComponent<CircleCollider2D>().isTrigger = true;
		feel.GetComponent<CircleCollider2D>().radius = 0.7f;
		GameObject post = Dummy(b.Objs, "Post", 2.6f, 2.8f, false);
		SegmentBuilder.Add("Feel", post, 0, 0, typeof(CircleCollider2D), typeof(DamageDeviceDetect)).GetComponent<CircleCollider2D>().isTrigger = true;
		GameObject sawGo = SegmentBuilder.Add("Saw", b.Objs, 0.6f, 2.8f, typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(DamageDevice));
		sawGo.layer = LayerMask.NameToLayer("Entity");
		sawGo.GetComponent<Rigidbody2D>().isKinematic = true;
		sawGo.GetComponent<CircleCollider2D>().radius = 0.4f;
		Platform sweep = sawGo.AddComponent<Platform>();
		sweep.axis = Vector2.right;
		sweep.vibrateTime = 3;
		sweep.vibrateDistance = 1.4f;
	}

	// Turrets firing each kind of projectile at a head in reach: arrows, exploding shells, boomerangs and flak.
	static void Volley(SegmentBuilder b)
	{
		Glass(b, 8);
		string[] kinds = { "Arrow", "Shell", "Boomerang", "Flak" };
		for (int i = 0; i < kinds.Length; i++)
		{
			GameObject root = SegmentBuilder.Add(kinds[i] + "Turret", b.Objs, -3f + 2f * i, 4f, typeof(Creature));
			GameObject body = Dummy(root, kinds[i] + "Gun", 0, 0, false);
			ArcherEntity gun = body.AddComponent<ArcherEntity>();
			gun.range = Sensor("Range", root, 0, 0, 6);
			gun.prepareTime = 1 + i;
			gun.cdTime = 6;
			gun.storageTime = 0.5f;
			gun.SE_fire = "Play_" + kinds[i] + "_Fire";
			gun.bullets.Add(new DropItem { item = Projectile(kinds[i]), probability = 1 });
		}
	}

	static GameObject Projectile(string kind)
	{
		GameObject go = Body(kind, null, 0, 0, 0.3f, null);
		go.GetComponent<CircleCollider2D>().isTrigger = true;
		ProjectileEntity p;
		switch (kind)
		{
			case "Arrow": BulletEntity a = go.AddComponent<BulletEntity>(); a.speed = 5; a.maxDistance = 10; p = a; break;
			case "Shell":
				BulletExplodeEntity s = go.AddComponent<BulletExplodeEntity>();
				s.speed = 4; s.maxDistance = 8; s.body = B.Go("ShellBody", go, typeof(SpriteRenderer));
				s.rangeDamage = Blast(go, 0.5f, 1.5f, 0.3f);
				p = s;
				break;
			case "Boomerang": BoomerangEntity r = go.AddComponent<BoomerangEntity>(); r.forwardMaxDistance = 6; r.speed = 4; p = r; break;
			default:
				FlakEntity f = go.AddComponent<FlakEntity>();
				f.body = B.Go("FlakBody", go, typeof(SpriteRenderer));
				f.hint = B.Go("Target", go, typeof(SpriteRenderer));
				f.rangeDamage = Blast(go, 0.5f, 1.5f, 0.3f);
				f.SE_bomb_explode = "Play_Flak_Explode";
				p = f;
				break;
		}
		p.damageOnEnemy = true;
		p.SE_projectileHit = "Play_" + kind + "_HitEnemy";
		p.SE_projectileDisable = "Play_" + kind + "_Knocked";
		go.AddComponent<RepulseEntity>().SE_onRepulse = "Play_" + kind + "_Repulse";
		return go;
	}

	// ---- 4. bricks ----

	// A brick at (x, y) whose top a head grips (w by h, the brick's size unless given); the grip is part of the whole
	// brick, so a broken brick can no longer be held.
	static Brick Brick<T>(SegmentBuilder b, string name, float x, float y, int hits, float w = 1.1f, float h = 1.1f) where T : Brick
	{
		GameObject go = Rig(b.Objs, name, x, y);
		go.layer = LayerMask.NameToLayer("Entity");
		go.AddComponent<BoxCollider2D>().size = new Vector2(1, 1);
		T brick = go.AddComponent<T>();
		brick.hitPoint = hits;
		brick.normalState = B.Go("Whole", go, typeof(SpriteRenderer));
		brick.brokenState = B.Go("Broken", go, typeof(SpriteRenderer));
		brick.SE_brick_hit = "Play_" + name + "_Hit";
		brick.SE_brick_broken = "Play_" + name + "_Broken";
		brick.particle = Particle("Dust", null);
		Sticker top = Grip(brick.normalState, "Top", 0, 0, w, h, go.GetComponent<Rigidbody2D>());
		top.OnSticked.Add(On(brick, "Break"));
		AcceptDamageEntity hit = go.AddComponent<AcceptDamageEntity>();
		hit.OnDamage.Add(On(brick, "Break"));
		return brick;
	}

	static void Bricks(SegmentBuilder b)
	{
		Glass(b, 8);
		b.Objs.transform.Find("Glass").GetComponent<BoxCollider2D>().size = new Vector2(SegmentBuilder.Width, 20);
		GameObject fish = SegmentBuilder.Food(null, FoodType.Cat, 0, 0).gameObject;
		GameObject bone = SegmentBuilder.Food(null, FoodType.Dog, 0, 0).gameObject;

		// Two dog slabs across the entrance, one over the other, broken only by a grip: the dog, the head swinging
		// first, breaks the upper one and is rewarded with bones; the cat, swinging next, breaks the lower one and
		// gets nothing.
		for (int i = 0; i < 2; i++)
		{
			var dog = (TypeBrick)Brick<TypeBrick>(b, "DogSlab", 0, -0.7f, 1, SegmentBuilder.Width, 6);
			dog.transform.localPosition += Vector3.forward * (i - 2);
			UnityEngine.Object.DestroyImmediate(dog.GetComponent<AcceptDamageEntity>());
			dog.type = FoodType.Dog;
			dog.bonusType = BonusType.Drops;
			dog.brokenDropList.Add(new DropItem { item = bone, probability = 1 });
		}

		// Under them, a brick taking three hits, dropping a fish on each of the first two and two bones when it breaks.
		Brick brick = Brick<Brick>(b, "Brick", 1.6f, 1.2f, 3);
		brick.hitDropList.Add(new DropItem { item = fish, probability = 1 });
		brick.brokenDropList.Add(new DropItem { item = bone, probability = 1 });
		brick.brokenMinDropCount = brick.brokenMaxDropCount = 2;

		// Bricks of a food type: the cat's pays score, the both-kind one a heart.
		var cat = (TypeBrick)Brick<TypeBrick>(b, "CatBrick", -1.6f, 1.2f, 1);
		cat.type = FoodType.Cat;
		var heart = (TypeBrick)Brick<TypeBrick>(b, "HeartBrick", 0, 2.8f, 1);
		heart.type = FoodType.Both;
		heart.bonusType = BonusType.Hitpoint;
		foreach (TypeBrick t in b.Objs.GetComponentsInChildren<TypeBrick>())
		{
			t.brokenUnRightState = B.Go("Wrong", t.gameObject, typeof(SpriteRenderer));
			t.SE_tapRight = "Play_Brick_Right";
			t.SE_tapWrong = "Play_Brick_Wrong";
		}

		// A giant's brick: held, it makes the player giant.
		GameObject giantGo = Rig(b.Objs, "GiantBrick", 1.6f, 2.8f);
		Grip(giantGo, "Top", 0, 0, 1f, 1f).OnSticked.Add(On(giantGo.AddComponent<GiantBrick>(), "Giant"));
	}

	// ---- 5. level logic ----

	static void Logic(SegmentBuilder b)
	{
		Glass(b, 8);
		b.Sticker("Ledge", 0, 1.6f, 3f, 1f);

		// The hall round the ledge, out of reach of where the player enters: entering it sends a game event; both heads
		// in it tick the timer; a head held in it shows the signs one by one; leaving it logs; both heads out of it
		// return the camera.
		TriggerArea hall = Zone(b.Objs, "Hall", 0, 2.5f, 1.6f);
		GameEventDispatcher call = hall.gameObject.AddComponent<GameEventDispatcher>();
		call.dispatchOn = GameEventType.Part_Common_FlagDisappear;
		Timer timer = hall.gameObject.AddComponent<Timer>();
		timer.time = 2;
		SequenceDisplay signs = SegmentBuilder.Add("Signs", b.Objs, 0, 3).AddComponent<SequenceDisplay>();
		for (int i = 0; i < 3; i++) signs.targets.Add(SegmentBuilder.Add("Sign" + i, signs.gameObject, i - 1, 0, typeof(SpriteRenderer)).transform);
		CameraControl cam = SegmentBuilder.Add("CameraControl", b.Objs, 0, 0).AddComponent<CameraControl>();
		cam.procedural.Add(new CameraProperty(1, 3, new Vector3(0, 2, 0)));
		cam.procedural.Add(new CameraProperty(1, 1, new Vector3(2, 2, 0)));
		cam.recoverTime = 1;
		hall.OnEntered.Add(On(call, "Dispatch"));
		hall.OnPlayerFullyEntered.Add(On(timer, "Tick"));
		hall.OnPlayerStickedIn.Add(On(signs, "Display"));
		hall.OnPlayerStickedIn.Add(On(timer, "Tick"));
		hall.OnLeaved.Add(On(hall, "OutputMessage"));
		hall.OnPlayerFullyLeaved.Add(On(cam, "Recover"));

		// The event starts the camera steps and a cart on its path; the cart's ball drops dots a head can touch.
		GameEventListener hear = SegmentBuilder.Add("Listener", b.Objs, 0, 0).AddComponent<GameEventListener>();
		hear.listenOn = GameEventType.Part_Common_FlagDisappear;
		hear.OnHappened.Add(On(cam, "Activate"));
		// The route is set up (Start) before the cart that rides it.
		SequencePath route = SegmentBuilder.Add("Route", b.Objs, 2.4f, 0).AddComponent<SequencePath>();
		PathMoveEntity mover = SegmentBuilder.Add("Cart", b.Objs, 2.4f, 0).AddComponent<PathMoveEntity>();
		GameObject ball = SegmentBuilder.Add("Ball", mover.gameObject, 0, 0, typeof(Rigidbody2D), typeof(CircleCollider2D));
		ball.GetComponent<Rigidbody2D>().isKinematic = true;
		ball.GetComponent<CircleCollider2D>().isTrigger = true;
		ball.GetComponent<CircleCollider2D>().radius = 0.3f;
		mover.body = ball.GetComponent<Rigidbody2D>();
		mover.delay = 0.2f;
		mover.multiPath = route;
		foreach (float[] leg in new[] { new float[] { 0, 0, 0, 3 }, new float[] { 0, 3, -4.8f, 3 } })
		{
			CPC_WayPoint p = SegmentBuilder.Add("Leg", mover.multiPath.gameObject, 0, 0).AddComponent<CPC_WayPoint>();
			p.points.Add(new CPC_Point { position = new Vector3(leg[0], leg[1], 0) });
			p.points.Add(new CPC_Point { position = new Vector3(leg[2], leg[3], 0) });
			p.playOnAwakeTime = 2;
		}
		hear.OnHappened.Add(On(mover, "StartPath"));
		DynamicPath trail = SegmentBuilder.Add("Trail", b.Objs, 0, 0).AddComponent<DynamicPath>();
		trail.render = B.Go("Line", trail.gameObject, typeof(LineRenderer)).GetComponent<LineRenderer>();
		trail.dotRadius = 0.3f;
		trail.dotExistTime = 3;
		trail.interactiveLayer = LayerMask.GetMask("Player");
		DynamicPathProduce drop = ball.AddComponent<DynamicPathProduce>();
		drop.path = trail;
		drop.rate = 0.2f;
		GameEventDispatcher touched = trail.gameObject.AddComponent<GameEventDispatcher>();
		touched.dispatchOn = GameEventType.Part_L08_SmallBeeDead;
		trail.OnEntered.Add(On(touched, "Dispatch"));

		// A basket counting balls: the cart's ball ends its route in it.
		GameObject basket = SegmentBuilder.Add("Basket", b.Objs, -2.4f, 3, typeof(Rigidbody2D), typeof(BoxCollider2D));
		basket.GetComponent<Rigidbody2D>().isKinematic = true;
		basket.GetComponent<BoxCollider2D>().isTrigger = true;
		basket.GetComponent<BoxCollider2D>().size = new Vector2(1, 1);
		basket.layer = LayerMask.NameToLayer("Ignore Raycast");
		AreaCounter counter = basket.AddComponent<AreaCounter>();
		counter.countObj = ball;

		// The timer's end is the level's goal.
		Goal goal = SegmentBuilder.Add("Goal", b.Objs, 0, 6).AddComponent<Goal>();
		goal.particle = Particle("Confetti", null);
		timer.OnComplete.Add(On(goal, "Complete"));
	}
}
