/*
 * On tap, shows loading, loads the scene named by levelCode (set by LBLevel.openLevel) and resets
 * camera positions.
 */
using UnityEngine;

public class LBstartButton : MonoBehaviour {

	[HideInInspector] public string levelCode;

	void OnMouseUpAsButton () {
		DataController.data.showLoading();
		Application.LoadLevel(levelCode);
		DataController.data.zPos = DataController.data.xPos = 0;
		DataController.data.startZPos = -300;
	}
}
