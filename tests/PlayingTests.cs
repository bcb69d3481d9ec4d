/*
 * Plays the game through a separate host process the way a person would, feeding it commands such
 * as tap x y, wait seconds, rope and screen, and checking its log and screen dumps. Each test gets
 * a fresh profile from NewDataFolder, Screens returns every screen dump in order and LastScreen
 * the final one. Shared sequences such as RoundOfOne and LostRound come from HostProcess through
 * Commands.
 */
using System.IO;
using System.Text.RegularExpressions;
using Xunit;
using static HostProcess;

/// <summary>A round played through the host as a person would: launch, jump, score, fall,
/// continue, round end, replay and share.</summary>
public class PlayingTests
{
	/// <summary>
	/// Parses the first capture group with the invariant culture so a decimal point reads the same
	/// under any machine locale.
	/// </summary>
	static float Number(string screen, string pattern) { return float.Parse(Regex.Match(screen, pattern).Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture); }

	[Fact]
	public void LaunchShowsScoreInstructionsAndButtonsAndSavesTheProfile()
	{
		string data = NewDataFolder();
		string output = Run(data, "screen");
		string screen = LastScreen(output);
		Assert.Contains("nine-slice-scorecontainer at (160, 413)", screen);
		Assert.Contains("\"0\" at (160, 413)", screen);
		Assert.Contains("\"Tap to Jump Rope\"", screen);
		// With all four menu buttons present they sit 64 pixels apart along y 48.
		foreach (string button in new[] { "more-games-button at (64, 48)", "leaderboard-button at (128, 48)", "sound-button-on at (192, 48)", "no-ads-button at (256, 48)" }) {
			Assert.Contains(button, screen);
		}
		Assert.DoesNotContain("popup", screen);
		Assert.Contains("music playing", screen);
		Assert.Contains("[play games] signed in as local-player", output);
		// Both the profile and the social file are written at launch, before anything is played.
		Assert.True(File.Exists(Path.Combine(data, "identity.hex")) && File.Exists(Path.Combine(data, "social.hex")));
	}

	[Fact]
	public void TapOnGroundJumpsAndStartsTheRound()
	{
		// A tap at (20, 150) lands on the ground and makes the pet jump.
		string output = Run(NewDataFolder(), "tap 20 150", "screen", "wait 0.5", "screen");
		string[] screens = Screens(output);
		Assert.Contains("[audio] whistle-start", output);
		Assert.Contains("rope spinning", screens[0]);
		// Mid-jump the pet's height is between 0.1 and 0.9.
		Assert.Matches(@"pet jump at height 0\.[1-9]", screens[0]);
		Assert.DoesNotContain("Tap to Jump Rope", screens[1]);
		Assert.DoesNotContain("-button", screens[1]);
	}

	[Fact]
	public void RopeUnderThePetScoresSpeedsUpAndWidensTheContainer()
	{
		var commands = new System.Collections.Generic.List<string> { "screen", "tap 20 150", "rope", "screen" };
		// Each of nine more rounds waits 0.9 s so the pet lands, then jumps again while the rope
		// passes, taking the score to 10.
		for (int i = 1; i < 10; i++) commands.AddRange(new[] { "wait 0.9", "tap 20 150", "rope" });
		commands.AddRange(new[] { "wait 0.5", "screen" });
		string output = Run(NewDataFolder(), commands.ToArray());
		string[] screens = Screens(output);
		Assert.Contains("[audio] swish", output);
		Assert.Contains("\"1\" at", screens[1]);
		Assert.Contains("rope spinning at speed 1.10", screens[1]);
		Assert.Contains("\"10\" at", screens[2]);
		string width = @"nine-slice-scorecontainer at \(\d+, \d+\) width (\d+)";
		// A one-digit score keeps the container at its starting width; two digits widen it.
		Assert.Equal(Number(screens[0], width), Number(screens[1], width));
		Assert.True(Number(screens[2], width) > Number(screens[1], width));
	}

	[Fact]
	public void RopeIntoTheStandingPetStopsTheRoundAndOffersAContinue()
	{
		// The rope passes without a jump, so it hits the standing pet.
		string screen = LastScreen(Run(NewDataFolder(), "tap 20 150", "wait 1", "rope", "wait 1", "screen"));
		Assert.Contains("pet flop", screen);
		Assert.Contains("rope stopped", screen);
		Assert.Contains("\"Watch a video to continue?\" at (160, 288)", screen);
		Assert.Contains("\"Yeah\" at (211, 223)", screen);
		Assert.Contains("\"Nah\" at (109, 223)", screen);
	}

	[Fact]
	public void ContinueAfterTheVideoResumesAtTheOldSpeedAndASecondHitEndsTheRound()
	{
		// The first rope is jumped and scores 1, the second hits the pet; Yeah at (211, 223) plays
		// the video, a tap clears Ready, and the next hit ends the round.
		string output = Run(NewDataFolder(), "tap 20 150", "rope", "wait 1", "rope", "wait 1", "tap 211 223", "wait 1", "screen",
			"tap 160 240", "screen", "wait 1", "rope", "wait 1", "screen");
		string[] screens = Screens(output);
		Assert.Contains("[ads] rewarded video at Continue watched", output);
		Assert.Contains("\"Ready!\" at (160, 240)", screens[0]);
		Assert.DoesNotContain("Watch a video", screens[0]);
		// The resumed round keeps the speed it had at score 1.
		Assert.Contains("rope spinning at speed 1.10, pet stand", screens[1]);
		Assert.Contains("\"Best Score: 1\"", screens[2]);
	}

	[Fact]
	public void DecliningEndsTheRoundWithBestScoreAndItsAchievements()
	{
		string output = Run(NewDataFolder(), Commands(RoundOfOne, "screen"));
		string screen = LastScreen(output);
		Assert.Contains("\"Best Score: 1\"", screen);
		Assert.Contains("\"Replay\" at (160, 317)", screen);
		Assert.Contains("\"Share Score\" at (160, 264)", screen);
		Assert.Contains("leaderboard-button at (128, 48)", screen);
		Assert.Contains("rope idle", screen);
		// The score is reported to the leaderboard, and a round of one earns the first achievement
		// but not Bunny Hops.
		Assert.Contains("[play games] score 1 reported to LEADERBOARD_ID_PLACEHOLDER_SWEATIEST_PLATS", output);
		Assert.Contains("Earned ACHIEVEMENT_ID_PLACEHOLDER_YOURE_HOPLESS !", output);
		Assert.DoesNotContain("Earned ACHIEVEMENT_ID_PLACEHOLDER_BUNNY_HOPS", output);
	}

	[Fact]
	public void ReplayBringsBackTheStartAndOnlyThenATapStartsARound()
	{
		// After a lost round a tap on the ground does nothing until Replay at (160, 317) brings
		// back the start.
		string output = Run(NewDataFolder(), Commands(LostRound, "tap 20 150", "wait 1", "screen", "tap 160 317", "wait 1", "screen", "tap 20 150", "screen"));
		string[] screens = Screens(output);
		Assert.Contains("rope idle", screens[0]);
		Assert.Contains("pet flop", screens[0]);
		Assert.Contains("\"Tap to Jump Rope\"", screens[1]);
		Assert.Contains("\"0\" at (160, 413)", screens[1]);
		Assert.DoesNotContain("Replay", screens[1]);
		Assert.Contains("rope spinning", screens[2]);
	}

	[Fact]
	public void ShareScoreSharesTheScoreAndEarnsTheShareAchievement()
	{
		// (160, 264) is the Share Score button on the round-end screen.
		string output = Run(NewDataFolder(), Commands(RoundOfOne, "tap 160 264", "wait 1"));
		Assert.Contains("[screenshot] screenshot.png", output);
		Assert.Contains("[analytics] ShareScore 1", output);
		Assert.Contains("So Sweaty! I just jumped rope 1 times!", output);
		Assert.Contains("Earned ACHIEVEMENT_ID_PLACEHOLDER_PLATYPUS !", output);
	}
}
