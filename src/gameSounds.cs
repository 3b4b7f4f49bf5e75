using UnityEngine;

/// <summary>
/// Sounds shared by the menu and the levels, played through this object's AudioSource. Kept across
/// scene loads like LevelsData.
/// </summary>
public class gameSounds : MonoBehaviour {

	public static gameSounds data;

	public AudioClip wrap;
	public AudioClip[] knocks, woofs;

	void Awake () {
		if (data == null) {
			DontDestroyOnLoad(gameObject);
			data = this;
		}
		else if (data != this) {
			Destroy(gameObject);
		}
	}
}
