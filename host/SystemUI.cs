// Prefabs/System, which GameFrameWork parents under the Player: the HUD and the in-game screens.
using UnityEngine;
using UnityEngine.UI;

static class SystemUI
{
	public static void Register()
	{
		// Build is passed over as a delegate and is not called here, so none of the objects below
		// exist until whatever holds the delegate runs it.
		Engine.RegisterPrefab("Prefabs/System", Build);
	}

	/// <summary>
	/// Every helper receives the same root, and the calls run in this order: hurt panel, input,
	/// HUD, GoPanel, progress, complete, shop, pause, game over, win, the camp parts, then the
	/// MaxPanel. The built root is returned once all of them have run.
	/// </summary>
	static GameObject Build()
	{
		GameObject root = B.Root("System");
		root.AddComponent<HUDRoot>();
		B.UI<HurtPanel>("HurtPanel", root, typeof(Image));
		InputButton(root);
		Hud(root);
		GoPanel go = B.UI<GoPanel>("GoPanel", root, typeof(Animator));
		// The GoPanel's mapName label is given the GoPanel's own object, not root.
		go.mapName = B.Text("mapName", go.gameObject);
		Progress(root);
		Complete(root);
		Shop(root);
		Pause(root);
		GameOver(root);
		Win(root);
		CampSegments.SystemParts(root); // CAMPS: the in-game StoryPanel (BossClear's count and prompts)
		// This is the panel that PowerUpManager.PowerUp calls Display on when a group's last
		// option is bought; its close button, icon and label are wired here.
		MaxPanel max = B.UI<MaxPanel>("MaxPanel", root, typeof(Animator));
		max.close = B.Button("close", max.gameObject);
		max.icon = B.Image("icon", max.gameObject);
		max.label = B.Text("label", max.gameObject);
		return root;
	}

	// The tap area over the whole screen, the pause button and the energy bar.
	static void InputButton(GameObject root)
	{
		InputButton p = B.UI<InputButton>("InputButton", root);
		GameObject g = p.gameObject;
		// The axis button, the progress tap and the game-over tap all get the same four numbers:
		// 0, 0, 750, 1334.
		p.axisButton = B.Button("axisButton", g).With(0, 0, 750, 1334);
		p.pauseButton = B.Button("pauseButton", g).With(-320, 610, 80, 80);
		p.bgBar = B.Image("bgBar", g).With(0, -600, 400, 30);
		// The sub bar, energy bar, mask bar and full bar are given bgBar's object instead of g.
		// fullBar is kept as a GameObject, not as an Image.
		p.bgSubBar = B.Image("bgSubBar", p.bgBar.gameObject);
		p.energyBar = B.Image("energyBar", p.bgBar.gameObject);
		p.maskBar = B.Image("maskBar", p.bgBar.gameObject);
		p.fullBar = B.Image("fullBar", p.bgBar.gameObject).gameObject;
		p.versionLabel = B.Text("versionLabel", g);
		// The icon root gets -230, -600, the same second number as bgBar's -600. Both icons are
		// given the icon root's object.
		p.iconRoot = B.Rect("energyIcon", g, -230, -600).gameObject;
		p.normalIcon = B.Image("normalIcon", p.iconRoot);
		p.exhastIcon = B.Image("exhaustIcon", p.iconRoot);
		// These four colours are set in code: white and mid grey for the background's normal and
		// exhausted states, and green and red for full and low battery.
		p.bgNormalColor = Color.white;
		p.bgExhastColor = new Color(0.5f, 0.5f, 0.5f);
		p.barFullBatteryColor = new Color(0.3f, 0.9f, 0.3f);
		p.barLowBatteryColor = Color.red;
	}

	// The food count, the hearts and the tired warning.
	static void Hud(GameObject root)
	{
		FoodPanel food = B.UI<FoodPanel>("FoodPanel", root);
		food.label = B.Text("foodLabel", food.gameObject).With(260, 600);
		// The food label starts as "x0" before FoodPanel touches it.
		food.label.text = "x0";
		food.icon = B.Rect("foodIcon", food.gameObject, 200, 600);
		// Four images, grade0 to grade3, are created under the food icon. No field keeps them.
		for (int i = 0; i < 4; i++) B.Image("grade" + i, food.icon.gameObject);
		HeartPanel hearts = B.UI<HeartPanel>("HeartPanel", root);
		// The life image and the slot image each get their own row object, and both rows are given
		// -200, 600.
		hearts.lifeObj = B.Image("life", B.Rect("lifeRow", hearts.gameObject, -200, 600).gameObject).gameObject;
		hearts.slotObj = B.Image("slot", B.Rect("slotRow", hearts.gameObject, -200, 600).gameObject).gameObject;
		TiredPanel tired = B.UI<TiredPanel>("TiredPanel", root);
		tired.normalState = B.Image("tired", tired.gameObject);
		tired.exhaustState = B.Image("exhausted", tired.gameObject);
	}

	static void Progress(GameObject root)
	{
		ProgressPanel p = B.UI<ProgressPanel>("ProgressPanel", root);
		GameObject g = p.gameObject;
		p.progressLabel = B.Text("progressLabel", g);
		p.progressImage = B.Image("progressImage", g);
		p.indicator = B.Rect("indicator", g);
		// Four boss markers are built, each with a finished and an unfinished child. Only their
		// GameObjects go into specials, in the order boss0 to boss3.
		for (int i = 0; i < 4; i++)
		{
			ProgressItem item = B.UI<ProgressItem>("boss" + i, g);
			item.finishState = B.Image("finished", item.gameObject).gameObject;
			item.unfinishState = B.Image("unfinished", item.gameObject).gameObject;
			p.specials.Add(item.gameObject);
		}
		// The particle object is created with a ParticleSystem component type, not through the
		// image or text helpers.
		p.particle = B.Go("particle", g, typeof(ParticleSystem));
		p.axisButton = B.Button("progressTap", g).With(0, 0, 750, 1334);
	}

	static void Complete(GameObject root)
	{
		CompletePanel p = B.UI<CompletePanel>("CompletePanel", root);
		GameObject g = p.gameObject;
		p.foodValue = B.Text("foodValue", g);
		p.timeValue = B.Text("timeValue", g);
		p.scoreValue = B.Text("scoreValue", g);
		p.totalValue = B.Text("totalValue", g);
		// These buttons take a text key as a third argument. In the pause panel, restart uses
		// "text_083" instead of a BUTTON_ key.
		p.continueBtn = B.Button("continueBtn", g, "BUTTON_CONTINUE");
		p.shopBtn = B.Button("shopBtn", g, "BUTTON_SHOP");
	}

	// The shop's row template: the rows are copies of it, one a PowerUpManager item.
	static void Shop(GameObject root)
	{
		ShopPanel p = B.UI<ShopPanel>("ShopPanel", root);
		p.close = B.Button("close", p.gameObject);
		// Only one ShopItem is built, under a rows object. ShopPanel receives the template's
		// GameObject in shopItem, not the ShopItem component.
		ShopItem item = B.UI<ShopItem>("shopItem", B.Rect("rows", p.gameObject).gameObject);
		GameObject g = item.gameObject;
		item.icon = B.Image("icon", g);
		item.nameLabel = B.Text("nameLabel", g);
		item.descLabel = B.Text("descLabel", g);
		item.costIcon = B.Image("costIcon", g);
		item.cost = B.Text("cost", g);
		item.maxLabel = B.Text("maxLabel", g);
		// The "MAX" text is set here, not by ShopItem.
		item.maxLabel.text = "MAX";
		item.stars = B.UI<PowerUpStar>("stars", g);
		// Two stars are built, matching the two options that every multi-option group in
		// PowerUpManager.items has. Each star gets an "active" child image, and the star objects
		// are added to stars.stars in the order star0, star1.
		for (int i = 0; i < 2; i++)
		{
			GameObject star = B.Image("star" + i, item.stars.gameObject).gameObject;
			B.Image("active", star);
			item.stars.stars.Add(star);
		}
		item.button = B.Button("buyBtn", g);
		p.shopItem = g;
	}

	static void Pause(GameObject root)
	{
		PausePanel p = B.UI<PausePanel>("PausePanel", root);
		p.continueBtn = B.Button("continueBtn", p.gameObject, "BUTTON_CONTINUE");
		p.restartBtn = B.Button("restartBtn", p.gameObject, "text_083");
		p.exitBtn = B.Button("exitBtn", p.gameObject, "BUTTON_EXIT");
	}

	static void GameOver(GameObject root)
	{
		// Like the GoPanel and the MaxPanel, the game-over panel is created with an Animator type.
		GameOverPanel p = B.UI<GameOverPanel>("GameOverPanel", root, typeof(Animator));
		GameObject g = p.gameObject;
		p.hintLabel = B.Text("hintLabel", g);
		p.progressBar = B.Image("progressBar", g);
		// The avatar is given -314, 0.
		p.avatar = B.Rect("avatar", g, -314, 0);
		p.tapButton = B.Button("gameOverTap", g).With(0, 0, 750, 1334);
	}

	static void Win(GameObject root)
	{
		WinPanel p = B.UI<WinPanel>("WinPanel", root);
		GameObject g = p.gameObject;
		p.totalValue = B.Text("totalValue", g);
		p.bestValue = B.Text("bestValue", g);
		p.timeValue = B.Text("timeValue", g);
		p.exitBtn = B.Button("exitBtn", g, "BUTTON_EXIT");
	}
}
