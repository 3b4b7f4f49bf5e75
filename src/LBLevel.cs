/*
 * Fills one page of the level book each time it is enabled. The GameObject's name is parsed as the
 * level number. That number is mapped through levelsOrder to a level code and then to an entry in
 * LevelsData.Info, while statistics are read from LevelsData.Stat by the level number itself.
 * OnEnable writes the name, star thresholds, attempts, time and record, then lays out the star
 * widgets for the level's zone. Last, it either unlocks the page through openLevel, which hands
 * the code to the play button, or shows the red button instead. The share methods capture the
 * screen and send getMessage's text through a share intent.
 */
using UnityEngine;
using System.Collections;

public class LBLevel : MonoBehaviour {

	public GameObject thumb;
	public GameObject stats, zamok;
	public GameObject[] emptyStars, stars;
	public tk2dClippedSprite[] chartStars;
	public tk2dTextMesh nameTxt;
	public tk2dTextMesh to3star_int, to2star_int, to1star_int;
	public tk2dTextMesh attempts_int, timeSpendTxt;
	public tk2dTextMesh record_int;
	public GameObject content;

	public LBstartButton buttonPlay;
	public GameObject buttonRed;

	public GameObject ploskost;
	public tk2dTextMesh starsStat, tip;
	bool opened;
	// The zone offsets below are relative, so a page enabled again keeps its first layout.
	bool shifted;

	/// <summary>
	/// One-based number taken from the object's name; Stat and DataController.perfectLevels are
	/// indexed by it directly, while Info is indexed by levelIndex.
	/// </summary>
	int levelNum;
	int levelZone;
	int levelIndex;
	string levelCode;
	int record;
	/// <summary>
	/// Throw counts for each star; fewer throws is better, so a record at or below a threshold
	/// earns that star.
	/// </summary>
	int to3star, to2star, to1star;
	float distance;

	void OnEnable () {
		levelNum = int.Parse(name);
		// Levels 1 to 15 are zone 1, 16 to 30 zone 2, 31 and up zone 3; e.g. level 16 gives 2.
		levelZone = levelNum >= 31 ? 3 : levelNum >= 16 ? 2 : 1;
		levelCode = levelsOrder.data.levels[levelNum - 1];
		levelIndex = LevelsData.data.GetLevelIndexByCode(levelCode);

		nameTxt.text = LevelsData.data.Info[levelIndex].name;
		// Long names get a smaller scale: a 42-character name gives 42 / 2 = 21 > 20 and shrinks,
		// while 41 gives 20 and keeps full size.
		if (LevelsData.data.Info[levelIndex].name.Length / 2 > 20)
			nameTxt.scale = new Vector3(0.8f, 0.8f, 1);
		
		to3star_int.text = GetGoodTextThrows(LevelsData.data.Info[levelIndex].to3star); to3star = LevelsData.data.Info[levelIndex].to3star;
		to2star_int.text = GetGoodTextThrows(LevelsData.data.Info[levelIndex].to2star); to2star = LevelsData.data.Info[levelIndex].to2star;
		to1star_int.text = GetGoodTextThrows(LevelsData.data.Info[levelIndex].to1star); to1star = LevelsData.data.Info[levelIndex].to1star;

		attempts_int.text = LevelsData.data.Stat[levelNum].attempts.ToString();
		// timeSpend is in seconds; e.g. 3725 gives 01:02:05.
		System.TimeSpan time = System.TimeSpan.FromSeconds(LevelsData.data.Stat[levelNum].timeSpend);
		timeSpendTxt.text = string.Format("{0:D2}:{1:D2}:{2:D2}", time.Hours, time.Minutes, time.Seconds);

		tip.gameObject.SetActive(false);

		record = LevelsData.data.Stat[levelNum].record;
		// A record of 0 means the level has never been completed, and only then is the red
		// uncompleted label shown instead of a throw count.
		if (record > 0) {
			record_int.text = GetGoodTextThrows(record);
			record_int.scale = new Vector3(0.7f, 0.7f, 1);
		}
		else {
			record_int.color = new Color(0.65f, 0f, 0f);
			if (PlayerPrefs.GetString("Language") == "ru")
				record_int.text = "НЕ ПРОЙДЕН!";
			else {
				record_int.scale = new Vector3(0.55f, 0.7f, 1);
				record_int.text = "UNCOMPLETED!";
			}
		}

		switch (levelZone) {
		case 1:
			// Zone 1 can show all three stars; e.g. thresholds 3/5/8 and record 4 fail the 3-star
			// check but pass the 2-star one, so stars[0] and stars[1] light up.
			if (record > 0 && record <= to1star) {
				int starsNumber = record <=  to3star ? 3 : record <=  to2star ? 2 : 1;
				for (int i = 1; i <= starsNumber; i++) stars[i-1].SetActive(true);
			}
			break;
		case 2:
			// Zone 2 pages show only the second and third stars; these are moved and clipped to
			// fill the space, and the first-star widgets are hidden below.
			emptyStars[1].transform.localPosition = new Vector3(-0.7f, 0.28f, 0);
			emptyStars[2].transform.localPosition = new Vector3(0.7f, 0.28f, 0);

			chartStars[1].ClipRect = new Rect(0.35f, 0, 1, 1);
			chartStars[2].ClipRect = new Rect(0.35f, 0, 1, 1);
			if (!shifted) {
				chartStars[1].gameObject.transform.localPosition -= new Vector3(0.1f, 0.2f, 0);
				chartStars[2].gameObject.transform.localPosition -= new Vector3(0.1f, 0.2f, 0);

				to2star_int.gameObject.transform.localPosition -= new Vector3(0, 0.2f, 0);
				to3star_int.gameObject.transform.localPosition -= new Vector3(0, 0.2f, 0);
			}

			stars[1].transform.localPosition = new Vector3(-0.7f, 0.28f, 0);
			stars[2].transform.localPosition = new Vector3(0.7f, 0.28f, 0);

			Disable(stars[0]);
			Disable(emptyStars[0]);
			Disable(chartStars[0].gameObject);
			Disable(to1star_int.gameObject);

			starsStat.text = MenuController.menu.z1_stars.ToString() + "/" + MenuController.z2_need_stars.ToString();
			// The tip counts the stars still missing from zone 1 toward the zone 2 threshold; e.g.
			// 30 needed and 22 earned gives 8.
			if (PlayerPrefs.GetString("Language") == "ru")
				tip.text = "ПОЛУЧИТЕ ЕЩЕ " + GetGoodTextStars(MenuController.z2_need_stars - MenuController.menu.z1_stars) + " ЧТОБЫ ИГРАТЬ";
			else
				tip.text = "COLLECT " + GetGoodTextStars(MenuController.z2_need_stars - MenuController.menu.z1_stars) + " MORE TO PLAY";

			// The loop starts at 2, so only stars[1] and, for a 3-star record, stars[2] are lit; a
			// record above to2star lights none.
			if (record > 0 && record <= to2star) {
				int starsNumber = record <=  to3star ? 3 : 2;
				for (int i = 2; i <= starsNumber; i++) stars[i-1].SetActive(true);
			}

			break;
		case 3:
			// Zone 3 pages keep only the third star, centred and clipped, and hide the other two
			// sets.
			emptyStars[2].transform.localPosition = new Vector3(0, 0.28f, 0);

			chartStars[2].ClipRect = new Rect(0.67f, 0, 1, 1);
			if (!shifted) {
				chartStars[2].gameObject.transform.localPosition -= new Vector3(0.2f, 0.4f, 0);
				to3star_int.gameObject.transform.localPosition -= new Vector3(0, 0.4f, 0);
			}

			stars[2].transform.localPosition = new Vector3(0, 0.28f, 0);

			Disable(stars[0]);Disable(stars[1]);
			Disable(emptyStars[0]);Disable(emptyStars[1]);
			Disable(chartStars[0].gameObject);Disable(chartStars[1].gameObject);
			Disable(to1star_int.gameObject);Disable(to2star_int.gameObject);

			// Zone 3 progress counts zones 1 and 2 together against z3_need_stars.
			starsStat.text = (MenuController.menu.z1_stars + MenuController.menu.z2_stars).ToString() + "/" + MenuController.z3_need_stars.ToString();
			if (PlayerPrefs.GetString("Language") == "ru")
				tip.text = "СОБЕРИТЕ ЕЩЕ " + GetGoodTextStars(MenuController.z3_need_stars - MenuController.menu.z1_stars - MenuController.menu.z2_stars) + " ЧТОБЫ ИГРАТЬ";
			else
				tip.text = "COLLECT " + GetGoodTextStars(MenuController.z3_need_stars - MenuController.menu.z1_stars - MenuController.menu.z2_stars) + " MORE TO PLAY";

			if (record > 0 && record <= to3star) stars[2].SetActive(true);
			break;
		}
		shifted = true;

		// Unlock rules: the pro version opens every page; levels up to 31 open when their zone is
		// at most DataController.currentZone; later levels need a record on the previous level,
		// read from Stat[levelNum - 1].
		if (DataController.data.proVer) openLevel();
		else {
			if (levelNum <= 31) {
				if (levelZone <= DataController.data.currentZone) openLevel();
				else {
					opened = false;
					buttonPlay.gameObject.SetActive(false);
					buttonRed.SetActive(true);
				}
			}
			else {
				if (LevelsData.data.Stat[levelNum - 1].record > 0) openLevel();
				else {
					opened = false;
					buttonPlay.gameObject.SetActive(false);
					buttonRed.SetActive(true);
					// Locked later levels also hide their statistics and show the lock object.
					Disable(stats);
					zamok.SetActive(true);
				}
				// For levels past 31 this replaces the zone tip set above, whether or not the page
				// opened.
				if (PlayerPrefs.GetString("Language") == "ru") tip.text = "ПРОЙДИТЕ ПРЕДЫДУЩИЙ УРОВЕНЬ";
				else tip.text = "COMPLETE PREVIOUS LEVEL";
			}
		}
	}

	public void openLevel () {
		opened = true;
		buttonPlay.gameObject.SetActive(true);
		buttonRed.SetActive(false);
		tip.gameObject.SetActive(false);
		// The play button loads the scene named by this code when tapped.
		buttonPlay.levelCode = this.levelCode;
	}

	public void showTip () {
		tip.gameObject.SetActive(true);
	}

	/// <summary>
	/// Russian uses one form for 1, another for 2 to 4 and a third for everything else; e.g. 5
	/// gives "5 БРОСКОВ", while English only separates 1 from the rest.
	/// </summary>
	public string GetGoodTextThrows (int throws) {
		string resString = string.Empty;
		if (PlayerPrefs.GetString("Language") == "ru") {
			switch (throws) {
			case 1:
				resString = "1 БРОСОК";
				break;
			case 2:
				resString = "2 БРОСКА";
				break;
			case 3:
				resString = "3 БРОСКА";
				break;
			case 4:
				resString = "4 БРОСКА";
				break;
			default:
				resString = throws.ToString() + " БРОСКОВ";
				break;
			}
		}
		else {
			if (throws == 1)
				resString = throws.ToString() + " THROW";
			else
				resString = throws.ToString() + " THROWS";
		}
		return resString;
	}

	public string GetGoodTextStars (int stars) {
		string resString = string.Empty;
		if (PlayerPrefs.GetString("Language") == "ru") {
			// The Russian form is chosen by the last digit; e.g. 22 ends in 2 and takes ЗВЕЗДЫ,
			// while 25 ends in 5 and takes ЗВЕЗД.
			switch (stars % 10) {
			case 1:
				resString = " ЗВЕЗДУ";
				break;
			case 2:
				resString = " ЗВЕЗДЫ";
				break;
			case 3:
				resString = " ЗВЕЗДЫ";
				break;
			case 4:
				resString = " ЗВЕЗДЫ";
				break;
			default:
				resString = " ЗВЕЗД";
				break;
			}
			resString = stars + resString;
		}
		else {
			if (stars == 1)
				resString = stars.ToString() + " STAR";
			else
				resString = stars.ToString() + " STARS";
		}
		return resString;
	}

	public void shareTwitter () {
		StartCoroutine(PostScreenshot("twi"));
	}

	public void shareVK () {
		StartCoroutine(PostScreenshot("vk"));
	}

	public void shareFB () {
		StartCoroutine(PostScreenshot("face"));
	}

	public void shareOther () {
		StartCoroutine(PostScreenshot(string.Empty));
	}

	IEnumerator PostScreenshot(string api) {
		// Wait until rendering is done
		yield return new WaitForEndOfFrame();
		// Create a screenshot texture
		int width = Screen.width;
		int height = Screen.height;
		// RGB24 with no mipmaps and sized to the full screen, so a single ReadPixels call fills
		// it.
		Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24, false);
		// Grab the whole backbuffer
		tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
		tex.Apply();

		// api selects the share target; the share methods pass "twi", "vk", "face" or an empty
		// string.
		AndroidSocialGate.StartShareIntent("Мой результат", getMessage() + " https://play.google.com/store/apps/details?id=com.lorlevia.brickdown2", tex, api);
		// Destroy it to free memory
		Destroy(tex);
	}

	/// <summary>
	/// Names hold two parts split by '&amp;'. The Russian branch keeps the text after it, and keeps
	/// the whole name when there is no '&amp;'. The English branch keeps the text before it, and it
	/// needs a '&amp;' because Remove with index -1 throws.
	/// </summary>
	public string getMessage () {
		string strName = LevelsData.data.Info[levelIndex].name;
		string resString = string.Empty;

		if (PlayerPrefs.GetString("Language") == "ru") {
			strName = strName.Remove(0, strName.IndexOf('&') + 1);
			// The star phrase comes from DataController.perfectLevels, and any value other than 1
			// to 3 leaves it empty.
			string stars = DataController.data.perfectLevels[levelNum] == 3 ? "и получил 3 звезды" : DataController.data.perfectLevels[levelNum] == 2 ? "и получил 2 звезды" : DataController.data.perfectLevels[levelNum] == 1 ? "и получил 1 звездy" : string.Empty;
			// A completed level reports its record as the lower-case throw label; otherwise a
			// fixed message about failing the level is built.
			if (LevelsData.data.Stat[levelNum].record > 0) resString = "Я в игре BrickDown NextGen прошел уровень '" + strName + "' за " + GetGoodTextThrows(LevelsData.data.Stat[levelNum].record).ToLower() + " " + stars + "!";
			else resString = "Никак не могу пройти уровень '" + strName + " в игре BrickDown NextGen!";
		}
		else {
			strName = strName.Remove(strName.IndexOf('&'));
			string stars = DataController.data.perfectLevels[levelNum] == 3 ? "and won 3 stars" : DataController.data.perfectLevels[levelNum] == 2 ? "and won 2 stars" : DataController.data.perfectLevels[levelNum] == 1 ? "and won 1 star" : string.Empty;
			if (LevelsData.data.Stat[levelNum].record > 0) resString = "I've completed level '" + strName + "' for " + GetGoodTextThrows(LevelsData.data.Stat[levelNum].record).ToLower() + " " + stars + " in BrickDown NextGen!";
			else resString = "Can't complete level '" + strName + " in BrickDown NextGen!";
		}

		return resString;
	}
	
	public void Disable (GameObject o) {
		o.SetActive(false);
	}
}
