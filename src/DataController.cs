using UnityEngine;
using System;

/// <summary>
/// Persistent singleton holding the menu's progress and settings. Save keeps the settings and the
/// stars per level in PlayerPrefs, and the kept instance loads them in Awake.
/// </summary>
public class DataController : MonoBehaviour {

	public static DataController data;

	public GameObject loading;
	[HideInInspector] public float zPos, xPos, startZPos;
	[HideInInspector] public bool splashed;
	[HideInInspector] public int lastLevel, currentZone;
	[HideInInspector] public bool sound, music, shadow, proVer;
	/// <summary>
	/// Stars (0–3) per level, indexed by the level number, as MenuController.sumZoneStars reads them.
	/// </summary>
	[HideInInspector] public int[] perfectLevels = new int[46];

	/// <summary>
	/// The first instance survives scene loads, and later copies are destroyed.
	/// </summary>
	void Awake () {
		if (data == null) {
			DontDestroyOnLoad(gameObject);
			data = this;
			sound = PlayerPrefs.GetInt("sound", 1) == 1;
			music = PlayerPrefs.GetInt("music", 1) == 1;
			shadow = PlayerPrefs.GetInt("shadow", 0) == 1;
			proVer = PlayerPrefs.GetInt("proVer", 0) == 1;
			string stars = PlayerPrefs.GetString("perfectLevels", string.Empty);
			if (stars != string.Empty) perfectLevels = Array.ConvertAll(stars.Split(','), int.Parse);
		}
		else if (data != this) {
			Destroy(gameObject);
		}
	}

	void Start () {
		// The splash has no art, so it is over once the first scene has started.
		splashed = true;
	}

	void OnLevelWasLoaded (int level) {
		loading.SetActive(false);
	}

	public void showLoading () {
		loading.SetActive(true);
	}

	public void Save () {
		PlayerPrefs.SetInt("sound", sound ? 1 : 0);
		PlayerPrefs.SetInt("music", music ? 1 : 0);
		PlayerPrefs.SetInt("shadow", shadow ? 1 : 0);
		PlayerPrefs.SetInt("proVer", proVer ? 1 : 0);
		PlayerPrefs.SetString("perfectLevels", string.Join(",", perfectLevels));
		PlayerPrefs.Save();
	}
}
