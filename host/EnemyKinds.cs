// Builders for the enemy kinds: each places one enemy, with its bodies, ranges, paths and EventDelegate
// wiring, at (x, y) under a segment's parent object. Art is a placeholder skeleton.
using Spine.Unity;
using UnityEngine;
using static SegmentBuilder;

static class EnemyKinds
{
	// The layers a sensor reacts to: the player's heads.
	public static int Heads = LayerMask.GetMask("Player");

	public static EventDelegate On(MonoBehaviour target, string method)
	{
		return new EventDelegate(target, method);
	}

	public static void Skin(GameObject go, string anim)
	{
		SkeletonAnimation s = go.AddComponent<SkeletonAnimation>();
		s.loop = true;
		s.AnimationName = anim;
	}

	// A body on the Entity layer: a rigidbody without gravity and a solid circle.
	public static GameObject Body(string name, GameObject parent, float x, float y, float r, string anim, bool dynamic = false)
	{
		GameObject go = Add(name, parent, x, y, typeof(Rigidbody2D), typeof(CircleCollider2D));
		go.layer = LayerMask.NameToLayer("Entity");
		Rigidbody2D rb = go.GetComponent<Rigidbody2D>();
		rb.bodyType = dynamic ? RigidbodyType2D.Dynamic : RigidbodyType2D.Kinematic;
		rb.gravityScale = 0;
		go.GetComponent<CircleCollider2D>().radius = r;
		if (anim != null) Skin(go, anim);
		return go;
	}

	// A trigger on a body of its own, so the enemy body it rides on does not get its messages.
	static GameObject Own(GameObject go)
	{
		go.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
		return go;
	}

	public static Range Sensor(string name, GameObject parent, float x, float y, float r)
	{
		GameObject go = Own(Add(name, parent, x, y, typeof(CircleCollider2D), typeof(Range)));
		go.layer = LayerMask.NameToLayer("Ignore Raycast");
		CircleCollider2D c = go.GetComponent<CircleCollider2D>();
		c.isTrigger = true;
		c.radius = r;
		Range range = go.GetComponent<Range>();
		range.interactiveLayer = Heads;
		return range;
	}

	public static RangeDamage Blast(string name, GameObject parent, float r0, float r1, float time, bool enemies = true)
	{
		GameObject go = Own(Add(name, parent, 0, 0, typeof(CircleCollider2D), typeof(RangeDamage)));
		go.GetComponent<CircleCollider2D>().isTrigger = true;
		RangeDamage d = go.GetComponent<RangeDamage>();
		d.interactiveLayer = Heads | (enemies ? LayerMask.GetMask("Entity") : 0);
		d.startRadius = r0;
		d.endRadius = r1;
		d.durationTime = time;
		d.particle = Add("particle", go, 0, 0, typeof(ParticleSystem));
		d.hint = Add("hint", go, 0, 0, typeof(SpriteRenderer));
		return d;
	}

	// A loop of points around the parent's origin.
	public static CPC_WayPoint Path(GameObject parent, Transform mover, float time, params float[] xy)
	{
		CPC_WayPoint p = Add("Path", parent, 0, 0, typeof(CPC_WayPoint)).GetComponent<CPC_WayPoint>();
		for (int i = 0; i + 1 < xy.Length; i += 2) p.points.Add(new CPC_Point { position = new Vector3(xy[i], xy[i + 1], 0) });
		p.selectedCamera = mover;
		p.looped = true;
		p.afterLoop = CPC_EAfterLoop.RepeatLoop;
		p.playOnAwakeTime = time;
		return p;
	}

	public static EnemyEntity Enemy(GameObject body, int hp, Assets a, bool bar = true)
	{
		EnemyEntity e = body.AddComponent<EnemyEntity>();
		e.hitPoint = hp;
		e.showHpBar = bar;
		e.SE_enemy_hit = "Play_PA_Enemy";
		e.SE_enemy_dead = "Play_Enemy_Dead";
		if (a != null)
		{
			e.particle = a.dead;
			e.dropList.Add(new DropItem { item = a.fish, probability = 1 });
			e.minDropCount = 2;
			e.maxDropCount = 3;
		}
		return e;
	}

	public static AcceptDamageInDirection Stun(GameObject body, float time, int degree = 181)
	{
		AcceptDamageInDirection s = body.AddComponent<AcceptDamageInDirection>();
		s.time = time;
		s.frontDegree = degree;
		s.SE_hitOutDirection = "Play_PA_Block";
		s.stunPartilce = Add("stun", body, 0, 1, typeof(ParticleSystem));
		return s;
	}

	// The shared assets of a segment: the death burst and the dropped food.
	public class Assets
	{
		public GameObject dead = B.Go("EnemyDead", null, typeof(ParticleSystem));
		public GameObject fish = Fish();

		static GameObject Fish()
		{
			GameObject go = B.Go("DropFish", null, typeof(CircleCollider2D), typeof(Food));
			go.GetComponent<CircleCollider2D>().isTrigger = true;
			go.GetComponent<CircleCollider2D>().radius = 0.4f;
			go.GetComponent<Food>().type = FoodType.Cat;
			return go;
		}
	}

	// ---- the kinds ----

	// A bee on a loop path that chases a head in its range and flies back to where it left the path.
	// Its hurt reaction sits on a plain AcceptDamageEntity ahead of the stun, so a killing hit plays hurt, then the death.
	public static Bee Bee(GameObject parent, float x, float y, Assets a, string name = "Bee", float range = 4, int hp = 2)
	{
		GameObject root = Add(name, parent, x, y, typeof(Bee), typeof(ChaseEntity));
		Bee bee = root.GetComponent<Bee>();
		ChaseEntity chase = root.GetComponent<ChaseEntity>();
		GameObject body = Body(name + "Body", root, 0, 0, 0.6f, "idle", true);
		body.AddComponent<FlipFace>();
		Add("Shadow", body, 0, -1, typeof(Shadow));
		Path(root, body.transform, 6, 0, 0, 1.5f, 0.5f, 0, 1, -1.5f, 0.5f).playOnAwake = true;
		chase.range = Sensor("Range", root, 0, 0, range);
		chase.chasingSpeed = 3;
		chase.force = 8;
		chase.attackDistance = 0.5f;
		chase.OnChase.Add(On(bee, "Rush"));
		chase.OnIdle.Add(On(bee, "Idle"));
		Enemy(body, hp, a).OnDead.Add(On(bee, "Dead"));
		body.AddComponent<AcceptDamageEntity>().OnDamage.Add(On(bee, "Hurt"));
		Stun(body, 1);
		return bee;
	}

	// A bear held up by a balloon: its archer shoots arrows at a head in range; popping the balloon drops it.
	public static Bear BalloonBear(GameObject parent, float x, float y, Assets a)
	{
		GameObject root = Add("BalloonBear", parent, x, y, typeof(Bear));
		Bear bear = root.GetComponent<Bear>();
		GameObject body = Body("BearBody", root, 0, 0, 0.8f, "airidle1");
		Enemy(body, 1, null, false).hitable = false;
		body.AddComponent<FlipFace>();
		Add("Shadow", body, 0, -2, typeof(Shadow));
		ArcherEntity archer = Add("Archer", root, 0, 0, typeof(ArcherEntity)).GetComponent<ArcherEntity>();
		archer.range = Sensor("Range", root, 0, 0, 7);
		archer.bodyGameObject = body;
		archer.prepareTime = 0.5f;
		archer.cdTime = 2;
		archer.storageTime = 1;
		archer.SE_prepare = "Play_Bear_Prepare";
		archer.SE_fire = "Play_Bear_Fire";
		archer.bullets.Add(new DropItem { item = Arrow(), probability = 1 });
		archer.OnPrepare.Add(On(bear, "Prepare"));
		archer.OnShoot.Add(On(bear, "Fire"));
		archer.OnLeaved.Add(On(bear, "Idle"));
		GameObject balloon = Body("Balloon", root, 0, 1.6f, 0.6f, "balloon");
		Enemy(balloon, 1, a, false).damage = 0;
		DesctructEntity pop = balloon.AddComponent<DesctructEntity>();
		pop.OnDestruct.Add(On(bear, "Explode"));
		pop.OnDestruct.Add(On(bear, "Drop"));
		return bear;
	}

	// An arrow: flies straight, hurts a head, can be knocked back into enemies.
	public static GameObject Arrow()
	{
		GameObject go = Body("Arrow", null, 0, 0, 0.3f, null);
		go.GetComponent<CircleCollider2D>().isTrigger = true;
		BulletEntity bullet = go.AddComponent<BulletEntity>();
		bullet.speed = 6;
		bullet.maxDistance = 10;
		bullet.damageOnEnemy = true;
		bullet.SE_projectileHitTerrain = "Play_Arrow_Hit";
		RepulseEntity r = go.AddComponent<RepulseEntity>();
		r.time = 1;
		r.SE_onRepulse = "Play_Arrow_Repulse";
		return go;
	}

	// A turret archer whose shells explode at their range's end or on terrain once their grace time ran out.
	public static ArcherEntity Turret(GameObject parent, float x, float y, Assets a)
	{
		GameObject root = Add("Turret", parent, x, y, typeof(Creature));
		GameObject body = Body("TurretBody", root, 0, 0, 0.7f, "idle");
		Enemy(body, 2, a);
		Stun(body, 1);
		ArcherEntity archer = body.AddComponent<ArcherEntity>();
		archer.range = Sensor("Range", root, 0, 0, 6);
		archer.prepareTime = 0.5f;
		archer.cdTime = 3;
		archer.storageTime = 0.5f;
		archer.bulletDetectTerrainTime = 0.3f;
		archer.SE_fire = "Play_Turret_Fire";
		GameObject shell = Body("Shell", null, 0, 0, 0.3f, null);
		shell.GetComponent<CircleCollider2D>().isTrigger = true;
		BulletExplodeEntity s = shell.AddComponent<BulletExplodeEntity>();
		s.speed = 4;
		s.maxDistance = 8;
		s.body = Add("shellBody", shell, 0, 0, typeof(SpriteRenderer));
		s.rangeDamage = Blast("Blast", shell, 0.5f, 1.5f, 0.3f);
		archer.bullets.Add(new DropItem { item = shell, probability = 1 });
		return archer;
	}

	// A rat that runs away from a head in its sensor, kept inside its loop of waypoints; its Tail creature plays the
	// fast run and the fear on the eye's animator while it flees.
	public static EscapeEntity Rat(GameObject parent, float x, float y, Assets a)
	{
		GameObject root = Add("Rat", parent, x, y, typeof(Tail), typeof(EscapeEntity));
		EscapeEntity rat = root.GetComponent<EscapeEntity>();
		rat.entity = Body("RatBody", root, 0, 0, 0.5f, "slow");
		rat.sensor = Sensor("Range", rat.entity, 0, 0, 3);
		rat.path = Path(root, null, 1, -3, -1.5f, 3, -1.5f, 3, 1.5f, -3, 1.5f);
		rat.speed = 3;
		rat.tail = Add("Tail", rat.entity, -0.5f, 0);
		Add("Eye", rat.entity, 0.3f, 0.2f, typeof(Animator), typeof(Eye));
		Tail c = root.GetComponent<Tail>();
		rat.OnEscape.Add(On(c, "Escape"));
		rat.OnIdle.Add(On(c, "Idle"));
		EnemyEntity e = Enemy(rat.entity, 1, a);
		e.OnDead.Add(On(c, "Dead"));
		Stun(rat.entity, 0.5f);
		return rat;
	}

	// A flyer on a loop path; a stun pauses its path and it resumes from where it was knocked to.
	public static FlyingEntity Flyer(GameObject parent, float x, float y, Assets a)
	{
		GameObject root = Add("Flyer", parent, x, y, typeof(Creature), typeof(FlyingEntity));
		FlyingEntity fly = root.GetComponent<FlyingEntity>();
		fly.body = Body("FlyerBody", root, 0, 0, 0.6f, "fly");
		fly.body.AddComponent<FlipFace>();
		fly.path = Path(root, fly.body.transform, 4, 0, 0, 2, 0, 2, 2, 0, 2);
		fly.path.playOnAwake = true;
		fly.randomBegin = false;
		EnemyEntity e = Enemy(fly.body, 2, a);
		e.OnDead.Add(On(root.GetComponent<Creature>(), "Dead"));
		Stun(fly.body, 1);
		return fly;
	}

	// A mole field: rounds of moles popping up at random holes, hiding again when hit or when their time ends.
	public static HideGroup Moles(GameObject parent, float x, float y, Assets a)
	{
		HideGroup group = Add("MoleField", parent, x, y, typeof(HideGroup)).GetComponent<HideGroup>();
		group.minAppearEntityInRound = 1;
		group.maxAppearEntityInRound = 2;
		group.roundCircleTime = 4;
		group.randomOnAppear = 0.5f;
		group.spawnedEntityExistTime = 3;
		GameObject mole = Mole(a);
		for (int i = 0; i < 3; i++)
			Add("Hole" + i, group.gameObject, (i - 1) * 2f, 0, typeof(Spawner)).GetComponent<Spawner>().prefab = mole;
		return group;
	}

	static GameObject Mole(Assets a)
	{
		GameObject root = B.Go("Mole", null, typeof(Animator), typeof(Mole), typeof(HideEntity));
		Mole mole = root.GetComponent<Mole>();
		HideEntity hide = root.GetComponent<HideEntity>();
		hide.showDelayTime = 0.5f;
		hide.hideExistTime = 1;
		hide.SE_on_show = "Play_Mole_Show";
		hide.OnAppear.Add(On(mole, "Appear"));
		hide.OnLeave.Add(On(mole, "Leave"));
		GameObject body = Add("Body", root, 0, 0, typeof(Rigidbody2D), typeof(CapsuleCollider2D));
		body.layer = LayerMask.NameToLayer("Entity");
		body.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
		Skin(body, "born");
		Enemy(body, 1, a, false).OnDead.Add(On(mole, "Dead"));
		AcceptDamageInDirection s = Stun(body, 0.5f);
		s.OnDamage.Add(On(mole, "Hurt"));
		s.OnDamage.Add(On(hide, "Hit"));
		return root;
	}

	// A frog sitting on a bomb: a head in its sensor arms the fuse, which rewinds when the head leaves early;
	// past unRevertbleTime it counts down and explodes once.
	public static SenserBombEntity Frog(GameObject parent, float x, float y, Assets a)
	{
		GameObject root = Add("Frog", parent, x, y, typeof(Frog), typeof(SenserBombEntity));
		Frog frog = root.GetComponent<Frog>();
		SenserBombEntity bomb = root.GetComponent<SenserBombEntity>();
		GameObject body = Body("FrogBody", root, 0, 0, 0.7f, "idle");
		frog.normalState = body;
		EnemyEntity e = Enemy(body, 2, a);
		e.destructOnDead = false;
		e.OnDead.Add(On(frog, "Dead"));
		Stun(body, 1);
		bomb.sensor = Sensor("Range", root, 0, 0, 3.5f);
		bomb.rangeDamage = Blast("Explosion", root, 1, 3, 0.5f);
		bomb.hint = Add("hint", root, 0, 1.2f, typeof(SpriteRenderer));
		bomb.activeState = Add("ActiveState", root, 0, 0);
		bomb.particle = a.dead;
		bomb.storageTime = 3;
		bomb.unRevertbleTime = 1.5f;
		bomb.SE_bomb_trigger = "Play_Bomb_Trigger";
		bomb.SE_bomb_count = "Play_Bomb_Count";
		bomb.SE_bomb_count_last = "Play_Bomb_Count_Last";
		bomb.SE_bomb_explode = "Play_Bomb_Explode";
		bomb.OnEntered.Add(On(frog, "Threaten"));
		bomb.OnLeaved.Add(On(frog, "UnThreaten"));
		bomb.OnUnRevert.Add(On(frog, "Angry"));
		return bomb;
	}

	// A snail walking its waypoints: a hit makes it retract, a second hit while retracted launches its shell.
	public static Snail Snail(GameObject parent, float x, float y, Assets a)
	{
		GameObject root = Add("Snail", parent, x, y, typeof(Snail));
		Snail snail = root.GetComponent<Snail>();
		snail.randomRevert = false;
		WayPointEntity walk = Add("Walk", root, 0, 0, typeof(WayPointEntity)).GetComponent<WayPointEntity>();
		GameObject body = Body("SnailBody", root, 0, 0, 0.6f, "work");
		walk.body = body;
		walk.path = Path(walk.gameObject, null, 6, -1.5f, 0, 1.5f, 0);
		walk.path.looped = false;
		walk.path.revertOnComplete = true;
		Add("Shadow", body, 0, -0.6f, typeof(Shadow));
		Enemy(body, 3, a).damage = 0;
		AcceptDamageInDirection s = Stun(body, 0.5f);
		s.OnDamage.Add(On(snail, "Hit"));
		s.OnDamage.Add(On(snail, "Hide"));
		RocketEntity rocket = body.AddComponent<RocketEntity>();
		rocket.speed = 8;
		rocket.hitTime = 3;
		rocket.SE_rocket_hit = "Play_Shell_Hit";
		rocket.SE_rocket_explode = "Play_Shell_Explode";
		return snail;
	}

	// The monkey king on his throne shoots; at his death he drops his hat and an angry monkey jumps out.
	public static MonkeyKing MonkeyKing(GameObject parent, float x, float y, Assets a)
	{
		GameObject root = Add("MonkeyKing", parent, x, y, typeof(MonkeyKing));
		MonkeyKing king = root.GetComponent<MonkeyKing>();
		GameObject body = Body("Archer", root, 0, 0, 0.8f, "idle");
		Enemy(body, 1, a);
		Stun(body, 0.5f);
		ArcherEntity archer = body.AddComponent<ArcherEntity>();
		archer.bodyGameObject = body;
		archer.range = Sensor("Range", root, 0, 0, 6);
		archer.bullets.Add(new DropItem { item = Arrow(), probability = 1 });
		archer.prepareTime = 1;
		archer.cdTime = 3;
		body.GetComponent<EnemyEntity>().OnDead.Add(On(king, "DropHat"));
		king.hat = Add("Hat", root, 0, 1, typeof(Animator));
		king.hat.SetActive(false);
		king.jumpPosition = Add("JumpTo", root, 3, 0);
		king.spawner = Add("Spawner", root, 0, 0, typeof(Spawner)).GetComponent<Spawner>();
		king.spawner.prefab = AngryMonkey(a);
		return king;
	}

	static GameObject AngryMonkey(Assets a)
	{
		GameObject root = B.Go("AngryMonkey", null, typeof(Monkey), typeof(MonkeyKingAngry));
		MonkeyKingAngry angry = root.GetComponent<MonkeyKingAngry>();
		angry.jumpTime = 1;
		angry.SE_jump = "Play_Monkey_Jump";
		angry.SE_land = "Play_Monkey_Land";
		angry.body = Body("AngryBody", root, 0, 0, 0.7f, "idle");
		EnemyEntity e = Enemy(angry.body, 2, a);
		e.OnDead.Add(On(root.GetComponent<Monkey>(), "Dead"));
		Stun(angry.body, 0.5f);
		ArcherEntity archer = angry.body.AddComponent<ArcherEntity>();
		archer.range = Sensor("Range", angry.body, 0, 0, 6);
		archer.bullets.Add(new DropItem { item = Arrow(), probability = 1 });
		archer.prepareTime = 0.5f;
		archer.cdTime = 2;
		return root;
	}

	// A door of forks that comes along its path when a head enters its zone and pauses after it hurts a head.
	public static DangerDoor DangerDoor(GameObject parent, float x, float y)
	{
		GameObject root = Add("DangerDoor", parent, x, y, typeof(DangerDoor), typeof(PathMoveEntity), typeof(Door));
		DangerDoor door = root.GetComponent<DangerDoor>();
		door.SE_on_EnterView = "Play_DangerDoor_LP";
		door.SE_on_LeaveView = "Stop_DangerDoor_LP";
		Door d = root.GetComponent<Door>();
		d.firstState = Add("Closed", root, 0, 0, typeof(SpriteRenderer)).transform;
		d.secondState = Add("Open", root, 0, 2).transform;
		door.forkGroup = Add("Forks", root, 0, 0, typeof(Animator));
		GameObject fork = Body("Fork", door.forkGroup, 0, 0, 0.8f, null);
		Enemy(fork, 1, null, false).hitable = false;
		PathMoveEntity move = root.GetComponent<PathMoveEntity>();
		move.body = fork.GetComponent<Rigidbody2D>();
		move.path = Path(root, fork.transform, 6, 0, 0, -4, 0);
		move.path.looped = false;
		move.path.revertOnComplete = true;
		move.delay = 0.2f;
		TriggerArea zone = Add("Zone", root, -3, 0, typeof(BoxCollider2D), typeof(TriggerArea)).GetComponent<TriggerArea>();
		zone.GetComponent<BoxCollider2D>().isTrigger = true;
		zone.GetComponent<BoxCollider2D>().size = new Vector2(6, 4);
		zone.interactiveLayer = Heads;
		zone.OnEntered.Add(On(door, "Appear"));
		zone.OnEntered.Add(On(move, "StartPath"));
		return door;
	}

	// A live wire: hurts a head that touches it, buzzes while on screen.
	public static Electric Electric(GameObject parent, float x, float y)
	{
		GameObject root = Add("Electric", parent, x, y, typeof(Electric));
		GameObject body = Body("Wire", root, 0, 0, 0.5f, null);
		Enemy(body, 1, null, false).hitable = false;
		return root.GetComponent<Electric>();
	}

	// A hidden patch of terrain that fades out and lets the player through when revealed.
	public static AreaEntity Hidden(GameObject parent, float x, float y)
	{
		GameObject go = Add("HiddenArea", parent, x, y, typeof(Ferr2DT_PathTerrain), typeof(MeshRenderer), typeof(PolygonCollider2D), typeof(AreaEntity));
		go.layer = LayerMask.NameToLayer("Terrain");
		go.GetComponent<MeshRenderer>().material = new Material { name = "Hidden" };
		return go.GetComponent<AreaEntity>();
	}

	// Scenery that takes hits: a swinging sign (push), a bush (shake), a crate (breaks), a bubble (any hit pops it).
	public static void Scenery(GameObject parent, float x, float y)
	{
		GameObject sign = Body("Sign", parent, x, y, 0.5f, null);
		sign.AddComponent<PushEntity>().force = 2;
		GameObject bush = Body("Bush", parent, x + 1.5f, y, 0.5f, null);
		bush.AddComponent<ShakeEntity>();
		Add("leaves", bush, 0, 0, typeof(SpriteRenderer));
		GameObject crate = Body("Crate", parent, x, y - 1.5f, 0.5f, null);
		crate.AddComponent<Destructible2D.D2dDestructible>();
		crate.AddComponent<BreakableEntity>();
		for (int i = 0; i < 2; i++) Body("Piece" + i, crate, i - 0.5f, 0, 0.2f, null).GetComponent<CircleCollider2D>().isTrigger = true;
		GameObject bubble = Body("Bubble", parent, x + 1.5f, y - 1.5f, 0.5f, null);
		bubble.AddComponent<DesctructEntity>();
	}

	// A block that knocks a head back and pushes back whatever hits it.
	public static RepulseEntity Boulder(GameObject parent, float x, float y, Assets a)
	{
		GameObject root = Add("Boulder", parent, x, y, typeof(Creature));
		GameObject body = Body("BoulderBody", root, 0, 0, 0.7f, "idle");
		Enemy(body, 3, a).OnDead.Add(On(root.GetComponent<Creature>(), "Dead"));
		RepulseEntity r = body.AddComponent<RepulseEntity>();
		r.force = 2;
		r.time = 1;
		r.SE_onRepulse = "Play_Repulse";
		return r;
	}

	// A beetle whose shell faces down: hits from above stun it, hits from below are blocked.
	public static AcceptDamageInDirection Beetle(GameObject parent, float x, float y, Assets a)
	{
		GameObject root = Add("Beetle", parent, x, y, typeof(Creature));
		GameObject body = Body("BeetleBody", root, 0, 0, 0.7f, "idle");
		body.AddComponent<Face>().faceAxis = AxisDirection.UP;
		Enemy(body, 2, a).OnDead.Add(On(root.GetComponent<Creature>(), "Dead"));
		return Stun(body, 1, 90);
	}

	// The bee king with two small bees under "Flying/SmallBee"; an area counter over the nest dispatches the small
	// bee event whenever their count changes, and the king leaves once none is left.
	public static BeeKing BeeKing(GameObject parent, float x, float y, Assets a)
	{
		BeeKing king = Add("BeeKing", parent, x, y, typeof(BeeKing)).GetComponent<BeeKing>();
		Enemy(Body("KingBody", king.gameObject, 0, 1.5f, 1, "idle"), 1, null, false).hitable = false;
		GameObject small = Add("SmallBee", Add("Flying", king.gameObject, 0, 0), 0, 0);
		Bee first = Bee(small, -2, -1, a, "SmallBee", 5, 1);
		Bee(small, 2, -1, a, "SmallBee", 5, 1);
		GameObject nest = Add("Nest", king.gameObject, 0, 0, typeof(BoxCollider2D), typeof(AreaCounter), typeof(GameEventDispatcher));
		nest.GetComponent<BoxCollider2D>().isTrigger = true;
		nest.layer = LayerMask.NameToLayer("Wall");
		nest.GetComponent<BoxCollider2D>().size = new Vector2(12, 10);
		AreaCounter counter = nest.GetComponent<AreaCounter>();
		counter.countObj = first.gameObject;
		counter.count = 2;
		GameEventDispatcher dispatcher = nest.GetComponent<GameEventDispatcher>();
		dispatcher.dispatchOn = GameEventType.Part_L08_SmallBeeDead;
		counter.OnChange.Add(On(dispatcher, "Dispatch"));
		return king;
	}
}
