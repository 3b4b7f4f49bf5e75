// Stand-in for the Everyplay service: Show opens its window, printed here.
using System;

public static class Everyplay {
	public static void Show () { Console.WriteLine("[Everyplay] opened"); }
}
