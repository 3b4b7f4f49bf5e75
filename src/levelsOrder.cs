using UnityEngine;

/// <summary>
/// The level codes in book order: page N reads levels[N - 1].
/// </summary>
public class levelsOrder : MonoBehaviour {

	public static levelsOrder data;

	public string[] levels;

	void Awake () {
		data = this;
	}
}
