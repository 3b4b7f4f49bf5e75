using UnityEngine;

/// <summary>
/// Reads one-finger swipes. swiping is true while the held pointer is more than minDistance pixels
/// from where it was pressed, and a release after that sets one swipe by the longer axis.
/// </summary>
public class Swiper : MonoBehaviour {

	public float minDistance = 50;
	[HideInInspector] public bool swiping, swipeLeft, swipeRight, swipeUp, swipeDown;
	Vector3 pressed;

	// Decided in LateUpdate, so every Update of the next frame sees the same swipe.
	void LateUpdate () {
		swipeLeft = swipeRight = swipeUp = swipeDown = false;
		if (Input.GetMouseButtonDown(0)) pressed = Input.mousePosition;
		Vector3 move = Input.mousePosition - pressed;
		if (Input.GetMouseButtonUp(0) && swiping) {
			// Screen y grows upwards, so a finger moving up is swipeUp.
			if (Mathf.Abs(move.x) > Mathf.Abs(move.y)) {
				swipeLeft = move.x < 0;
				swipeRight = move.x > 0;
			}
			else {
				swipeUp = move.y > 0;
				swipeDown = move.y < 0;
			}
		}
		swiping = Input.GetMouseButton(0) && move.magnitude > minDistance;
	}
}
