// Stand-in for the analytics SDK: prints each design event.
using System;

public static class GameAnalytics
{
	public static void DesignEvent(string eventName, float value)
	{
		Console.WriteLine("[analytics] " + eventName + " " + value);
	}
}
