using UnityEngine;

public class LBlistButton : MonoBehaviour {

	public int level;

	void OnMouseUpAsButton () {
		// Opens the levels book at this level's page, placed as CameraMover.Arrive places lastLevel.
		CameraMover.newX = -15f * (23 - level);
		CameraMover.newZ = 300;
		MenuController.menu.updateScreen();
	}
}
