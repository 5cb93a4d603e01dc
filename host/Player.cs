// The Player of scene 2: the cat head (trackA) and the dog head (trackB) with their Header children, the "Chain" of
// linked bodies, "Buffer", the line drawn between the heads and the effects the Player switches on.
using Spine.Unity;
using UnityEngine;

static class PlayerRig
{
	// Speed grades: speed, high-speed emit, run animation speed, line centre width.
	static readonly float[,] Grades = { { 5, 0, 1f, 1f }, { 6, 5, 1.2f, 0.9f }, { 7, 10, 1.4f, 0.8f }, { 8, 20, 1.6f, 0.7f } };

	public static GameObject Build()
	{
		// The line renderer and its driver sit on the root. Player is added separately so its
		// reference comes back directly.
		GameObject go = B.Go("Player", null, typeof(LineRenderer), typeof(PlayerLineRender));
		Player p = go.AddComponent<Player>();
		p.maxHitPointLimit = 3;
		p.consumeEnergyOnToggle = 10;
		p.lowEnergyWarningLine = 30;
		// Each row yields two grades. The mini-game copy is identical except its speed is 2
		// higher, so grade 0's speed 5 becomes 7.
		for (int i = 0; i < Grades.GetLength(0); i++)
		{
			var s = new SpeedProperty { speed = Grades[i, 0], emit = Grades[i, 1], animSpeed = Grades[i, 2], centerWith = Grades[i, 3] };
			p.speedGrade.Add(s);
			p.speedGradeOnMini.Add(new SpeedProperty { speed = s.speed + 2, emit = s.emit, animSpeed = s.animSpeed, centerWith = s.centerWith });
		}
		p.SE_player_hurt_A = "Play_Hurt_Meo";
		p.SE_player_hurt_B = "Play_Hurt_Woof";
		p.SE_player_dead_A = "Play_Dead_Meo";
		p.SE_player_dead_B = "Play_Dead_Woof";
		p.SE_player_ground = "Play_Ground";
		p.SE_player_wall = "Play_Wall";
		p.SE_player_unstickGround = "Play_Miss";
		p.SE_player_gainFood = "Play_Eat";
		p.SE_player_gainPrepered = "Play_Eat_Favourite";
		p.SE_player_gainGreat = "Play_Great";
		p.SE_player_recover = "Play_Recover";
		p.SE_player_recoverGreaterThanMax = "Play_Recover_Full";
		p.deadParticle = Effect("DeadParticle", go);
		p.recoverParticle = Effect("RecoverParticle", go);
		p.hurtParticle = Effect("HurtParticle", go);
		p.tapParticle = Effect("TapParticle", go);

		const float gap = 0.2f;
		const int links = 6;
		p.trackA = Head(go, "trackA", 0f, FoodType.Cat, true);
		// The dog head sits one gap below the last link: -0.2 × 7 = -1.4. The links sit at -0.2 to
		// -1.2, so every neighbouring pair starts exactly one gap apart.
		p.trackB = Head(go, "trackB", -gap * (links + 1), FoodType.Dog, false);
		Chain chain = B.Go("Chain", go).AddComponent<Chain>();
		// chainMass is read below, not set here, so the links take whatever mass the Chain
		// component starts with.
		chain.chainCount = links;
		chain.chainDistance = gap;
		var bodies = new Rigidbody2D[links];
		for (int i = 0; i < links; i++)
		{
			GameObject l = B.Go("Link" + i, chain.gameObject, typeof(Rigidbody2D), typeof(CircleCollider2D));
			// Links are small 0.1 triggers on the "Chain" layer, so they report overlaps but do
			// not collide.
			l.layer = LayerMask.NameToLayer("Chain");
			l.transform.localPosition = new Vector3(0, -gap * (i + 1), 0);
			bodies[i] = Body(l, chain.chainMass);
			l.GetComponent<CircleCollider2D>().radius = 0.1f;
			l.GetComponent<CircleCollider2D>().isTrigger = true;
		}
		// The first link holds the cat, each link the next one, the last link the dog.
		Link(bodies[0].gameObject, p.trackA, gap);
		// For six links this makes seven joints in all: cat to link0, five between links, link5 to
		// dog. Each joint lives on the link, never on a head.
		for (int i = 0; i + 1 < links; i++) Link(bodies[i].gameObject, bodies[i + 1], gap);
		Link(bodies[links - 1].gameObject, p.trackB, gap);
		B.Go("Buffer", go);
		return go;
	}

	static void Link(GameObject from, Rigidbody2D to, float distance)
	{
		// The joint sits on `from` and holds it at `distance` from the connected body.
		DistanceJoint2D j = from.AddComponent<DistanceJoint2D>();
		j.connectedBody = to;
		j.distance = distance;
	}

	static Rigidbody2D Body(GameObject go, float mass)
	{
		// The Rigidbody2D must already exist, because this reads it and does not add one. Every
		// caller creates the object with one.
		Rigidbody2D rb = go.GetComponent<Rigidbody2D>();
		rb.mass = mass;
		rb.gravityScale = 0;
		rb.freezeRotation = true;
		return rb;
	}

	static GameObject Effect(string name, GameObject parent)
	{
		return B.Go(name, parent, typeof(ParticleSystem));
	}

	// A head: its body and collider, the face animation, the "Hook" that finds stickers, the sensor and attack
	// ranges, and the effects its Header switches.
	static Rigidbody2D Head(GameObject player, string name, float y, FoodType food, bool locked)
	{
		GameObject g = B.Go(name, player, typeof(Rigidbody2D), typeof(CircleCollider2D));
		// The head is offset only along y and has a mass of 1, heavier or lighter than the links
		// depending on chainMass.
		g.transform.localPosition = new Vector3(0, y, 0);
		g.layer = LayerMask.NameToLayer("Player");
		Rigidbody2D rb = Body(g, 1f);
		Header h = g.AddComponent<Header>();
		h.isLocked = locked;
		h.preferred = food;
		h.AM_pa = "pa"; h.AM_attack = "attack"; h.AM_happy = "happy"; h.AM_run = "run"; h.AM_idle = "idle"; h.AM_hurt = "hurt";
		h.AM_hit = "hit"; h.AM_jong = "jong"; h.AM_dead = "dead"; h.AM_tired = "tired"; h.AM_exhast = "exhaust";
		GameObject face = B.Go("Face", g);
		SkeletonAnimation anim = B.Go("Normal", face).AddComponent<SkeletonAnimation>();
		// The locked head (the cat, from Build) starts on "pa" and the free one on "run".
		anim.AnimationName = locked ? "pa" : "run";
		h.normalState = anim.gameObject;
		// The Hook is a solid 0.3 circle on the "Sticker" layer. The sensor and the attack range
		// below are triggers on "Ignore Raycast", and both only interact with the Entity and
		// Flying layers.
		GameObject hook = B.Go("Hook", g, typeof(CircleCollider2D));
		hook.layer = LayerMask.NameToLayer("Sticker");
		hook.GetComponent<CircleCollider2D>().radius = 0.3f;
		int targets = LayerMask.GetMask("Entity", "Flying");
		GameObject sensor = B.Go("Sensor", g, typeof(CircleCollider2D));
		sensor.layer = LayerMask.NameToLayer("Ignore Raycast");
		sensor.GetComponent<CircleCollider2D>().radius = 1.5f;
		sensor.GetComponent<CircleCollider2D>().isTrigger = true;
		h.sensor = sensor.AddComponent<Range>();
		h.sensor.interactiveLayer = targets;
		GameObject attack = B.Go("RangeDamage", g, typeof(CircleCollider2D));
		attack.layer = LayerMask.NameToLayer("Ignore Raycast");
		attack.GetComponent<CircleCollider2D>().isTrigger = true;
		h.rangeDamage = attack.AddComponent<RangeDamage>();
		h.rangeDamage.interactiveLayer = targets;
		// The attack starts and ends at radius 1.5, the same as the sensor, and lasts 0.3.
		h.rangeDamage.startRadius = h.rangeDamage.endRadius = 1.5f;
		h.rangeDamage.durationTime = 0.3f;
		// The effect objects are all children of the head, so they move with it.
		h.highSpeedObj = Effect("HighSpeed", g);
		h.walkParticle = Effect("Walk", g);
		h.attackParticle = Effect("Attack", g);
		h.angryEffect = B.Go("Angry", g);
		h.angryFadeEffect = B.Go("AngryFade", g);
		h.tutorialState = B.Go("Tutorial", g);
		return rb;
	}
}
