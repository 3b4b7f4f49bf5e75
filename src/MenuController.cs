/*
 * Runs the main menu. Camera targets live in CameraMover.newX and newZ; goBack and the level book
 * buttons change them. updateScreen maps the resulting pair to one screen and activates it after a
 * short sound and delay. Start copies the saved audio and shadow settings, sums earned stars per
 * zone from DataController.perfectLevels and derives currentZone, which LBLevel uses to lock
 * pages. Update throws a brick at each released tap that misses the UI layers, unless a swipe, the
 * cooldown or a screen that disables throwing prevents it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class MenuController : MonoBehaviour {

	public static MenuController menu;
	public static GameObject[] ResButtons;

	public float ReloadDelay = 0.3f;
	public GameObject[] Screens;
	public Camera UICamera;
	public Light light;
	public GameObject brick;
	public GameObject shadowAsk, swipeHelp, swipeHelpIcon;
	[HideInInspector] public bool swiping;
	/// <summary>
	/// Zone 2 opens at 30 stars from zone 1, and zone 3 at 55 stars from zones 1 and 2 together.
	/// </summary>
	public static int z2_need_stars = 30, z3_need_stars = 55;
	float timer;
	public Swiper swiper;
	public GameObject mainScreen;
	public GameObject optionsScreen;
	public GameObject langScreen;
	public GameObject aboutScreen;
	public GameObject exitScreen;
	public GameObject lelvels1Screen;
	public GameObject lelvels2Screen;
	public GameObject lelvels3Screen;
	public GameObject LevelsBook;
	public GameObject LBNavigate, followUs, backButton;
	public GameObject tutor;
	public tk2dTextMesh starsStat;
	[HideInInspector] public bool inTutor;
	[HideInInspector] public bool canThrow;
	[HideInInspector] public bool inited;
	[HideInInspector] public int z1_stars, z2_stars, z3_stars;

	public tk2dTextMesh buy_state_txt;

	void Awake () {
		hideAll();
		// Help and prompts already answered on an earlier run are destroyed here, so later code
		// that reaches them goes through switchObj's null check.
		if (PlayerPrefs.GetInt("showedSwipe", 0) == 1) {
			Destroy(swipeHelp);
			Destroy(swipeHelpIcon);
		}

		if (PlayerPrefs.GetInt("showedShadowAsk", 0) == 1)
			Destroy(shadowAsk);
		else shadowAsk.SetActive(true);
	}

	void Start () {
		if (DataController.data.music) {
			GetComponent<AudioSource>().Play();
			GetComponent<AudioSource>().volume = 1;
		}
		else {
			GetComponent<AudioSource>().Stop();
			GetComponent<AudioSource>().volume = 0;
		}
		if (DataController.data.shadow) {
			light.shadows = LightShadows.Hard;
		}
		else {
			light.shadows = LightShadows.None;
		}

		if (DataController.data.proVer) 
			if (PlayerPrefs.GetString("Language") == "ru") buy_state_txt.text = "АКТИВИРОВАНО";
			else buy_state_txt.text = "ACTIVATED";

		// LBLevel pages read z1_stars and z2_stars through this reference.
		menu = this;

		if (DataController.data.splashed && DataController.data.zPos == 0) {
			mainScreen.SetActive(true);
			mainScreen.tag = "Active";
		}

		tutor.SetActive(false);
		inTutor = false;
		canThrow = true;
		z1_stars = sumZoneStars(1);
		z2_stars = sumZoneStars(2);
		z3_stars = sumZoneStars(3);
		starsStat.text = (z1_stars + z2_stars + z3_stars) + "/90";

		// e.g. z1 = 32 and z2 = 20: 52 is below 55, but 32 reaches 30, so the zone is 2.
		DataController.data.currentZone = z1_stars + z2_stars >= z3_need_stars ? 3 : z1_stars >= z2_need_stars ? 2 : 1;
	}

	void Update () {
		if (Input.GetKeyDown(KeyCode.Escape)) goBack();
		if (Input.GetKey("r")) Application.LoadLevel(Application.loadedLevel);

		timer+=Time.deltaTime;

		// swiping stays true until the release that ends the swipe and is cleared only after the
		// throw check below, so that release throws nothing.
		if (swiper.swiping) swiping = true;
		// timer counts seconds since the last throw, and only releases after ReloadDelay (0.3 s by
		// default) throw.
		if (Input.GetMouseButtonUp(0) && timer>ReloadDelay && !swiping) {
			if (canThrow) {
				if (DataController.data.splashed) {
					RaycastHit hit;
					Ray ray = UICamera.ScreenPointToRay(Input.mousePosition);
					// The tap throws only if the UI camera ray hits nothing or hits an object
					// outside layers 5 and 8.
					if (!Physics.Raycast(ray, out hit) || (hit.collider.gameObject.layer != 5 && hit.collider.gameObject.layer != 8)) {
						Ray throwRay = Camera.main.ScreenPointToRay(Input.mousePosition);
						GameObject theBullet = Instantiate(brick, throwRay.origin, Quaternion.identity) as GameObject;
						if (theBullet.GetComponent<Rigidbody>() != null) {
							theBullet.GetComponent<Rigidbody>().velocity = throwRay.direction * 25;
							// Random.Range with int arguments gives whole values from -5 to 4 on
							// each axis.
							theBullet.GetComponent<Rigidbody>().angularVelocity = new Vector3(Random.Range(-5, 5), Random.Range(-5, 5), Random.Range(-5, 5));
							timer = 0;
						}
						gameSounds.data.GetComponent<AudioSource>().PlayOneShot(gameSounds.data.woofs[Random.Range(0, gameSounds.data.woofs.Length)]);
					}
				}
			}
		}
		if (swiping)
			if (Input.GetMouseButtonUp(0))
				swiping=false;
	}

	public void ClearPrefs () {
		PlayerPrefs.DeleteAll(); PlayerPrefs.Save();
		Debug.Log("Cleared");
	}

	public void showSwipeHelp () {
		swipeHelp.SetActive(true);
		Destroy(swipeHelpIcon, 0.1f);
	}

	public void hideSwipeHelp () {
		Destroy(swipeHelp, 0.1f);
		PlayerPrefs.SetInt("showedSwipe", 1);
	}

	public void updateScreen () {
		canThrow = true;
		LBNavigate.SetActive(false);
		followUs.SetActive(false);
		// The swipe hint icon returns only after the shadow question has been answered.
		if (PlayerPrefs.GetInt("showedShadowAsk", 0) == 1) switchObj(swipeHelpIcon, true);

		// Each camera target pair selects one screen. Any Z of 300 is the level book whatever X
		// is, and throwing is switched off there.
		if (CameraMover.newX == 0 && CameraMover.newZ == 0) {
			StartCoroutine(resetActive(mainScreen));
			backButton.SetActive(false);
			followUs.SetActive(true);
		}
		else if (CameraMover.newX == -20 && CameraMover.newZ == 50) {
			StartCoroutine(resetActive(lelvels1Screen));
			backButton.SetActive(true);
		}
		else if (CameraMover.newX == 0 && CameraMover.newZ == 50) {
			StartCoroutine(resetActive(lelvels2Screen));
			backButton.SetActive(true);
		}
		else if (CameraMover.newX == 20 && CameraMover.newZ == 50) {
			StartCoroutine(resetActive(lelvels3Screen));
			backButton.SetActive(true);
		}
		else if (CameraMover.newZ == 300) {
			canThrow = false;
			LBNavigate.SetActive(true);
			switchObj(swipeHelpIcon, false);
			backButton.SetActive(true);
			StartCoroutine(resetActive(LevelsBook));
		}
		else if (CameraMover.newX == 20 && CameraMover.newZ == 0) {
			StartCoroutine(resetActive(optionsScreen));
		}
		else if (CameraMover.newX == 0 && CameraMover.newZ == -50) {
			StartCoroutine(resetActive(exitScreen));
		}
		else if (CameraMover.newX == 40 && CameraMover.newZ == 0) {
			StartCoroutine(resetActive(aboutScreen));
		}
		else if (CameraMover.newX == 20 && CameraMover.newZ == -50) {
			StartCoroutine(resetActive(langScreen));
			backButton.SetActive(true);
		}
	}

	/// <summary>
	/// Plays the page sound, waits 0.1 s, then activates the screen if it is inactive and tags it
	/// Active.
	/// </summary>
	IEnumerator resetActive (GameObject obj) {
		gameSounds.data.GetComponent<AudioSource>().PlayOneShot(gameSounds.data.wrap);
		yield return new WaitForSeconds(0.1f);
		if (!obj.activeInHierarchy) {
			obj.SetActive(true);
		}
		obj.tag = "Active";
	}

	public void hideAll () {
		foreach (GameObject obj in Screens)
		{
			obj.SetActive(false);
		}
	}

	public void LevelBookRight () {
		// The level book scrolls in steps of 15 within ±330; e.g. 315 moves to 330 and stops
		// there.
		if (CameraMover.newX < 330) CameraMover.newX += 15;
	}

	public void LevelBookLeft () {
		if (CameraMover.newX > -330) CameraMover.newX -= 15;
	}

	public void goBack () {
		if (!inTutor) {
			DataController.data.startZPos = DataController.data.zPos = DataController.data.xPos = 0;

			// newZ is cast to int, so only the targets 300, 50, 0 and -50 match a case.
			switch ((int)CameraMover.newZ) {
			case 300:
				// From the book, X picks which levels screen to return to; e.g. -135 goes to -20,
				// 90 to 0, and 120 to 20.
				if (CameraMover.newX <= -120) {
					CameraMover.newX = -20;
				}
				else if (CameraMover.newX <= 105) {
					CameraMover.newX = 0;
				}
				else {
					CameraMover.newX = 20;
				}
				CameraMover.newZ = 50;
				break;
			case 50:
				CameraMover.newX = 0;
				CameraMover.newZ = 0;
				break;
			case 0:
				// Side screens at Z 0 step 20 toward the centre, e.g. 40 to 20. From the centre,
				// back goes to the exit screen at Z -50.
				if (CameraMover.newX != 0) 
					CameraMover.newX = Mathf.Sign(CameraMover.newX) * (Mathf.Abs(CameraMover.newX) - 20);
				else
					CameraMover.newZ = -50;
				break;
			case -50:
				CameraMover.newZ = 0;
				break;
			}
		}
		else {
			tutor.SetActive(false);
			inTutor = false;
		}
		updateScreen();
	}

	public void backCam () {
		// Points the stored camera at the levels screen for the last played level's zone: below 16
		// is zone 1, below 31 zone 2, and below 46 zone 3. Higher values leave the zone and
		// position unchanged but still set startZPos.
		if (DataController.data.lastLevel < 16) {
			DataController.data.currentZone = 1;
			DataController.data.zPos = 45; DataController.data.xPos = -20;
		}
		else if (DataController.data.lastLevel < 31) {
			DataController.data.currentZone = 2;
			DataController.data.zPos = 45; DataController.data.xPos = 0;
		}
		else if (DataController.data.lastLevel < 46) {
			DataController.data.currentZone = 3;
			DataController.data.zPos = 45; DataController.data.xPos = 20;
		}
		DataController.data.startZPos = 5;
	}

	/// <summary>
	/// Sums indexes 0 to 15, 16 to 30 and 31 to 45 inclusive; any other zone number returns 0.
	/// </summary>
	public int sumZoneStars (int zone) {
		int resInt = 0;
		switch (zone) {
		case 1:
			for (int i = 0; i <= 15; i++) resInt += DataController.data.perfectLevels[i];
			break;
		case 2:
			for (int i = 16; i <= 30; i++) resInt += DataController.data.perfectLevels[i];
			break;
		case 3:
			for (int i = 31; i <= 45; i++) resInt += DataController.data.perfectLevels[i];
			break;
		}
		return resInt;
	}

	/// <summary>
	/// Also opens every zone and saves the setting.
	/// </summary>
	public void ActivePro () {
		DataController.data.proVer = true;
		DataController.data.currentZone = 3;
		DataController.data.Save();
		if (PlayerPrefs.GetString("Language") == "ru") buy_state_txt.text = "АКТИВИРОВАНО";
		else buy_state_txt.text = "ACTIVATED";
	}

	public void enableShadows () {
		DataController.data.shadow = true;
		DataController.data.Save();
		light.shadows = LightShadows.Hard;
		askShadowClose();
	}

	public void disableShadows () {
		DataController.data.shadow = false;
		DataController.data.Save();
		light.shadows = LightShadows.None;
		askShadowClose();
	}

	public void askShadowClose () {
		PlayerPrefs.SetInt("showedShadowAsk", 1);
		switchObj(swipeHelpIcon, true);
		Destroy(shadowAsk, 0.1f);
	}

	public void openEveryPlay () {
		Everyplay.Show();
	}

	public void switchObj (GameObject o, bool state) {
		// The null check covers the help objects destroyed in Awake or by the help methods.
		if (o != null) o.SetActive(state);
	}
}
