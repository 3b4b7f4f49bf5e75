// Stand-in for the 2D Toolkit plug-in (tk2d), a renderer: text meshes and clipped sprites hold their
// values, and a UI item sends its click message to its target.
using UnityEngine;

public class tk2dTextMesh : MonoBehaviour {
	public string text = string.Empty;
	public Vector3 scale = new Vector3(1, 1, 1);
	public Color color = new Color(1, 1, 1);
}

public class tk2dClippedSprite : MonoBehaviour {
	public Rect ClipRect = new Rect(0, 0, 1, 1);
}

public class tk2dUIItem : MonoBehaviour {
	public GameObject sendMessageTarget;
	public string SendMessageOnClickMethodName;

	void OnMouseUpAsButton () {
		if (sendMessageTarget != null) sendMessageTarget.SendMessage(SendMessageOnClickMethodName);
	}
}
