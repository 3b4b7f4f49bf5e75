// The host's part, which Unity plays on a phone: builds the menu and level scenes in code with the
// values their inspectors would hold, runs frames of 1/60 s on the engine stand-in, turns typed
// lines into touches and keys, and prints what the player would see and hear.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

public static class Game {

	/// <summary>
	/// Index 0 is "menu" and index N is "levelN" for N from 1 to 45, 46 scenes in all, so
	/// Application.LoadLevel("level7") resolves through Host.SceneIndex to 7, and Build receives
	/// these same strings.
	/// </summary>
	public static readonly string[] Scenes = new[] { "menu" }.Concat(Enumerable.Range(1, 45).Select(n => "level" + n)).ToArray();
	const string Usage = "usage: tap NAME | tap X Y | swipe left|right|up|down | drag DX DY | key escape|r | wait SECONDS";

	/// <summary>
	/// The first argument, if given, is the data folder where PlayerPrefs keep prefs.txt. One frame
	/// runs after Start so Awake and Start have run before the first print. Each line that Do
	/// accepts gets one more frame and a print, and a rejected line gets neither.
	/// </summary>
	static void Main (string[] args) {
		Start(args.Length > 0 ? args[0] : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "menu-example"));
		Run(1);
		Print();
		for (string line; (line = Console.ReadLine()) != null;) {
			if (!Do(line)) continue;
			Run(1);
			Print();
		}
	}

	/// <summary>Starts the program afresh on a data folder (Application.persistentDataPath).</summary>
	public static void Start (string dataFolder) { Host.Begin(dataFolder, Scenes, Build); }

	/// <summary>
	/// The frame count is seconds * 60 rounded, so 0.5 s gives 30 frames and 0.005 s rounds 0.3
	/// down to none. A negative time also runs no frame.
	/// </summary>
	public static void Run (float seconds) { for (int i = 0; i < Math.Round(seconds * 60); i++) Host.Frame(); }

	/// <summary>Plays one typed line; a line it can't read prints the usage and is skipped.</summary>
	public static bool Do (string line) {
		// Empty entries are dropped, so extra spaces are harmless. A blank line gives no words,
		// switches on the empty string and prints the usage.
		string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		float a = 0, b = 0;
		// one holds only for exactly one numeric argument, as in "wait 2", and two only for
		// exactly two. a and b keep 0 when parsing fails.
		bool one = w.Length == 2 && float.TryParse(w[1], NumberStyles.Float, CultureInfo.InvariantCulture, out a);
		bool two = w.Length == 3 && float.TryParse(w[1], NumberStyles.Float, CultureInfo.InvariantCulture, out a) && float.TryParse(w[2], NumberStyles.Float, CultureInfo.InvariantCulture, out b);
		// The index into the direction table gives 0 to 3, or -1 for any other word or word count.
		int way = w.Length == 2 ? Array.IndexOf(new[] { "left", "right", "up", "down" }, w[1]) : -1;
		// Only "tap" with one argument searches by name, so "tap 17" finds the level-list button
		// named "17", which a bare number could not reach any other way.
		GameObject target = w.Length == 2 && w[0] == "tap" ? Find(w[1]) : null;
		switch (w.Length > 0 ? w[0] : string.Empty) {
		// The cases are tried in order: "tap X Y" in screen pixels comes before "tap NAME".
		case "tap" when two:
			Tap(a, b);
			return true;
		case "tap" when target != null:
			// Taps the pixel under the object's position, which sits at the centre of the box
			// colliders built below.
			Vector3 point = Camera.main.WorldToScreenPoint(target.transform.position);
			Tap(point.x, point.y);
			return true;
		case "swipe" when way >= 0:
		case "drag" when two:
			// A swipe is a drag of 200 pixels from the table, so "swipe left" drags by (-200, 0)
			// and "swipe up" by (0, 200), since screen y grows upwards.
			if (way >= 0) {
				a = new[] { -200, 200, 0, 0 }[way];
				b = new[] { 0, 0, 200, -200 }[way];
			}
			// The pointer starts at the centre of the 800x480 screen and is held for 11 frames,
			// moving a tenth of the way each frame. For "swipe left", x goes 400, 380, down to
			// 200. A drag of 200 passes Swiper.minDistance of 50, while "drag 30 0" never does.
			for (int i = 0; i <= 10; i++) {
				Host.Pointer(true, 400 + a * i / 10, 240 + b * i / 10);
				Host.Frame();
			}
			// The release is a separate frame at the end point, so the button-up is seen apart
			// from the last move.
			Host.Pointer(false, 400 + a, 240 + b);
			Host.Frame();
			return true;
		case "key" when w.Length == 2 && (w[1] == "escape" || w[1] == "r"):
			// Host.Key holds the key for the next frame only, so a single frame is enough.
			Host.Key(w[1]);
			Host.Frame();
			return true;
		case "wait" when one:
			// Run plays the wait, and Main adds its usual extra frame after it.
			Run(a);
			return true;
		}
		Console.WriteLine(Usage);
		return false;
	}

	/// <summary>
	/// Press and release fall in two separate frames, so the button-down and the button-up are seen
	/// apart at the same point.
	/// </summary>
	static void Tap (float x, float y) {
		Host.Pointer(true, x, y);
		Host.Frame();
		Host.Pointer(false, x, y);
		Host.Frame();
	}

	/// <summary>The camera, then each active object in view with its text, [tap] where it has a collider.</summary>
	public static void Print () {
		Transform camera = Camera.main.transform;
		// The target is CameraMover's shared destination, printed beside where the camera is now.
		Console.WriteLine("camera " + camera.position + " turned " + camera.eulerAngles + " target " + new Vector3(CameraMover.newX, CameraMover.newY, CameraMover.newZ));
		// Objects are listed in the order Host keeps them. Prefabs are not in that list, so they
		// never appear.
		foreach (GameObject o in Host.Objects) if (InView(o)) {
			tk2dTextMesh text = o.GetComponent<tk2dTextMesh>();
			Console.WriteLine("  " + PathOf(o) + (text != null ? " \"" + text.text + "\"" : string.Empty) + (o.GetComponent<Collider>() != null ? " [tap]" : string.Empty));
		}
	}

	/// <summary>The active object with this name or path end, one in view first.</summary>
	public static GameObject Find (string name) {
		GameObject found = null;
		// A "/" is put in front of both sides so that a name matches only whole path parts: "back"
		// matches "Main Camera/back" but not "goback", and "Levels2/17" picks one button out of
		// several.
		foreach (GameObject o in Host.Objects) if (o.activeInHierarchy && ("/" + PathOf(o)).EndsWith("/" + name)) {
			if (InView(o)) return o;
			// Otherwise the first active match in list order is returned, or null when nothing
			// matches.
			found = found ?? o;
		}
		return found;
	}

	static bool InView (GameObject o) {
		Vector3 p = Camera.main.WorldToScreenPoint(o.transform.position);
		// Only points 0.1 to 20 units in front of the camera and inside the 800x480 screen count.
		// A board 10 units ahead qualifies, and the book pages of other levels do not.
		return o.activeInHierarchy && p.z > 0.1f && p.z < 20 && p.x >= 0 && p.x <= Screen.width && p.y >= 0 && p.y <= Screen.height;
	}

	static string PathOf (GameObject o) { return (o.transform.parent == null ? string.Empty : PathOf(o.transform.parent.gameObject) + "/") + o.name; }

	static void Build (string scene) {
		// DataController.data is null before the first menu exists. Later it names the kept
		// instance, so the header shows whether its loading text is still active while the next
		// scene is built.
		Console.WriteLine("== " + scene + (DataController.data != null && DataController.data.loading.activeSelf ? ", LOADING... shown" : string.Empty) + " ==");
		if (scene == "menu") Menu();
		else Level(scene);
	}

	static void Menu () {
		// On a return to the menu a kept DataController already exists, so this new copy destroys
		// itself in Awake.
		DataController data = Make("DataController", null, 0, 0, 0).AddComponent<DataController>();
		data.loading = Text("loading", data.gameObject, 0, 0, 0, "LOADING...").gameObject;
		data.loading.SetActive(false);

		levelsOrder order = Make("levelsOrder", null, 0, 0, 0).AddComponent<levelsOrder>();
		// This gives level1 to level45, so page N reads levels[N - 1] as "levelN".
		order.levels = Scenes.Skip(1).ToArray();
		LevelsData levels = Make("LevelsData", null, 0, 0, 0).AddComponent<LevelsData>();
		// Thresholds use integer division. For n = 4 that gives to3star 3, to2star 5, to1star 8
		// and bullets 11.
		levels.Info = Enumerable.Range(1, 45).Select(n => new LevelsData.Infos { code = "level" + n, name = "Level " + n + "&Уровень " + n,
			to3star = 2 + n / 4, to2star = 4 + n / 3, to1star = 6 + n / 2, bullets = 9 + n / 2 }).ToList();
		// There are 46 entries, one more than the levels, matching the length of
		// DataController.perfectLevels, which is indexed by level number.
		levels.Stat = Enumerable.Range(0, 46).Select(i => new LevelsData.Stats()).ToList();

		GameObject sounds = Make("gameSounds", null, 0, 0, 0);
		sounds.AddComponent<AudioSource>();
		gameSounds clips = sounds.AddComponent<gameSounds>();
		clips.wrap = Clip("wrap");
		clips.knocks = new[] { Clip("knock1"), Clip("knock2"), Clip("knock3") };
		clips.woofs = new[] { Clip("woof1"), Clip("woof2") };

		GameObject camera = MainCamera();
		CameraMover mover = camera.AddComponent<CameraMover>();
		mover.inMenu = true;
		mover.smoothTimeZoom = 0.15f;
		// There are eight camera places, in the same order and at the same (x, z) as the eight
		// boards below. Each board stands 10 units beyond its place.
		mover.coordinates = new List<Vector3> { Place(0, 0), Place(20, 0), Place(40, 0), Place(0, -50), Place(20, -50), Place(-20, 50), Place(0, 50), Place(20, 50) };

		GameObject controller = Make("MenuController", null, 0, 0, 0);
		controller.AddComponent<AudioSource>().clip = Clip("music");
		MenuController menu = controller.AddComponent<MenuController>();
		menu.UICamera = camera.GetComponent<Camera>();
		menu.swiper = camera.AddComponent<Swiper>();
		menu.light = Make("Light", null, 0, 10, 0).AddComponent<Light>();
		menu.mainScreen = Board("Main", 0, 0, "MAIN MENU");
		menu.optionsScreen = Board("Options", 20, 0, "OPTIONS");
		menu.aboutScreen = Board("About", 40, 0, "ABOUT");
		menu.exitScreen = Board("Exit", 0, -50, "EXIT?");
		menu.langScreen = Board("Language", 20, -50, "LANGUAGE");
		menu.lelvels1Screen = Board("Levels1", -20, 50, "LEVELS 1-15");
		menu.lelvels2Screen = Board("Levels2", 0, 50, "LEVELS 16-30");
		menu.lelvels3Screen = Board("Levels3", 20, 50, "LEVELS 31-45");
		// The book is at z 310, 10 beyond the z of 300 that LBlistButton sends the camera to.
		menu.LevelsBook = Make("LevelsBook", null, 0, 0, 310);
		menu.LevelsBook.SetActive(false);
		// The screens are listed in the order set above, with the book last.
		menu.Screens = new[] { menu.mainScreen, menu.optionsScreen, menu.aboutScreen, menu.exitScreen, menu.langScreen, menu.lelvels1Screen, menu.lelvels2Screen, menu.lelvels3Screen, menu.LevelsBook };
		menu.starsStat = Text("stars", menu.mainScreen, 0, 3, -1, string.Empty);
		menu.buy_state_txt = Text("fullVersion", menu.optionsScreen, 0, 3, -1, string.Empty);
		Button("everyplay", menu.mainScreen, 0, -3, -1, controller, "openEveryPlay");
		Button("clear", menu.optionsScreen, 0, -3, -1, controller, "ClearPrefs");

		// The UI rides on the camera, 4 to 5 units in front of it.
		menu.backButton = Button("back", camera, -4, 2.4f, 5, controller, "goBack");
		menu.LBNavigate = Make("navigate", camera, 0, 0, 5);
		Button("left", menu.LBNavigate, -4, 0, 0, controller, "LevelBookLeft");
		Button("right", menu.LBNavigate, 4, 0, 0, controller, "LevelBookRight");
		menu.followUs = Text("followUs", camera, 0, -2.5f, 5, "FOLLOW US").gameObject;
		menu.swipeHelpIcon = Button("swipeHelpIcon", camera, 4, 2.4f, 5, controller, "showSwipeHelp");
		menu.swipeHelpIcon.SetActive(false);
		menu.swipeHelp = Button("swipeHelp", camera, 0, 0, 4, controller, "hideSwipeHelp");
		menu.swipeHelp.AddComponent<tk2dTextMesh>().text = "SWIPE TO MOVE BETWEEN SCREENS";
		// The 8 by 5 collider covers most of the view, so a tap almost anywhere reaches
		// hideSwipeHelp.
		menu.swipeHelp.GetComponent<BoxCollider>().size = new Vector3(8, 5, 0.1f);
		menu.swipeHelp.SetActive(false);
		menu.shadowAsk = Text("shadowAsk", camera, 0, 1, 4, "TURN SHADOWS ON?").gameObject;
		Button("yes", menu.shadowAsk, -1.5f, -1, 0, controller, "enableShadows");
		Button("no", menu.shadowAsk, 1.5f, -1, 0, controller, "disableShadows");
		menu.shadowAsk.SetActive(false);
		menu.tutor = Text("tutor", camera, 0, 0, 4, "TUTORIAL").gameObject;

		// Host.Prefab takes the brick out of the scene list, so it gets no messages and is never
		// printed.
		menu.brick = Host.Prefab(Box(Make("brick", null, 0, 0, 0), 0, 0.5f, 0.25f, 0.25f));
		menu.brick.AddComponent<Rigidbody>();
		menu.brick.AddComponent<AudioSource>();
		menu.brick.AddComponent<MenuBullet>();

		GameObject[] lists = { menu.lelvels1Screen, menu.lelvels2Screen, menu.lelvels3Screen };
		for (int n = 1; n <= 45; n++) {
			// i is the slot within a list of 15: x = 3 * (i % 5) - 6 gives five columns from -6 to
			// 6, and y = 2 - 2 * (i / 5) gives rows 2, 0 and -2. For n = 17, i is 1, so the button
			// goes on Levels2 at (-3, 2).
			int i = (n - 1) % 15;
			Box(Text(n.ToString(), lists[(n - 1) / 15], 3 * (i % 5) - 6, 2 - 2 * (i / 5), -1, n.ToString()).gameObject, 8, 2, 1.5f, 0.1f).AddComponent<LBlistButton>().level = n;
			Page(menu.LevelsBook, n);
		}
	}

	/// <summary>A book page with the children that LBLevel's fields name.</summary>
	static void Page (GameObject book, int n) {
		// Pages sit 15 units apart, with x = 15 * (n - 23): level 1 at -330, level 23 at 0 and
		// level 45 at 330. This is the same x that LBlistButton gives CameraMover.newX.
		GameObject page = Make(n.ToString(), book, 15 * (n - 23), 0, 0);
		LBLevel level = page.AddComponent<LBLevel>();
		level.nameTxt = Text("name", page, 0, 3.5f, 0, string.Empty);
		level.emptyStars = new GameObject[3];
		level.stars = new GameObject[3];
		level.chartStars = new tk2dClippedSprite[3];
		for (int i = 0; i < 3; i++) {
			level.emptyStars[i] = Make("emptyStar" + (i + 1), page, 1.4f * i - 1.4f, 2.5f, 0);
			level.stars[i] = Make("star" + (i + 1), page, 1.4f * i - 1.4f, 2.5f, -0.1f);
			level.stars[i].SetActive(false);
			level.chartStars[i] = Make("chart" + (i + 1), page, 1.4f * i - 1.4f, 1.5f, 0).AddComponent<tk2dClippedSprite>();
		}
		level.to1star_int = Text("to1star", page, -1.4f, 1, 0, string.Empty);
		level.to2star_int = Text("to2star", page, 0, 1, 0, string.Empty);
		level.to3star_int = Text("to3star", page, 1.4f, 1, 0, string.Empty);
		level.stats = Make("stats", page, 0, 0, 0);
		level.attempts_int = Text("attempts", level.stats, -2, 0, 0, string.Empty);
		level.timeSpendTxt = Text("time", level.stats, 0, 0, 0, string.Empty);
		level.record_int = Text("record", level.stats, 2, 0, 0, string.Empty);
		level.zamok = Make("lock", page, 0, 0, -0.2f);
		level.zamok.SetActive(false);
		level.starsStat = Text("starsStat", page, 0, -1, 0, string.Empty);
		level.tip = Text("tip", page, 0, -1.5f, -0.2f, string.Empty);
		// The play and red buttons share one position.
		level.buttonPlay = Box(Make("play", page, 0, -2.5f, -0.2f), 8, 2, 1, 0.1f).AddComponent<LBstartButton>();
		level.buttonRed = Button("red", page, 0, -2.5f, -0.2f, page, "showTip");
		string[] share = { "twitter", "vk", "facebook", "other" }, calls = { "shareTwitter", "shareVK", "shareFB", "shareOther" };
		// The four share buttons sit at x -2.25, -0.75, 0.75 and 2.25.
		for (int i = 0; i < 4; i++) Button(share[i], page, 1.5f * i - 2.25f, -4, -0.2f, page, calls[i]);
	}

	static void Level (string code) {
		// A level's CameraMover keeps inMenu false.
		MainCamera().AddComponent<CameraMover>();
		GameController game = Make("GameController", null, 0, 0, 0).AddComponent<GameController>();
		game.freeCam = game.canPlay = game.shootingStarted = true;
		// A placeholder for the level itself, whose scene and scripts are not in these files.
		Text("level", null, 0, 0, 18, code);
	}

	static GameObject MainCamera () {
		GameObject camera = Make("Main Camera", null, 0, 0, 0);
		// Camera.main finds the camera by this tag, and Print, Find and InView all go through it.
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		camera.AddComponent<AudioSource>();
		return camera;
	}

	static GameObject Make (string name, GameObject parent, float x, float y, float z) {
		GameObject o = new GameObject(name);
		// A null parent leaves the object at the root, so the local position is its world
		// position.
		o.transform.parent = parent?.transform;
		o.transform.localPosition = new Vector3(x, y, z);
		return o;
	}

	/// <summary>A screen 10 units in front of its camera place, with a backdrop that bricks hit.</summary>
	static GameObject Board (string name, float x, float z, string title) {
		// A board is a box on layer 0, 20 by 12 by 1, standing 10 units beyond (x, z).
		GameObject board = Box(Make(name, null, x, 0, z + 10), 0, 20, 12, 1);
		Text("title", board, 0, 4.5f, -1, title);
		return board;
	}

	static tk2dTextMesh Text (string name, GameObject parent, float x, float y, float z, string text) {
		tk2dTextMesh mesh = Make(name, parent, x, y, z).AddComponent<tk2dTextMesh>();
		mesh.text = text;
		return mesh;
	}

	/// <summary>
	/// The layers used are 0 for boards and the brick, 5 for buttons and 8 for level-list entries.
	/// </summary>
	static GameObject Box (GameObject o, int layer, float width, float height, float depth) {
		o.layer = layer;
		o.AddComponent<BoxCollider>().size = new Vector3(width, height, depth);
		return o;
	}

	static GameObject Button (string name, GameObject parent, float x, float y, float z, GameObject target, string method) {
		// The click is routed by tk2dUIItem to the named method on target, which may be the page,
		// not the controller.
		GameObject button = Box(Make(name, parent, x, y, z), 5, 1, 0.6f, 0.1f);
		tk2dUIItem item = button.AddComponent<tk2dUIItem>();
		item.sendMessageTarget = target;
		item.SendMessageOnClickMethodName = method;
		return button;
	}

	static Vector3 Place (float x, float z) { return new Vector3(x, 0, z); }

	/// <summary>
	/// Only the clip's name is set.
	/// </summary>
	static AudioClip Clip (string name) { return new AudioClip { name = name }; }
}
