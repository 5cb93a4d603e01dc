// The enemy and boss segments: each kind placed, wired as a level designer would, within reach of where the player
// enters (0, 0), the cat holding on and the dog swinging 1.4 around it.
using System;
using System.Globalization;
using Spine.Unity;
using UnityEngine;
using static EnemyKinds;

static class EnemySegments
{
	// What `show` prints of each live enemy: its hit point bar's fill ("undead" while hits do not count), the clip its
	// skeleton plays and where it is.
	public static void Show()
	{
		foreach (GameObject go in Engine.AllObjects)
		{
			EnemyEntity e = go.activeInHierarchy ? go.GetComponent<EnemyEntity>() : null;
			if (e == null) continue;
			SkeletonAnimation s = go.GetComponentInChildren<SkeletonAnimation>();
			var clip = s != null ? s.AnimationState.GetCurrent(0) : null;
			string bar = e.hpBar && e.showHpBar && e.hpBar.gameObject.activeSelf ? string.Format(CultureInfo.InvariantCulture, " bar={0:0.00}", e.hpBar.progress.fillAmount)
				+ (e.hpBar.undeadIcon.gameObject.activeSelf ? " undead" : "") : "";
			Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "  enemy {0} hp={1}/{2}{3}{4} at ({5:0.0},{6:0.0})", go.name.Replace("(Clone)", ""),
				e.realHitPoint, e.hitPoint, bar, clip != null ? " anim=" + clip.animation.name : "", go.transform.position.x, go.transform.position.y));
		}
	}

	// A boss arena closed all round: the segment's side terrain, a ceiling under its exit, a floor below the entrance
	// and the sides down to it.
	static void Arena(SegmentBuilder b)
	{
		EnemyBosses.Wall(b.Objs, 0, 10.5f, 12, 1);
		EnemyBosses.Wall(b.Objs, 0, -3.5f, 14, 1);
		foreach (int x in SegmentBuilder.Sides) EnemyBosses.Wall(b.Objs, x * 6.5f, -1.5f, 1, 4);
	}

	public static void Register()
	{
		// A bee coming for the player: hit it twice to kill it; its death reveals a hidden way up.
		Segments.Register("Fight", 8, b =>
		{
			Bee bee = Bee(b.Objs, 2.2f, 2.2f, new Assets());
			bee.GetComponentInChildren<EnemyEntity>().OnDead.Add(On(Hidden(b.Objs, 0, 6), "Reveal"));
		});
		// Beside the entrance: a boulder knocked back by hits, a beetle whose shell blocks hits from below; above them
		// a sign that swings, a bush that shakes, a crate that breaks and a bubble that pops.
		Segments.Register("Knock", 8, b =>
		{
			var a = new Assets();
			Boulder(b.Objs, -3, 1, a);
			Beetle(b.Objs, 3, 1, a);
			Scenery(b.Objs, -0.75f, 4);
		});
		// Shooters: a bear on a balloon and a turret whose shells explode.
		Segments.Register("Archers", 8, b =>
		{
			var a = new Assets();
			BalloonBear(b.Objs, 0, 4.5f, a);
			Turret(b.Objs, -4, 3, a);
		});
		// The bee king guarded by two small bees; a counter over his nest tells him when they are gone.
		Segments.Register("BeeNest", 8, b => BeeKing(b.Objs, 0, 3, new Assets()));
		// Critters: a rat running from the heads, a flyer on its round past the entrance.
		Segments.Register("Critters", 8, b =>
		{
			var a = new Assets();
			Rat(b.Objs, 3, 2, a);
			Flyer(b.Objs, -0.5f, -2.2f, a);
		});
		// A snail walking above the entrance, under a roof that closes the segment, so its launched shell ends on terrain.
		Segments.Register("Snail", 6, b =>
		{
			Snail(b.Objs, 0, 0.3f, new Assets());
			b.Wall("Roof", 0, 5, SegmentBuilder.Width, 1);
		});
		Segments.Register("Moles", 6, b => Moles(b.Objs, 0, 2.5f, new Assets()));
		Segments.Register("Frog", 6, b => Frog(b.Objs, 2.5f, 2, new Assets()));
		// The monkey king on his throne, a door of forks and a live wire.
		Segments.Register("Monkeys", 8, b =>
		{
			var a = new Assets();
			MonkeyKing(b.Objs, 1.2f, 1.5f, a);
			DangerDoor(b.Objs, 4, 2);
			Electric(b.Objs, -4, 1.5f);
		});
		// A monkey king given no spot to jump to: his angry monkey jumps where it comes out.
		Segments.Register("MonkeyStay", 8, b => MonkeyKing(b.Objs, 1.2f, 1.5f, new Assets()).jumpPosition = null);
		// The bosses' arenas, closed by walls.
		Segments.Register("BearBoss", 10, b =>
		{
			EnemyBosses.Bear(b.Objs, 0, 6, new Assets());
			Arena(b);
		}, boss: true);
		// The bear's lair with a ledge between it and the floor the player grips: its dash ends at the ledge (it
		// idles there) and its next dashes, each first 0.2 s heedless of walls, edge it on through.
		Segments.Register("BearLedge", 10, b =>
		{
			EnemyBosses.Bear(b.Objs, 0, 6, new Assets());
			Arena(b);
			EnemyBosses.Wall(b.Objs, 0, 2.5f, 3, 0.6f);
		}, boss: true);
		Segments.Register("HedgehogKing", 10, b =>
		{
			PathNode exit;
			PathMap map = EnemyBosses.Nodes(b.Objs, 0, 0, out exit, -1.5f, 1, 1.5f, 1, 1.5f, 3, -1.5f, 3, 0, 12);
			EnemyBosses.King(b.Objs, -1.5f, 1, new Assets(), map, exit);
			Arena(b);
		}, boss: true);
		Segments.Register("HedgehogQueen", 10, b =>
		{
			EnemyBosses.Queen(b.Objs, 0, 6, new Assets());
			Arena(b);
			foreach (int x in SegmentBuilder.Sides) EnemyBosses.Wall(b.Objs, x * 3.2f, 0.5f, 1, 1.5f, true);
		}, boss: true);
	}
}
