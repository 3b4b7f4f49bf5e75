using UnityEngine;
using System.Collections.Generic;

public class CameraMover : MonoBehaviour {

	/// <summary>
	/// Dead zone around each target: an axis is only rewritten while it is more than 0.00095 units
	/// from newX, newY or newZ, so the camera settles instead of creeping.
	/// </summary>
	static float deadZone = 0.00095f;

	public float smoothTimeZoom;

	public static float newZ;
	public static float newY;
	public static float newX;


	public bool inMenu;

	public bool arrived = false;

	public List<Vector3> coordinates;
	private float newZPos;
	private float newXPos;

	private float newYPos;
	
	private float zVelocity;
	private float xVelocity;
	
	private float yVelocity;

	public static Swiper swiper;

	//for game rotation
	private Vector3 orbitTarget = new Vector3(0.0f, 0.0f, 18.0f);
	
	private float distance = 18.0f;
	
	private float x;
	private float y;

	Vector3 tempPos;

	void Start() {
		newZ = DataController.data.zPos;
		newX = DataController.data.xPos;
		swiper = GetComponent("Swiper") as Swiper;
		//for game rotation
		var angles = transform.eulerAngles;
		x = angles.y;
		y = angles.x;
	}
	
	void Update () {
		//if in the menu follow the below code
		if (inMenu) {
			//movement at and around a certain level. horizontal and vertical.
				if (Input.touchCount == 1) {
					Touch touch = Input.touches[0]; 
					Vector3 pos = transform.position; 
					
					switch (touch.phase) { 
						case TouchPhase.Began:
							tempPos = transform.position;
						break; 
						case TouchPhase.Moved: 
							x = touch.deltaPosition.x * .003f;
							
							y = touch.deltaPosition.y * .0015f;
							
							// A vertical drag moves the camera along z, not y.
							pos.x -= x;
							pos.z -= y;
							transform.position = pos;
						break; 
					} 
				}
			
			//smooth zoom
			newZPos = Mathf.SmoothDamp(transform.position.z, newZ, ref zVelocity, smoothTimeZoom);
			if (transform.position.z < newZ-deadZone || transform.position.z > newZ+deadZone) {
				transform.position = new Vector3(transform.position.x, transform.position.y, newZPos);
			}
			//smooth x movement
			newXPos = Mathf.SmoothDamp(transform.position.x, newX, ref xVelocity, smoothTimeZoom);
			if (transform.position.x < newX-deadZone || transform.position.x > newX+deadZone) {
				transform.position = new Vector3(newXPos, transform.position.y, transform.position.z);
			}
			//smooth y movement
			newYPos = Mathf.SmoothDamp(transform.position.y, newY, ref yVelocity, smoothTimeZoom);
			if (transform.position.y < newY-deadZone || transform.position.y > newY+deadZone) {
				transform.position = new Vector3(transform.position.x, newYPos, transform.position.z);
			}
			if (swiper.swipeLeft || swiper.swipeRight || swiper.swipeUp || swiper.swipeDown) {
				if (MenuController.menu.canThrow) {
					if (swiper.swipeLeft) {
						tempPos = new Vector3(newX+20, newY, newZ);
					}
					if (swiper.swipeRight) {
						tempPos = new Vector3(newX-20, newY, newZ);
					}
					if (swiper.swipeUp) {
						tempPos = new Vector3(newX, newY, newZ-50);
						// Swiping up from z 50 targets the origin instead of z 0.
						if (newZ == 50) {
							tempPos = Vector3.zero;
						}
					}
					if (swiper.swipeDown) {	
						tempPos = new Vector3(newX, newY, newZ+50);
					}

					// A swipe only takes effect if the new position matches an entry in
					// coordinates. Only x and z are taken, so newY is left as it was.
					if (coordinates.Contains(tempPos)) {
					//checks to see if we can move to the new level based off of coordinates.
						newX = tempPos.x;
						newZ = tempPos.z;
						//updates the screen to show locked/unlocked levels
						MenuController.menu.updateScreen();
					}
				}
			}
			//for movement at the top only. with the correct controls.
			if (swiper.swipeLeft || swiper.swipeRight || swiper.swipeUp) {
				// Top row at z 300: swipes step x by 15 within ±330. Starting from 0, 22 left
				// swipes reach 330.
				if (newZ == 300) {
					if (swiper.swipeLeft && newX < 330) {
						newX += 15;
					}
					if (swiper.swipeRight && newX > -330) {
						newX -= 15;
					}
				}
			}


			//discovering a new level
			if (DataController.data.splashed && !arrived) {
				//start of a cool animation
				Arrive();
			}
			
			//this is the function that is called at the start of a level. relative position to top
		} else if (!arrived) {
			ArriveTop();
		}
	}

	void LateUpdate () {
		//if we are in the game, follow this code.
		if (!inMenu && GameController.gc.freeCam && GameController.gc.canPlay && GameController.gc.shootingStarted) {
			if (Input.touchCount == 1) {
				if (Input.GetTouch(0).phase == TouchPhase.Moved) {
					// Each pixel dragged turns 0.35 degrees of yaw and 0.15 degrees of pitch.
					x += Input.GetTouch(0).deltaPosition.x * 175 * 0.002f;
					y -= Input.GetTouch(0).deltaPosition.y * 75 * 0.002f;
				}
			}   
			y = ClampAngle(y, -30, 80);
			var rotation = Quaternion.Euler(y, x, 0);
			// Orbits orbitTarget at radius distance. With no rotation the camera sits at
			// the origin.
			var position = rotation * new Vector3(0.0f, 0.0f, -distance) + orbitTarget;
			transform.position = position;
			transform.rotation = rotation;
		}

	}

	//this is the function that is called at the start of a level. relative position to top
	public void ArriveTop() {
		transform.position = new Vector3(0, 20, 18);
		// Keep the current rotation so the camera can start looking straight down and ease back to
		// it.
		Quaternion tempToRotation = transform.localRotation;
		transform.eulerAngles = new Vector3(90, 0, 0);
		
		iTween.MoveTo(gameObject, iTween.Hash("position", Vector3.zero, "isLocal", true, "time", 0.75f, "easeType", iTween.EaseType.easeOutQuad));
		iTween.RotateTo(gameObject, iTween.Hash("rotation", tempToRotation.eulerAngles, "isLocal", true, "time", 0.75f, "easeType", iTween.EaseType.easeOutQuad));
		arrived = true;
		gameSounds.data.GetComponent<AudioSource>().PlayOneShot(gameSounds.data.wrap);
	}
	
	//function that moves the camera at the start of a level.
	public void Arrive() {
		float xFix = 0;
		if (DataController.data.startZPos == 300) {
			// Offsets the start x by 15 per level below 23. lastLevel 20 gives xFix -45, and
			// lastLevel 23 gives 0.
			xFix = -15f * (23f - DataController.data.lastLevel);
		}
		transform.position = new Vector3(xFix, 0, DataController.data.startZPos);
		iTween.MoveTo(gameObject, iTween.Hash("position", new Vector3(DataController.data.xPos, newY, DataController.data.zPos), "isLocal", true, "time", 0.75f, "easeType", iTween.EaseType.easeOutQuad));
		// Set before the next frame so Update does not restart the tween every frame.
		arrived = true;
		//if in the menu go through this formula
		if (inMenu) {
			MenuController.menu.updateScreen();
		} else { //if we are in the game go through this formula
			gameSounds.data.GetComponent<AudioSource>().PlayOneShot(gameSounds.data.wrap);
		}
	}

	//for game rotation angle clamping
	static float ClampAngle (float angle, float min, float max) { 
		if (angle < -360)
			angle += 360;
		if (angle > 360)
			angle -= 360;
		return Mathf.Clamp (angle, min, max);
	}
}
