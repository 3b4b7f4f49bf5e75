// Stand-in for the Android share plug-in: the phone's share sheet, printed instead of shown.
using System;
using UnityEngine;

public static class AndroidSocialGate {
	public static void StartShareIntent (string caption, string message, Texture2D image, string packageNamePattern) {
		Console.WriteLine("[share] " + caption + " | " + message + " | image " + image.width + "x" + image.height + " | to " + (packageNamePattern == string.Empty ? "any app" : packageNamePattern));
	}
}
