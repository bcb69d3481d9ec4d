// Stand-in for the ads SDK: a rewarded video that reports itself watched on a later frame.
using System;
using UnityEngine;

namespace ChartboostSDK
{
	public static class Chartboost
	{
		public static event Action<string, int> didCompleteRewardedVideo;

		public static void showRewardedVideo(string location)
		{
			Console.WriteLine("[ads] rewarded video at " + location + " watched");
			Engine.Later(() => didCompleteRewardedVideo?.Invoke(location, 1));
		}
	}
}
