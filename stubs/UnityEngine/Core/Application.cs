// Stand-in for Unity's Application and Screen (750 x 1334, never online; Quit tells the host).
using System;

namespace UnityEngine
{
	public static class Application
	{
		public static int targetFrameRate;
		public static NetworkReachability internetReachability => NetworkReachability.NotReachable;

		public static void Quit() { Engine.RequestQuit(); }

		public static void OpenURL(string url) { Console.WriteLine("OpenURL " + url); }
	}

	public enum NetworkReachability { NotReachable }

	public static class Screen
	{
		public static int width => 750;
		public static int height => 1334;
		public static int sleepTimeout;
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = 1;
	}

	// Stand-in for Unity's Handheld (the phone's vibration motor, a device): logs.
	public static class Handheld
	{
		public static void Vibrate() { Debug.Log("[Handheld] Vibrate"); }
	}
}
