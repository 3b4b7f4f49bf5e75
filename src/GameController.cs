using UnityEngine;

/// <summary>
/// The level scene's state that the camera reads; the rest of the game sets these flags.
/// </summary>
public class GameController : MonoBehaviour {

	public static GameController gc;

	public bool freeCam, canPlay, shootingStarted;

	void Awake () {
		gc = this;
	}
}
