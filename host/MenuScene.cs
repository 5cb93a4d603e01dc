// Scene 1 (the menu) and the launch prefabs Prefabs/UI/Launch_<lang>: the menu's screens.
using UnityEngine;
using UnityEngine.UI;

static class MenuScene
{
	// OptionPanel's configLang order: the LangItems, their texts LANG_<code>.
	static readonly string[] Langs = { "cn", "tw", "en", "ru", "fr", "de", "vi", "esla", "jp", "ko", "th" };

	public static void Register()
	{
		// Scene index 1 is registered under the name "Launch" and built by Build.
		Engine.RegisterScene(1, "Launch", Build);
		// TextManager's ui_resource_prefix: the Chinese art and the English one.
		Engine.RegisterPrefab("Prefabs/UI/Launch_cn", () => Launch("cn"));
		Engine.RegisterPrefab("Prefabs/UI/Launch_en", () => Launch("en"));
	}

	static void Build()
	{
		Camera cam = B.Go("Main Camera", null, typeof(Camera)).GetComponent<Camera>();
		// The MainCamera tag is what lets Camera.main find this camera, and Program's play report
		// reads it that way. A z of -10 puts the camera in front of objects at z 0.
		cam.gameObject.tag = "MainCamera";
		cam.orthographicSize = 6.67f;
		cam.transform.position = new Vector3(0, 0, -10);
		TerrainUV uv = B.Go("Bg", null, typeof(TerrainUV)).GetComponent<TerrainUV>();
		// The background scrolls horizontally only. Two named materials are kept on the TerrainUV.
		uv.speed = new Vector2(0.2f, 0);
		uv.materials.Add(new Material { name = "Bg_Normal" });
		uv.materials.Add(new Material { name = "Bg_Loop" });
		// The mesh starts with materials[0], "Bg_Normal", so both materials must be in the list
		// before this line.
		B.Go("Mesh", uv.gameObject, typeof(MeshRenderer)).GetComponent<MeshRenderer>().material = uv.materials[0];
		GameObject wwise = B.Go("WwiseGlobal", null, typeof(AkInitializer), typeof(AkTerminator));
		// Both components are switched off right after creation, so Start and Update never run on
		// them. Awake and OnEnable have already run, because the object was created active.
		wwise.GetComponent<AkInitializer>().enabled = false;
		wwise.GetComponent<AkTerminator>().enabled = false;
		B.Go("Launcher", null, typeof(Launcher));
	}

	static GameObject Launch(string lang)
	{
		// One builder serves each language and differs only in the root name. Panels are added
		// story, launch, option, comic, so the comic draws above the others.
		GameObject root = B.Root("Launch_" + lang);
		StoryPanel(root);
		LaunchPanel(root);
		OptionPanel(root);
		Comic(root);
		return root;
	}

	static void LaunchPanel(GameObject root)
	{
		LaunchPanel p = B.UI<LaunchPanel>("LaunchPanel", root, typeof(Animator));
		GameObject g = p.gameObject;
		p.zoomIn = B.Button("zoomIn", g);
		p.logo = B.Button("logo", g);
		// Each of these buttons sits inside its own group rect. Start and continue share y -300,
		// and restart sits lower at -420.
		p.startBtn = B.Button("startBtn", B.Rect("StartGroup", g, 0, -300).gameObject, "MENU_START");
		p.continueBtn = B.Button("continueBtn", B.Rect("ContinueGroup", g, 0, -300).gameObject, "BUTTON_CONTINUE");
		p.restartBtn = B.Button("restartBtn", B.Rect("RestartGroup", g, 0, -420).gameObject, "text_083");
		// The loop-mode button's group is an Animator object at (650, -300). It starts inactive
		// and hides its button with it.
		p.dlcBtn = B.Button("dlcBtn", B.UI<Animator>("DLCGroup", g).With(650, -300).Off().gameObject, "MENU_LOOP");
		GameObject terms = B.UI("dlcTerms", g, typeof(Animator));
		p.dlcTerms = (RectTransform)terms.transform;
		p.changeDLCBtn = B.Button("changeDLCBtn", terms);
		// changeDLCBtn starts visible and changeNormalBtn hidden. The lock and newer icons are
		// children of changeDLCBtn, so they show only while it does.
		p.changeNormalBtn = B.Button("changeNormalBtn", terms).Off();
		p.dlcLockIcon = B.Image("dlcLockIcon", p.changeDLCBtn.gameObject);
		p.dlcNewerIcon = B.Image("dlcNewerIcon", p.changeDLCBtn.gameObject);
		p.achievementBtn = B.Button("achievementBtn", g, "ACHIEVEMENT_TITLE");
		p.rankBtn = B.Button("rankBtn", g, "BUTTON_RANK");
		p.optionBtn = B.Button("optionBtn", g);
		p.storyBtn = B.Button("storyBtn", g);
		p.newStoryIndicator = B.Image("newStoryIndicator", p.storyBtn.gameObject);
		// Shown by the animator's NeedLogin, which the sign-in stand-in never needs.
		GameObject login = B.Rect("LoginGroup", g).Off().gameObject;
		// The three sign-in buttons sit 200 units apart on y -600 inside the inactive LoginGroup.
		p.loginQQ = B.Button("loginQQ", login).With(-200, -600);
		p.loginWechat = B.Button("loginWechat", login).With(0, -600);
		p.loginVisitor = B.Button("loginVisitor", login).With(200, -600);
		p.agreeTerms = B.Rect("agreeTerms", g, 0, -640);
		p.agreeToggle = B.Toggle("agreeToggle", p.agreeTerms.gameObject);
		p.agreeLabel = B.Text<ExText>("agreeLabel", p.agreeTerms.gameObject, "GDPR_AGREE_LABEL");
	}

	static void OptionPanel(GameObject root)
	{
		OptionPanel p = B.UI<OptionPanel>("OptionPanel", root);
		GameObject g = p.gameObject;
		p.nameValue = B.Text("nameValue", g);
		p.idValue = B.Text("idValue", g);
		p.versionValue = B.Text("versionValue", g);
		p.editButton = B.Button("editButton", g);
		p.music = B.Button("music", g);
		p.sound = B.Button("sound", g);
		p.vibration = B.Button("vibration", g);
		p.backBtn = B.Button("backBtn", g);
		p.tosBtn = B.Button("tosBtn", g).With(-300, -600, 200, 60);
		// ppBtn is built with a Text graphic but no key, so no LocalText fills it. The buttons on
		// either side are image buttons. All three are sized 200 by 60.
		p.ppBtn = B.UI<Button>("ppBtn", g, typeof(Text)).With(0, -600, 200, 60);
		p.contactBtn = B.Button("contactBtn", g).With(300, -600, 200, 60);
		p.left = B.Image("left", g);
		p.right = B.Image("right", g);
		p.logoutButton = B.Button("logoutButton", g);
		p.dropDownButton = B.UI<Button>("dropDownButton", g, typeof(Text));
		p.langSelectColor = new Color(1f, 0.6f, 0.2f);
		p.langNormalColor = new Color(0.33f, 0.33f, 0.33f);
		p.scrollRect = B.UI<ScrollRect>("dropDownPanel", g);
		// The scroll rect's object is the drop-down itself. The background button and the language
		// buttons go inside it, and it is hidden only after all of them are built.
		p.dropDownPanel = p.scrollRect.gameObject;
		p.backgroundBtn = B.Button("backgroundBtn", p.dropDownPanel);
		foreach (string lang in Langs)
			B.Button(lang, p.dropDownPanel, "LANG_" + lang).gameObject.AddComponent<LangItem>();
		p.dropDownPanel.SetActive(false);
	}

	// Chapter 0 (the tutorial) and one a boss, each an image with its lock overlay.
	static void StoryPanel(GameObject root)
	{
		StoryPanel p = B.UI<StoryPanel>("StoryPanel", root);
		p.scrollRect = B.UI<ScrollRect>("scrollRect", p.gameObject);
		// Each section (an Animator with an Image) and its lock image are added straight under the
		// scroll rect, interleaved section0, locked0, section1 and so on. p.section[i] and
		// p.unlocked[i] therefore always belong to the same chapter.
		for (int i = 0; i < 5; i++)
		{
			p.section.Add(B.UI<Animator>("section" + i, p.scrollRect.gameObject, typeof(Image)));
			p.unlocked.Add(B.Image("locked" + i, p.scrollRect.gameObject).gameObject);
		}
		p.skipBtn = B.Button("skipBtn", p.gameObject);
	}

	static void Comic(GameObject root)
	{
		ComicPanel p = B.UI<ComicPanel>("ComicPanel", root);
		// Four pages, page0 to page3, are stored in order. All of them start active.
		for (int i = 0; i < 4; i++) p.pages.Add(B.Image("page" + i, p.gameObject).gameObject);
		p.tapButton = B.Button("tapButton", p.gameObject, "COMIC_TAP");
	}
}
