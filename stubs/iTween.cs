// Stand-in for the iTween plug-in: MoveTo and RotateTo move or turn the transform (local with
// "isLocal") from where it is to "position" or "rotation" over "time" seconds, easing out
// quadratically, then remove themselves.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour {

	public enum EaseType { easeOutQuad }

	bool rotate, local;
	float time, elapsed;
	Vector3 from, to;

	public static Hashtable Hash (params object[] args) {
		Hashtable hash = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2) hash[args[i]] = args[i + 1];
		return hash;
	}

	public static void MoveTo (GameObject target, Hashtable args) { Launch(target, args, false); }

	public static void RotateTo (GameObject target, Hashtable args) { Launch(target, args, true); }

	static void Launch (GameObject target, Hashtable args, bool rotate) {
		iTween tween = target.AddComponent<iTween>();
		tween.rotate = rotate;
		tween.local = args["isLocal"] is true;
		tween.time = (float) args["time"];
		tween.from = tween.Get();
		tween.to = (Vector3) args[rotate ? "rotation" : "position"];
		// Angles turn the short way round.
		if (rotate) tween.to = tween.from + new Vector3(Turn(tween.to.x - tween.from.x), Turn(tween.to.y - tween.from.y), Turn(tween.to.z - tween.from.z));
	}

	static float Turn (float degrees) { return ((degrees % 360) + 540) % 360 - 180; }

	Vector3 Get () {
		if (rotate) return local ? transform.localRotation.eulerAngles : transform.eulerAngles;
		return local ? transform.localPosition : transform.position;
	}

	void Update () {
		elapsed += Time.deltaTime;
		float k = Math.Min(1, elapsed / time);
		Vector3 v = from + (to - from) * (k * (2 - k));
		if (!rotate && local) transform.localPosition = v;
		else if (!rotate) transform.position = v;
		else if (local) transform.localRotation = Quaternion.Euler(v.x, v.y, v.z);
		else transform.eulerAngles = v;
		if (k >= 1) Destroy(this);
	}
}
