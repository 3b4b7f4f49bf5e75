/*
 * Brick thrown on the menu: it removes itself after three seconds and follows the sound setting.
 * On its first hit it becomes a trigger and plays a random knock.
 */
using UnityEngine;

public class MenuBullet : MonoBehaviour {

	// Use this for initialization
	void Start () {
		Destroy(gameObject, 3);
		if (DataController.data.sound)
			GetComponent<AudioSource>().volume = 1;
		else GetComponent<AudioSource>().volume = 0;
	}
	
	void OnCollisionEnter (Collision other) {
		GetComponent<Collider>().isTrigger = true;
		GetComponent<AudioSource>().PlayOneShot(gameSounds.data.knocks[Random.Range(0, gameSounds.data.knocks.Length)]);
	}
}
