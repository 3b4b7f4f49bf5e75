/*
 * Xunit tests that start the game in a fresh temporary data folder, feed it input lines and
 * frames, then check menu state, camera targets, page texts, the sound and share lines printed to
 * the console, and saved data. Each test instance captures the console into its own StringWriter,
 * which Heard searches by counting matches. Parallel runs are disabled because the tests share
 * static singletons such as DataController.data and the process-wide console. Start builds the
 * program, applies optional data changes and runs one Game.Run(1); Do feeds each input line with a
 * Game.Run(1) after it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test runs the example's scenes on the engine stand-in in its own data folder.
public class MenuTests : IDisposable {

	/// <summary>
	/// Xunit makes a new instance per test, so each test gets its own folder, removed with its
	/// contents in Dispose.
	/// </summary>
	readonly string folder = Directory.CreateTempSubdirectory().FullName;
	readonly StringWriter heard = new StringWriter();

	public MenuTests () { Console.SetOut(heard); }

	public void Dispose () { Directory.Delete(folder, true); }

	static DataController Data { get { return DataController.data; } }
	static MenuController Menu { get { return MenuController.menu; } }
	static List<LevelsData.Stats> Stat { get { return LevelsData.data.Stat; } }
	static Vector3 Target { get { return new Vector3(CameraMover.newX, 0, CameraMover.newZ); } }
	static Transform Camera { get { return UnityEngine.Camera.main.transform; } }

	// A run of the program; set changes the loaded data before the first frame.
	void Start (Action set = null) {
		// A second Start in the same test reuses the folder, so whatever the previous run saved is
		// loaded again; the kept-across-runs tests rely on this.
		Game.Start(folder);
		// The changes run after Game.Start loads data but before the first frame, so the scene's
		// start-up code sees them.
		set?.Invoke();
		Game.Run(1);
	}

	static void Do (params string[] lines) {
		foreach (string line in lines) {
			// The line is the assertion message, so a failure names the input that Game.Do
			// refused.
			Assert.True(Game.Do(line), line);
			Game.Run(1);
		}
	}

	static void OpenBook (int level) {
		// Page x is -15 × (23 − level): level 7 gives -240, level 1 gives -330, level 45 gives
		// 330.
		CameraMover.newX = -15f * (23 - level);
		CameraMover.newZ = 300;
		Menu.updateScreen();
		Game.Run(1);
	}

	static LBLevel Page (int level) { return Game.Find("LevelsBook/" + level).GetComponent<LBLevel>(); }
	/// <summary>
	/// Joins the numbers of the stars that exist under the level, e.g. "12" when star1 and star2
	/// are shown and star3 is not.
	/// </summary>
	static string Stars (int level) { return string.Concat(new[] { 1, 2, 3 }.Where(i => Game.Find(level + "/star" + i) != null)); }
	/// <summary>
	/// Stat is indexed by level number while Info is zero-based, hence level − 1.
	/// </summary>
	static void Record (int level, Func<LevelsData.Infos, int> throws) { Stat[level].record = throws(LevelsData.data.Info[level - 1]); }
	/// <summary>
	/// Hands out three stars per level from the given level on, the last one getting the remainder:
	/// Give(1, 22) sets levels 1–7 to 3 and level 8 to 1.
	/// </summary>
	static void Give (int level, int stars) { for (; stars > 0; level++, stars -= 3) Data.perfectLevels[level] = Math.Min(3, stars); }
	/// <summary>
	/// Splitting on the text yields one more piece than there are matches, so two occurrences give
	/// three pieces and a count of 2.
	/// </summary>
	int Heard (string text) { return heard.ToString().Split(text).Length - 1; }

	[Fact]
	public void SwipesGoOnlyToThePlacesInCoordinates () {
		Start();
		Do("swipe right");
		Assert.Equal(Vector3.zero, Target);
		Do("swipe left", "swipe left", "swipe down");
		Assert.Equal(new Vector3(40, 0, 0), Target);
		Assert.True(Menu.aboutScreen.activeSelf);
		Assert.Equal(40, Camera.position.x, 2);
		Do("key escape", "swipe down", "swipe up");
		Assert.Equal(Vector3.zero, Target);
		Do("swipe up", "swipe left");
		Assert.Equal(new Vector3(20, 0, -50), Target);
		Assert.True(Menu.langScreen.activeSelf);
	}

	[Fact]
	public void ADragPansTheCameraThatThenEasesBack () {
		Start();
		// Holds the pointer while moving it from x 400 to 700 in steps of 30, one frame per step,
		// then releases to check the camera eases back.
		for (int i = 0; i <= 10; i++) {
			Host.Pointer(true, 400 + 30 * i, 240);
			Host.Frame();
		}
		Assert.True(Camera.position.x < -0.1f);
		Host.Pointer(false, 700, 240);
		Game.Run(1);
		Assert.Equal(0, Camera.position.x, 2);
	}

	[Fact]
	public void BackStepsTowardTheMainScreen () {
		Start();
		Do("swipe left", "swipe left", "key escape");
		Assert.Equal(new Vector3(20, 0, 0), Target);
		Do("key escape", "key escape");
		Assert.Equal(new Vector3(0, 0, -50), Target);
		Do("swipe left", "key escape");
		Assert.Equal(new Vector3(20, 0, 0), Target);
		Do("swipe right", "swipe down", "tap back");
		Assert.Equal(Vector3.zero, Target);
		// Pairs of book page x and the list x that goBack aims at from it.
		foreach (var (page, list) in new[] { (-120f, -20f), (105f, 0f), (120f, 20f) }) {
			CameraMover.newX = page;
			CameraMover.newZ = 300;
			Menu.goBack();
			Assert.Equal(new Vector3(list, 0, 50), Target);
		}
		// Tutor state is set by hand so escape has something to close.
		Menu.inTutor = true;
		Menu.tutor.SetActive(true);
		Do("key escape");
		Assert.False(Menu.tutor.activeSelf || Menu.inTutor);
		Assert.Equal(new Vector3(20, 0, 50), Target);
	}

	[Fact]
	public void AListLevelOpensItsPageAndSwipesAndArrowsPageTheBook () {
		Start();
		Do("tap yes", "swipe down", "swipe right", "tap 7");
		Assert.Equal(new Vector3(-240, 0, 300), Target);
		Assert.Equal(-240, Camera.position.x, 2);
		Assert.True(Menu.LevelsBook.activeSelf && Menu.LBNavigate.activeSelf);
		Assert.Equal("Level 7&Уровень 7", Page(7).nameTxt.text);
		Do("swipe left", "tap right", "tap left", "swipe right", "swipe right");
		// -255 is one page below level 7's -240: the net of the five inputs.
		Assert.Equal(-255, CameraMover.newX);
		// 330 is level 45, the last page; paging further right leaves newX there.
		CameraMover.newX = 330;
		Do("swipe left", "tap right");
		Assert.Equal(330, CameraMover.newX);
		CameraMover.newX = -330;
		Do("swipe right", "tap left", "tap back");
		Assert.Equal(new Vector3(-20, 0, 50), Target);
	}

	[Fact]
	public void PagesShowTheStarsTheirZoneCounts () {
		Start(() => {
			Record(4, i => i.to3star);
			Record(5, i => i.to2star);
			Record(6, i => i.to1star);
			Record(7, i => i.to1star + 1);
			Record(20, i => i.to1star);
			Record(21, i => i.to2star);
			Record(22, i => i.to3star);
			Record(40, i => i.to2star);
			Record(41, i => i.to3star);
		});
		OpenBook(1);
		// Expected star strings, in order, for the recorded levels 4, 5, 6, 7, 20, 21, 22, 40 and
		// 41.
		Assert.Equal(new[] { "123", "12", "1", "", "", "2", "23", "", "3" }, new[] { 4, 5, 6, 7, 20, 21, 22, 40, 41 }.Select(Stars));
		// Positions are captured before toggling the book off and on; the equality checks that
		// re-enabling does not lay them out anew.
		Vector3[] laid = { Page(20).chartStars[1].transform.localPosition, Page(40).to3star_int.transform.localPosition };
		Menu.LevelsBook.SetActive(false);
		Menu.LevelsBook.SetActive(true);
		Assert.Equal(laid, new[] { Page(20).chartStars[1].transform.localPosition, Page(40).to3star_int.transform.localPosition });
	}

	[Fact]
	public void LevelsOpenByZoneUpToLevel31AndByThePreviousRecordAfter () {
		Start(() => {
			// Give(1, 30) fills levels 1–10 with three stars each; the record on level 32 lets
			// level 33 open by its previous level.
			Give(1, 30);
			Stat[32].record = 5;
		});
		OpenBook(31);
		Assert.Equal(2, Data.currentZone);
		Assert.NotNull(Game.Find("30/play"));
		Assert.Null(Game.Find("31/play"));
		Do("tap red");
		Assert.Equal("COLLECT 25 STARS MORE TO PLAY", Page(31).tip.text);
		Assert.NotNull(Game.Find("31/tip"));
		Assert.True(Game.Find("32/lock") != null && Game.Find("32/stats") == null && Game.Find("32/play") == null);
		Assert.Equal("COMPLETE PREVIOUS LEVEL", Page(32).tip.text);
		Assert.NotNull(Game.Find("33/play"));
	}

	[Fact]
	public void PageTextsInEnglishAndRussian () {
		Action set = () => {
			Stat[3].timeSpend = 90000;
			Stat[4].record = 1;
			Data.perfectLevels[4] = 3;
			Give(1, 22);
			LevelsData.data.Info[2].name = "A name of twenty-one c&Имя в двадцать одну буквы";
		};
		Start(set);
		OpenBook(3);
		Assert.Equal("01:00:00", Page(3).timeSpendTxt.text);
		Assert.Equal(0.8f, Page(3).nameTxt.scale.x);
		Assert.Equal("UNCOMPLETED!", Page(3).record_int.text);
		Assert.StartsWith("Can't complete level 'A name of twenty-one c in ", Page(3).getMessage());
		Assert.Equal("1 THROW", Page(4).record_int.text);
		Assert.StartsWith("I've completed level 'Level 4' for 1 throw and won 3 stars in ", Page(4).getMessage());
		// English plurals: 2 gives THROWS, 1 gives STAR.
		Assert.Equal("2 THROWS|1 STAR|8 STARS", Page(4).GetGoodTextThrows(2) + "|" + Page(4).GetGoodTextStars(1) + "|" + Page(4).GetGoodTextStars(8));
		Assert.Equal("COLLECT 8 STARS MORE TO PLAY", Page(16).tip.text);
		Assert.Equal("22/30", Page(16).starsStat.text);

		// The language is stored in preferences, so the restarted run reads it and shows the
		// Russian texts.
		PlayerPrefs.SetString("Language", "ru");
		Start(set);
		OpenBook(3);
		Assert.Equal("НЕ ПРОЙДЕН!", Page(3).record_int.text);
		Assert.StartsWith("Никак не могу пройти уровень 'Имя в двадцать одну буквы в игре ", Page(3).getMessage());
		Assert.Equal("1 БРОСОК", Page(4).record_int.text);
		Assert.Contains(" прошел уровень 'Уровень 4' за 1 бросок и получил 3 звезды!", Page(4).getMessage());
		// Russian plural forms for 3 and 5 throws and for 1, 23 and 5 stars.
		Assert.Equal("3 БРОСКА|5 БРОСКОВ|1 ЗВЕЗДУ|23 ЗВЕЗДЫ|5 ЗВЕЗД", string.Join("|", Page(4).GetGoodTextThrows(3), Page(4).GetGoodTextThrows(5),
			Page(4).GetGoodTextStars(1), Page(4).GetGoodTextStars(23), Page(4).GetGoodTextStars(5)));
		Assert.Equal("ПОЛУЧИТЕ ЕЩЕ 8 ЗВЕЗД ЧТОБЫ ИГРАТЬ", Page(16).tip.text);
	}

	[Fact]
	public void PlayLoadsThePagesLevelWithTheLoadingShown () {
		Start();
		OpenBook(7);
		// Non-zero positions are set first so the test can see that play resets them.
		Data.zPos = 45;
		Data.xPos = -20;
		Do("tap 7/play");
		Assert.Equal(7, Application.loadedLevel);
		Assert.Equal((0f, 0f, -300f), (Data.zPos, Data.xPos, Data.startZPos));
		Assert.Equal(1, Heard("== level7, LOADING... shown =="));
		Assert.False(Data.loading.activeSelf);
	}

	[Fact]
	public void ALevelCameraArrivesFromAbove () {
		Start();
		OpenBook(3);
		int wraps = Heard("[sound] wrap");
		Game.Do("tap 3/play");
		GameController.gc.shootingStarted = false;
		// Shortly after the tap the camera is still high and steep; a further Game.Run(1) must
		// bring it to the origin, level, with one more wrap sound.
		Game.Run(0.05f);
		Assert.True(Camera.position.y > 15 && Camera.eulerAngles.x > 70);
		Game.Run(1);
		Assert.Equal(0, Camera.position.magnitude, 2);
		Assert.Equal(0, Camera.eulerAngles.x, 2);
		Assert.Equal(wraps + 1, Heard("[sound] wrap"));
	}

	[Fact]
	public void DragsOrbitTheLevelCameraWithinItsPitch () {
		Start();
		OpenBook(3);
		Do("tap 3/play", "drag 100 -1000");
		Assert.Equal(35, Camera.eulerAngles.y, 1);
		Assert.Equal(80, Camera.eulerAngles.x, 1);
		// The camera must stay 18 units from (0, 0, 18) while orbiting.
		Assert.Equal(18, (Camera.position - new Vector3(0, 0, 18)).magnitude, 2);
	}

	[Fact]
	public void TheMenuArrivesAfterTheSplash () {
		// No frame has run yet, so the splash flag must still be false.
		Game.Start(folder);
		Assert.False(Data.splashed);
		Game.Run(0.2f);
		Assert.True(Data.splashed && Menu.mainScreen.activeSelf && Menu.followUs.activeSelf);
		Assert.False(Menu.backButton.activeSelf || Menu.LBNavigate.activeSelf);
		Assert.Equal(1, Heard("[sound] wrap"));
	}

	[Fact]
	public void ATapOnEmptySpaceThrowsABrickThatKnocksOnceAndGoes () {
		Start();
		Do("tap 600 350");
		Assert.Equal(1, Heard("[sound] woof"));
		Assert.Equal(1, Heard("[sound] knock"));
		Assert.NotNull(Game.Find("brick(Clone)"));
		Game.Run(2.1f);
		Assert.Null(Game.Find("brick(Clone)"));
		Data.sound = false;
		Do("tap 600 350");
		// With sound off the knock is still printed, at volume 0.
		Assert.Matches(@"\[sound\] knock\d, volume 0", heard.ToString());
	}

	[Fact]
	public void NoBrickOnSwipesButtonsTheBookOrWithinTheDelay () {
		Start();
		Do("swipe left", "swipe right", "tap yes");
		// Two taps with no frame between them: only the first may throw, the second falls within
		// the delay.
		Game.Do("tap 600 350");
		Game.Do("tap 600 350");
		Game.Run(1);
		Menu.mainScreen.layer = 8;
		Do("tap 600 350");
		OpenBook(7);
		Do("tap 600 350");
		Assert.Equal(1, Heard("[sound] woof"));
	}

	[Fact]
	public void StartTalliesTheStarsIntoZonesAndSetsMusicAndShadows () {
		Start(() => {
			// 28 stars go to levels 1–10 (nine threes and a one) and 27 to levels 16–24, 55 in
			// all, hence "55/90" and zone 3.
			Give(1, 28);
			Give(16, 27);
			Data.music = false;
			Data.shadow = true;
		});
		Assert.Equal(3, Data.currentZone);
		Assert.Equal("55/90", Menu.starsStat.text);
		Assert.Equal(1, Heard("[music] stopped"));
		Assert.Equal(0, Menu.GetComponent<AudioSource>().volume);
		Assert.Equal(LightShadows.Hard, Menu.light.shadows);
		// With exactly 30 stars the zone is 2; with 29 it is 1.
		Start(() => Give(1, 30));
		Assert.Equal(2, Data.currentZone);
		Assert.Equal(1, Heard("[music] music, volume 1"));
		Assert.Equal(LightShadows.None, Menu.light.shadows);
		Start(() => Give(1, 29));
		Assert.Equal(1, Data.currentZone);
	}

	[Fact]
	public void BackCamAimsAtTheListOfTheLastLevel () {
		Start();
		// Each last level with the zone and list x that backCam must choose.
		foreach (var (level, zone, x) in new[] { (15, 1, -20f), (30, 2, 0f), (31, 3, 20f) }) {
			Data.lastLevel = level;
			Menu.backCam();
			Assert.Equal((zone, 45f, x, 5f), (Data.currentZone, Data.zPos, Data.xPos, Data.startZPos));
		}
		// With last level 46, backCam must leave xPos at the 0 set just before.
		Data.lastLevel = 46;
		Data.xPos = 0;
		Menu.backCam();
		Assert.Equal((3, 0f), (Data.currentZone, Data.xPos));
	}

	[Fact]
	public void OnlyThePurchaseCallUnlocksEveryLevelAndItIsKept () {
		Start();
		OpenBook(20);
		Assert.False(Data.proVer);
		Assert.Null(Game.Find("20/play"));
		Assert.NotEqual("ACTIVATED", Menu.buy_state_txt.text);
		Menu.ActivePro();
		Assert.Equal("ACTIVATED", Menu.buy_state_txt.text);
		// The restart checks that the purchase survived in saved data.
		Start();
		OpenBook(20);
		Assert.True(Data.proVer);
		Assert.Equal("ACTIVATED", Menu.buy_state_txt.text);
		Assert.All(Enumerable.Range(1, 45), n => Assert.NotNull(Game.Find(n + "/play")));
	}

	[Fact]
	public void TheShadowQuestionIsAskedOnceAndItsAnswerKept () {
		Start();
		Assert.True(Menu.shadowAsk.activeSelf);
		Do("tap yes");
		// A destroyed object compares equal to null, so == null checks that the question was
		// destroyed.
		Assert.True(Menu.shadowAsk == null && Menu.swipeHelpIcon.activeSelf);
		Assert.Equal(LightShadows.Hard, Menu.light.shadows);
		Start();
		Assert.True(Menu.shadowAsk == null && Data.shadow);
		Assert.Equal(LightShadows.Hard, Menu.light.shadows);
	}

	[Fact]
	public void SwipeHelpOpensFromItsIconAndStaysDismissed () {
		Start();
		Do("tap yes", "tap swipeHelpIcon");
		Assert.True(Menu.swipeHelp.activeSelf && Menu.swipeHelpIcon == null);
		Do("tap swipeHelp");
		Assert.True(Menu.swipeHelp == null);
		Start();
		Assert.True(Menu.swipeHelp == null && Menu.swipeHelpIcon == null);
	}

	[Fact]
	public void ClearForgetsThePreferences () {
		Start();
		Do("tap yes", "swipe left", "tap clear");
		Assert.Equal(1, Heard("Cleared"));
		Start();
		Assert.True(Menu.shadowAsk.activeSelf);
		Assert.False(Data.shadow);
	}

	[Fact]
	public void TheEveryplayButtonOpensEveryplay () {
		Start();
		Do("tap everyplay");
		Assert.Equal(1, Heard("[Everyplay] opened"));
	}

	[Fact]
	public void RReloadsTheMenu () {
		Start();
		MenuController before = Menu;
		DataController kept = Data;
		Do("key r");
		// The old menu compares equal to null once destroyed by the reload, while the same
		// DataController instance carries on.
		Assert.True(before == null && Menu != null);
		Assert.Same(kept, Data);
	}

	[Fact]
	public void ShareButtonsShareTheResultWithTheScreen () {
		Start(() => {
			Stat[7].record = 4;
			Data.perfectLevels[7] = 1;
		});
		OpenBook(7);
		Do("tap 7/vk", "tap 7/other");
		Assert.Equal(2, Heard("[share] Мой результат | I've completed level 'Level 7' for 4 throws and won 1 star in "));
		Assert.Equal(1, Heard("| image 800x480 | to vk"));
		Assert.Equal(1, Heard("| image 800x480 | to any app"));
	}

	[Fact]
	public void StatsAreWrittenSavedLoadedAndClearedThroughTheFile () {
		Start();
		Assert.True(File.Exists(Path.Combine(folder, "statsData.dat")));
		Stat[5].attempts = 3;
		Stat[5].record = 7;
		Stat[5].timeSpend = 12.5f;
		LevelsData.data.Save();
		Start();
		// The file holds 46 entries; the changed values of level 5 come back after the restart.
		Assert.Equal((46, 3, 7, 12.5f), (Stat.Count, Stat[5].attempts, Stat[5].record, Stat[5].timeSpend));
		Assert.Equal(11, LevelsData.data.GetLevelIndexByCode("level12"));
		// Clear resets every entry in memory, and the next Start still finds record 0, so the
		// cleared state reached the file.
		LevelsData.data.Clear();
		Assert.Equal((46, 0, 0, 0f), (Stat.Count, Stat[5].attempts, Stat[5].record, Stat[5].timeSpend));
		Start();
		Assert.Equal(0, Stat[5].record);

		// With the on-screen GUI shown, taps at x 35 hit its buttons: a tap at y 255 while
		// attempts is 6, then taps at 205 and 105 after zeroing it, bring 6 back and print it
		// alone on a line; y 155 zeroes it again.
		LevelsData.data.showGUI = true;
		Stat[1].attempts = 6;
		Do("tap 35 255");
		Stat[1].attempts = 0;
		Do("tap 35 205", "tap 35 105");
		Assert.Equal(6, Stat[1].attempts);
		Assert.Equal(1, Heard("\n6\n"));
		Do("tap 35 155");
		Assert.Equal(0, Stat[1].attempts);
	}

	[Serializable]
	public class Gadget {
		/// <summary>
		/// Set only if a Gadget is ever deserialized, through the OnDeserialized hook.
		/// </summary>
		public static bool made;
		[OnDeserialized] void Made (StreamingContext context) { made = true; }
	}

	[Fact]
	public void ABadStatsFileIsReplacedFromMemory () {
		string file = Path.Combine(folder, "statsData.dat");
		File.WriteAllText(file, "not stats");
		Start();
		Stat[2].record = 9;
		// Overwrites the stats file with a serialized Gadget; Load must not rebuild it, so the
		// hook must not run.
		using (FileStream stream = File.Create(file)) new BinaryFormatter().Serialize(stream, new Gadget());
		LevelsData.data.Load();
		Assert.False(Gadget.made);
		Start();
		// The stats in memory, including record 9, were written back over the unreadable file.
		Assert.Equal((46, 9), (Stat.Count, Stat[2].record));
	}

	[Fact]
	public void SettingsAndStarsAreKeptAcrossRuns () {
		Start();
		Assert.True(Data.sound && Data.music && !Data.shadow);
		Data.sound = Data.music = false;
		Data.shadow = true;
		Data.perfectLevels[3] = 2;
		Data.Save();
		Start();
		Assert.True(!Data.sound && !Data.music && Data.shadow);
		// The two stars of level 3 are the only stars, giving "2/90".
		Assert.Equal("2/90", Menu.starsStat.text);
	}
}
