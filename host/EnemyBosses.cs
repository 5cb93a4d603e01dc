// Builders for the bosses: the bear boss, the hedgehog king and the hedgehog queen, each with its Boss marker,
// hit point bar and off-screen arrow, placed at (x, y) under a segment's parent object.
using UnityEngine;
using static EnemyKinds;
using static SegmentBuilder;

static class EnemyBosses
{
	// Its death turns the Boss marker to stage two, so the body's removal clears the boss and ends the boss music.
	static EnemyEntity BossBody(GameObject body, int hp, Assets a)
	{
		EnemyEntity e = Enemy(body, hp, a);
		e.hpBarWidth = 2;
		e.showOutScreenIndicator = true;
		e.destructOnDead = false;
		e.OnDead.Add(On(body.AddComponent<Boss>(), "ChangeStageTwo"));
		return e;
	}

	// The bear boss: idles, dashes at the gripping head, stops at walls, warns and strikes around itself,
	// then stands stunned, the only time a hit hurts it.
	public static BearBoss Bear(GameObject parent, float x, float y, Assets a)
	{
		GameObject root = Add("BearBoss", parent, x, y, typeof(BearBoss));
		BearBoss bear = root.GetComponent<BearBoss>();
		bear.idleTime = 1;
		bear.stunTime = 3;
		bear.dashSpeed = 6;
		bear.dashMinDistance = 4;
		bear.dashProbability = 0.3f;
		bear.attackPrepareTime = 1;
		bear.attackTime = 1.5f;
		GameObject body = Body("BearBossBody", root, 0, 0, 1.2f, "groundidle2to3");
		EnemyEntity e = BossBody(body, 2, a);
		e.hitable = false;
		e.SE_enemy_hit = "Play_PA_Enemy_Undead";
		e.OnDead.Add(On(bear, "Dead"));
		e.OnColliderPlayer.Add(On(bear, "StopAndAttack")); // meeting a head mid-dash, it stops and strikes
		// Its hurt reaction sits ahead of the stun, so a killing hit plays hurt and then the death (OnDead) overrides it.
		body.AddComponent<AcceptDamageEntity>().OnDamage.Add(On(bear, "Hurt"));
		Stun(body, 0.5f);
		CircleCollider2D weapon = body.AddComponent<CircleCollider2D>();
		weapon.isTrigger = true;
		weapon.radius = 1.6f;
		bear.weaponCollider = weapon;
		bear.rangeDamage = Blast("Strike", body, 1, 3, 0.4f, false);
		bear.attackRange = Sensor("AttackRange", body, 0, 0, 3.5f);
		bear.hint = Add("Warning", body, 0, 2, typeof(SpriteRenderer));
		bear.hint.SetActive(false);
		bear.stunParticle = Add("StunStars", body, 0, 1.5f, typeof(ParticleSystem));
		bear.stunParticle.SetActive(false);
		bear.attackParticle = Add("Dust", body, 0, 0, typeof(ParticleSystem));
		return bear;
	}

	// The hedgehog king: shoots spikes from a node, rolls shielded to another node of its path map, shields
	// after a hurt, and at zero hit points rolls away to the exit node.
	public static HedgehogKing King(GameObject parent, float x, float y, Assets a, PathMap map, PathNode exit)
	{
		GameObject root = Add("HedgehogKing", parent, x, y, typeof(Hedgehog), typeof(HedgehogKing), typeof(PathEntity));
		HedgehogKing king = root.GetComponent<HedgehogKing>();
		king.stopTime = 4;
		king.prepareTime = 0.5f;
		king.prepareDistance = 1;
		PathEntity path = root.GetComponent<PathEntity>();
		path.pathMap = map;
		path.exitNode = exit;
		path.speed = 4;
		path.exitSpeed = 7;
		king.moveParticle = Add("Speed", root, 0, 0, typeof(ParticleSystem));
		GameObject body = Body("KingBody", root, 0, 0, 1, "idle");
		body.AddComponent<FlipFace>();
		body.AddComponent<Face>().faceAxis = AxisDirection.UP;
		EnemyEntity e = BossBody(body, 2, a);
		e.OnDead.Add(On(king, "Escape"));
		Stun(body, 0.5f, 100).OnDamage.Add(On(king, "Hurt"));
		ArcherEntity archer = Add("Spikes", root, 0, 0, typeof(ArcherEntity)).GetComponent<ArcherEntity>();
		archer.range = Sensor("Range", root, 0, 0, 8);
		archer.bodyGameObject = body;
		archer.prepareTime = 0.5f;
		archer.cdTime = 2;
		archer.storageTime = 0.5f;
		archer.bulletDegreeRange = 60;
		archer.bullets.Add(new DropItem { item = Arrow(), probability = 1 });
		archer.enabled = false;
		return king;
	}

	// A path map of nodes linked in a ring, plus an exit node linked to the first.
	public static PathMap Nodes(GameObject parent, float x, float y, out PathNode exit, params float[] xy)
	{
		PathMap map = Add("PathMap", parent, x, y, typeof(PathMap)).GetComponent<PathMap>();
		var nodes = new System.Collections.Generic.List<PathNode>();
		for (int i = 0; i + 1 < xy.Length; i += 2) nodes.Add(Add("Node" + nodes.Count, map.gameObject, xy[i], xy[i + 1], typeof(PathNode)).GetComponent<PathNode>());
		exit = nodes[nodes.Count - 1];
		exit.canReach = false;
		for (int i = 0; i < nodes.Count - 1; i++)
		{
			PathNode next = nodes[(i + 1) % (nodes.Count - 1)];
			nodes[i].links.Add(next);
			next.links.Add(nodes[i]);
		}
		nodes[0].links.Add(exit);
		exit.links.Add(nodes[0]);
		return map;
	}

	// The hedgehog queen: rolls and bounces off walls, is stunned when she rolls into a damage device, can be
	// hurt only while stunned, and shields after a hurt.
	public static HedgehogQueen Queen(GameObject parent, float x, float y, Assets a)
	{
		GameObject root = Add("HedgehogQueen", parent, x, y, typeof(Hedgehog), typeof(HedgehogQueen));
		HedgehogQueen queen = root.GetComponent<HedgehogQueen>();
		queen.moveSpeed = 4;
		queen.bounceTime = 0.5f;
		queen.stunTime = 3;
		queen.reboostTime = 1;
		queen.randomDegreeOnBounce = 10;
		GameObject body = Body("QueenBody", root, 0, 0, 1, "roll", true);
		body.AddComponent<FlipFace>();
		EnemyEntity e = BossBody(body, 2, a);
		e.OnDead.Add(On(queen, "Dead"));
		e.OnDead.Add(On(root.GetComponent<Hedgehog>(), "Hide"));
		Stun(body, 0.5f).OnDamage.Add(On(queen, "Hurt"));
		queen.stunParticle = Add("StunStars", body, 0, 1.5f, typeof(ParticleSystem));
		queen.shadowState = Add("ShieldShadow", root, 0, 0, typeof(SpriteRenderer));
		queen.moveParticle = Add("Speed", root, 0, 0, typeof(ParticleSystem));
		return queen;
	}

	// A wall: a static box on the Wall layer; a damage device when it hurts what rolls into it.
	public static GameObject Wall(GameObject parent, float x, float y, float w, float h, bool damage = false)
	{
		GameObject go = Add(damage ? "SpikeWall" : "Wall", parent, x, y, typeof(BoxCollider2D));
		go.layer = LayerMask.NameToLayer("Wall");
		go.GetComponent<BoxCollider2D>().size = new Vector2(w, h);
		if (damage) go.AddComponent<DamageDevice>();
		return go;
	}
}
