// Stand-in for the native sharing plug-in: prints what it was given.
using System;

public static class SharingHelper
{
	public static void Share(string title, string text, string url, bool withScreenshot)
	{
		Console.WriteLine("[share] " + title + ": " + text + " " + url + (withScreenshot ? " +screenshot" : ""));
	}
}
