// The prefabs every scene uses: Prefabs/UI/Common_cn (the shared dialogs and panels) and the achievement list.
using UnityEngine;
using UnityEngine.UI;

static class CommonUI
{
	public static void Register()
	{
		// Pairs each resource path with the method that builds a fresh object for it; both paths
		// are the keys the game loads them by.
		Engine.RegisterPrefab("Prefabs/UI/Common_cn", Common);
		Engine.RegisterPrefab("Prefabs/Achievement/Achievement", Achievements);
	}

	static GameObject Common()
	{
		// All panels become siblings under one overlay canvas in this order. Unity UI draws later
		// siblings over earlier ones, so MessageBox, added last, draws above every other panel.
		GameObject root = B.Root("Common_cn");
		LoadingPanel(root);
		TutorialPanel(root);
		HintPanel(root);
		AchievementPrompt(root);
		LeaderBoard(root);
		LocationDialog(root);
		MessageScrollingBox(root);
		MessageBox(root);
		return root;
	}

	static void MessageBox(GameObject root)
	{
		MessageBox m = B.UI<MessageBox>("MessageBox", root);
		// titleBtn gets no key, so it is an image button and gets no LocalText.
		m.titleBtn = B.Button("titleBtn", m.gameObject);
		m.textLabel = B.Text<ExText>("textLabel", m.gameObject);
		m.confirmBtn = B.Button("confirmBtn", m.gameObject, "BUTTON_OK");
		m.cancelBtn = B.Button("cancelBtn", m.gameObject, "BUTTON_CANCEL");
	}

	static void MessageScrollingBox(GameObject root)
	{
		MessageScrollingBox m = B.UI<MessageScrollingBox>("MessageScrollingBox", root);
		m.titleLabel = B.Text("titleLabel", m.gameObject);
		m.scrollRect = B.UI<ScrollRect>("scrollRect", m.gameObject);
		// The label sits under the scroll rect's object so it moves with the scrolled content. The
		// empty key still adds a LocalText, which the next line needs. With null,
		// GetComponent<LocalText>() would find nothing and setting autoFitY would throw.
		m.textLabel = B.Text<ExText>("textLabel", m.scrollRect.gameObject, "");
		m.textLabel.GetComponent<LocalText>().autoFitY = true;
		m.confirmBtn = B.Button("confirmBtn", m.gameObject, "BUTTON_OK");
		m.cancelBtn = B.Button("cancelBtn", m.gameObject, "BUTTON_CANCEL");
	}

	static void LoadingPanel(GameObject root)
	{
		LoadingPanel p = B.UI<LoadingPanel>("LoadingPanel", root, typeof(Animator));
		p.tips = B.Text("tips", p.gameObject);
		// AddRange appends to whatever list the panel already holds. tutorialKey is kept apart
		// from the five rotating tip keys.
		p.tipKeys.AddRange(new[] { "TIPS_01", "TIPS_02", "TIPS_03", "TIPS_04", "TIPS_05" });
		p.tutorialKey = "TIPS_TUTORIAL";
	}

	static void HintPanel(GameObject root)
	{
		HintPanel p = B.UI<HintPanel>("HintPanel", root, typeof(Animator));
		p.label = B.Text("label", p.gameObject);
	}

	static void TutorialPanel(GameObject root)
	{
		TutorialPanel p = B.UI<TutorialPanel>("TutorialPanel", root, typeof(Animation));
		// The Animation was added by B.UI on the panel's own object, so this reads that same
		// component.
		p.tutorialAnimation = p.GetComponent<Animation>();
		p.tapState = B.Image("tapState", p.gameObject).gameObject;
		// untapState is a bare object carrying both an Image and an Animator, not one of the typed
		// builders.
		p.untapState = B.UI("untapState", p.gameObject, typeof(Image), typeof(Animator));
	}

	static void LocationDialog(GameObject root)
	{
		MessageLocationDialog m = B.UI<MessageLocationDialog>("MessageLocationDialog", root);
		m.titleLabel = B.Text("titleLabel", m.gameObject);
		m.textLabel = B.Text<ExText>("textLabel", m.gameObject);
		m.firstBtn = B.Button("firstBtn", m.gameObject, "GDPR_BUTTON_CN");
		m.secondBtn = B.Button("secondBtn", m.gameObject, "GDPR_BUTTON_EEA");
		m.thirdBtn = B.Button("thirdBtn", m.gameObject, "GDPR_BUTTON_OTHER");
	}

	// The achievement list and the unlock pop-ups: PromptItem rows copied from a template.
	static void AchievementPrompt(GameObject root)
	{
		AchievementPrompt p = B.UI<AchievementPrompt>("AchievementPrompt", root);
		p.countLabel = B.Text("countLabel", p.gameObject);
		p.closeBtn = B.Button("closeBtn", p.gameObject);
		// The row template hangs under its own "rows" rect at (0, 0), not directly under the
		// prompt. Only this one row is built.
		PromptItem item = B.UI<PromptItem>("promptItem", B.Rect("rows", p.gameObject).gameObject);
		p.promptItem = item;
		item.grade = B.UI<AchievementGrade>("grade", item.gameObject);
		// The images are added in the order bronze, silver, gold, so in grades index 0 is bronze,
		// 1 silver and 2 gold.
		foreach (string g in new[] { "bronze", "silver", "gold" }) item.grade.grades.Add(B.Image(g, item.grade.gameObject).gameObject);
		item.nameLabel = B.Text("nameLabel", item.gameObject);
		item.bookIcon = B.Image("bookIcon", item.gameObject);
		item.dlcIcon = B.Image("dlcIcon", item.gameObject);
	}

	static void LeaderBoard(GameObject root)
	{
		LeaderBoardPanel p = B.UI<LeaderBoardPanel>("LeaderBoardPanel", root);
		p.titleLabel = B.Text("titleLabel", p.gameObject);
		p.closeBtn = B.Button("closeBtn", p.gameObject);
		// Five fixed rows, item0 to item4, are added to p.items in that order. The "rank" text
		// under topThreeIcon is not stored on the item.
		for (int i = 0; i < 5; i++)
		{
			LeaderBoardItem item = B.UI<LeaderBoardItem>("item" + i, p.gameObject);
			GameObject g = item.gameObject;
			item.selfBg = B.Image("selfBg", g);
			item.scoreBg = B.Image("scoreBg", g);
			item.topThreeIcon = B.Image("topThreeIcon", g);
			B.Text("rank", item.topThreeIcon.gameObject);
			item.rankLabel = B.Text("rankLabel", g);
			item.playerLabel = B.Text("playerLabel", g);
			item.scoreLabel = B.Text("scoreLabel", g);
			item.empty = B.Image("empty", g).gameObject;
			p.items.Add(item);
		}
	}

	// Name (ACH_<name> is the title key; MissionComplete_<name> the class when there is one), event, count, grade.
	static readonly (string name, AchievementEvent on, int complete, int grade)[] AchievementData =
	{
		("KillEnemy", AchievementEvent.KillEnemy, 100, 0), ("KillBee", AchievementEvent.KillBee, 20, 0),
		("KillFrog", AchievementEvent.KillFrog, 20, 0), ("KillMole", AchievementEvent.KillMole, 20, 0),
		("KillBearBoss", AchievementEvent.KillBearBoss, 1, 1), ("KillHedgeBoss", AchievementEvent.KillHedgeBoss, 1, 1),
		("CollectFish", AchievementEvent.CollectFish, 100, 0), ("CollectBone", AchievementEvent.CollectBone, 100, 0),
		("CollectCookie", AchievementEvent.CollectCookie, 100, 0), ("BreakBrick", AchievementEvent.BreakBrick, 50, 0),
		("BombHitMultiEnemy", AchievementEvent.BombHitMultiEnemy, 1, 1),
		("BlockProjectileAndHitEnmey", AchievementEvent.BlockProjectileAndHitEnmey, 1, 1),
		("BlockBoomerangAndHitEnmey", AchievementEvent.BlockBoomerangAndHitEnmey, 1, 1),
		("BlockBoomerangAndHitSkateMonkey", AchievementEvent.BlockBoomerangAndHitSkateMonkey, 1, 1),
		("InvicibleFatty", AchievementEvent.InvicibleFatty, 1, 1), ("SlipOnSkate", AchievementEvent.SlipOnSkate, 10, 0),
		("StickBob", AchievementEvent.StickBob, 1, 0), ("CompleteMission", AchievementEvent.CompleteMission, 1, 2),
		("InTwoHour", AchievementEvent.CompleteMission, 1, 2), ("LessThanTenDeath", AchievementEvent.CompleteMission, 1, 2),
		("LessThirtyDeath", AchievementEvent.CompleteMission, 1, 2), ("WithOneBlood", AchievementEvent.CompleteMission, 1, 2),
	};

	// Prefabs/Achievement/Achievement: an Achievement a child.
	static GameObject Achievements()
	{
		AchievementGroup group = B.Go("Achievement", null).AddComponent<AchievementGroup>();
		foreach (var d in AchievementData)
		{
			// Assembly.GetType returns null when the assembly holding Achievement has no class
			// named MissionComplete_<name>, and the base Achievement is used then.
			// GetComponent(type) on the next line returns the component B.Go just added of that
			// type.
			System.Type type = typeof(Achievement).Assembly.GetType("MissionComplete_" + d.name) ?? typeof(Achievement);
			Achievement a = (Achievement)B.Go(d.name, group.gameObject, type).GetComponent(type);
			// Count is read before Add, so ids run 1, 2, 3 and so on in table order, up to 22 for
			// the last entry.
			a.id = group.achievements.Count + 1;
			a.title = "ACH_" + d.name;
			a.listenOn = d.on;
			a.complete = d.complete;
			a.difficulty = d.grade;
			group.achievements.Add(a);
		}
		return group.gameObject;
	}
}
