// The camp, a boss's last stage and the captive: the segments Prefabs/Segment/Camp, Lair and Captive, wired as a
// level designer would, and the in-game StoryPanel of Prefabs/System that counts the bosses cleared.
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

static class CampSegments
{
	public static void Register()
	{
		Segments.Register("Camp", 10, Camp, camp: true);
		Segments.Register("Lair", 6, Lair, boss: true);
		Segments.Register("Captive", 8, Captive);
	}

	// A camp: gripping its ground activates the CheckPointer (the flag falls, the store opens); after the camp
	// screens the run reloads here. Gripping the store opens the shop; the trail above leads on.
	static void Camp(SegmentBuilder b)
	{
		b.Segment.estimateTime = 40;
		GameObject loader = b.Add("CheckPointerLoader", 0, 0);
		b.Segment.checkPointerLoader = loader;
		CheckPointer cp = SegmentBuilder.Add("CheckPointer", loader, 0, 2.5f, typeof(BoxCollider2D)).AddComponent<CheckPointer>();
		cp.GetComponent<BoxCollider2D>().isTrigger = true;
		cp.GetComponent<BoxCollider2D>().size = new Vector2(SegmentBuilder.Width - 2, 4);
		cp.SE_OnActivated = "Play_Camp_Fire";
		cp.birthOffset = new Vector3(3, 2, 0);
		cp.activateState = B.Go("Campfire", cp.gameObject, typeof(ParticleSystem));
		b.Sticker("CampGround", 0, 2.5f, 8, 3);

		Flag flag = b.Add("Flag", -3.5f, 4.5f, typeof(MeshRenderer)).AddComponent<Flag>();
		Spine(flag.gameObject, "idle", true);
		flag.fadeParticle = B.Go("FlagFade", null, typeof(ParticleSystem));
		flag.fadeParticle.AddComponent<TimedObjectDestructor>().timeOut = 1;

		Store store = b.Add("Store", 3, 6.5f).AddComponent<Store>();
		Spine(store.gameObject, "close", false);
		store.marker = B.Image("StoreMarker", store.gameObject).gameObject;
		store.hinter = B.Image("StoreHint", store.gameObject).gameObject;
		Sticker counter = b.Sticker("StoreCounter", 3, 6.5f, 3, 4);
		counter.OnSticked.Add(new EventDelegate(store, "Tap"));
		b.Sticker("Trail", -2.5f, 8, 4, 3);
	}

	// A boss's last stage: the cub sits on the rocks by the entrance, a head gripping them strikes it; its death
	// switches its Boss to stage two, so that it announces the clear as it goes.
	static void Lair(SegmentBuilder b)
	{
		b.Sticker("Rocks", 0, 1.5f, 8, 2);
		GameObject cub = EnemyKinds.Body("BossCub", b.Objs, 1.5f, 2.2f, 0.6f, "idle");
		EnemyEntity e = EnemyKinds.Enemy(cub, 2, null);
		e.damage = 0;
		EnemyKinds.Stun(cub, 0.5f);
		e.OnDead.Add(new EventDelegate(cub.AddComponent<Boss>(), "ChangeStageTwo"));
		b.Sticker("Ledge", 0, 4.5f, 8, 2);
	}

	// The captive's cage by the entrance: strikes break it, which frees the captive (Master) and ends the story.
	static void Captive(SegmentBuilder b)
	{
		b.Sticker("Ground", 0, 1.5f, 8, 2);
		Master master = b.Add("Master", 0, 3, typeof(ShakeEntity)).AddComponent<Master>();
		Spine(master.gameObject, "bound", true);
		GameObject cage = b.Add("Cage", 0, 2.4f, typeof(Rigidbody2D), typeof(BoxCollider2D));
		cage.layer = LayerMask.NameToLayer("Entity");
		cage.GetComponent<Rigidbody2D>().isKinematic = true;
		cage.GetComponent<BoxCollider2D>().size = new Vector2(2, 1.5f);
		Brick brick = cage.AddComponent<Brick>();
		brick.hitPoint = 2;
		brick.normalState = B.Go("Bars", cage);
		brick.brokenState = B.Go("Broken", cage);
		brick.SE_brick_hit = "Play_Cage_Hit";
		brick.SE_brick_broken = "Play_Cage_Broken";
		brick.OnBroken.Add(new EventDelegate(master, "Free"));
		cage.AddComponent<AcceptDamageEntity>().OnDamage.Add(new EventDelegate(brick, "Break"));
	}

	static SkeletonAnimation Spine(GameObject owner, string animation, bool loop)
	{
		SkeletonAnimation anim = B.Go("Spine", owner).AddComponent<SkeletonAnimation>();
		anim.loop = loop;
		anim.AnimationName = animation;
		return anim;
	}

	// Prefabs/System's StoryPanel: in a level it only counts the bosses cleared and prompts the unlocks.
	public static void SystemParts(GameObject root)
	{
		StoryPanel story = B.UI<StoryPanel>("StoryPanel", root);
		story.scrollRect = B.UI<ScrollRect>("scrollRect", story.gameObject);
		story.skipBtn = B.Button("skipBtn", story.gameObject);
	}
}
