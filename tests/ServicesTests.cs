/*
 * Drives the host process through the menu row, the no-ads store, the rate prompt, restarts,
 * damaged save files, a change of account and achievements earned before sign-in. Running twice on
 * the same data folder acts as a restart, so saved state can be checked across runs.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;
using static HostProcess;

/// <summary>The menu's services, restarts and the Play Games rules, through the host as a person
/// would.</summary>
public class ServicesTests
{
	[Fact]
	public void LeaderboardButtonShowsTheReportedBestScore()
	{
		string output = Run(NewDataFolder(), Commands(RoundOfOne, "tap 128 48", "wait 0.1"));
		// Only the output after the echoed tap command is searched, so earlier log lines cannot
		// satisfy the checks.
		string board = output.Substring(output.IndexOf("> tap 128 48"));
		Assert.Contains("[play games] leaderboard LEADERBOARD_ID_PLACEHOLDER_SWEATIEST_PLATS", board);
		Assert.Contains("local-player: 1", board);
	}

	[Fact]
	public void SoundButtonMutesStopsSoundsAndIsKeptAfterARestart()
	{
		string data = NewDataFolder();
		// After muting with the button at (192, 48), starting a round plays no whistle.
		string output = Run(data, "tap 192 48", "screen", "tap 20 150");
		Assert.Contains("sound-button-off at (192, 48)", LastScreen(output));
		Assert.Contains("music muted", LastScreen(output));
		Assert.DoesNotContain("whistle", output);
		// A second run on the same folder starts muted, and tapping again turns the music back on.
		output = Run(data, "screen", "tap 192 48", "screen");
		string[] screens = Screens(output);
		Assert.Contains("sound-button-off at (192, 48)", screens[0]);
		Assert.Contains("music off", screens[0]);
		Assert.Contains("sound-button-on at (192, 48)", screens[1]);
		Assert.Contains("music playing", screens[1]);
	}

	[Fact]
	public void NoAdsPopupWorksButTheUnpaidStoreGrantsNothing()
	{
		string data = NewDataFolder();
		// Opens the popup, taps outside it at (20, 420), presses Remove Ads, then reopens it for
		// Restore Purchases at (160, 231) and once more for Close at (160, 142).
		string output = Run(data, "tap 256 48", "wait 1", "tap 20 420", "wait 0.2", "screen", "tap 160 297", "wait 0.5", "screen", "wait 1", "screen",
			"tap 256 48", "wait 1", "tap 160 231", "wait 1.5", "tap 256 48", "wait 1", "tap 160 142", "wait 1", "screen");
		string[] screens = Screens(output);
		foreach (string text in new[] { "dimmer at (160, 240)", "\"Remove Ads\" at (160, 297)", "\"Restore Purchases\" at (160, 231)", "\"Close\" at (160, 142)" }) {
			Assert.Contains(text, screens[0]);
		}
		Assert.Contains("rope idle", screens[0]);
		// The tap outside the popup neither closed it nor started a round.
		Assert.DoesNotContain("whistle", output);
		Assert.Contains("\"Working...\" at (160, 264)", screens[1]);
		Assert.DoesNotContain("Working...", screens[2]);
		Assert.Contains("[store] purchase of no.ads.jumprope failed", output);
		Assert.Contains("[store] restore found nothing", output);
		Assert.DoesNotContain("Success!", output);
		Assert.DoesNotContain("popup", screens[3]);
		Assert.DoesNotContain("dimmer", screens[3]);
		// A fresh run still offers the button because nothing was bought.
		Assert.Contains("no-ads-button at (256, 48)", LastScreen(Run(data, "screen")));
	}

	[Fact]
	public void MoreGamesOpensThePublisherPageAndRateUsAsksEveryFifthPlayUntilRated()
	{
		var commands = new List<string> { "tap 64 48" };
		for (int play = 1; play <= 10; play++) {
			commands.AddRange(LostRound);
			// Screens are taken at plays 4, 5 and 10; only the fifth shows the rate prompt, and
			// tapping Yeah there rates the game so play 10 does not ask again.
			if (play == 4 || play == 5 || play == 10) commands.Add("screen");
			if (play == 5) commands.AddRange(new[] { "tap 211 223", "wait 1" });
			commands.AddRange(new[] { "tap 160 317", "wait 1" });
		}
		string output = Run(NewDataFolder(), commands.ToArray());
		string[] screens = Screens(output);
		// More Games, tapped first, opens the publisher's store page.
		Assert.Contains("[open url] market://search?q=pub:Brinelor", output);
		Assert.DoesNotContain("rate this game", screens[0]);
		Assert.Contains("\"Would you like to rate this game?\"", screens[1]);
		Assert.Contains("[open url] market://details?id=com.brinelor.cutiepets.jumprope", output);
		Assert.DoesNotContain("rate this game", screens[2]);
	}

	[Fact]
	public void RestartKeepsBestScoreAchievementsAndProfile()
	{
		string data = NewDataFolder();
		Run(data, RoundOfOne);
		// The profile bytes from the first run are kept to show the second run leaves the file
		// unchanged.
		byte[] identity = File.ReadAllBytes(Path.Combine(data, "identity.hex"));
		string output = Run(data, Commands(RoundOfOne, "screen"));
		Assert.Contains("\"Best Score: 1\"", LastScreen(output));
		// The achievement earned in the first run is not earned a second time.
		Assert.DoesNotContain("Earned", output);
		Assert.Equal(identity, File.ReadAllBytes(Path.Combine(data, "identity.hex")));
	}

	[Fact]
	public void DamagedFilesGiveAFreshProfileOrAreReported()
	{
		string data = NewDataFolder();
		// Unreadable profile and social files are reported, a fresh profile is used, and the next
		// run loads the rewritten files without errors.
		File.WriteAllText(Path.Combine(data, "identity.hex"), "not a profile");
		File.WriteAllText(Path.Combine(data, "social.hex"), "not scores");
		string output = Run(data, Commands(RoundOfOne, "screen"));
		Assert.Contains("Identity load failed.", output);
		Assert.Contains("Social load failed.", output);
		Assert.Contains("\"Best Score: 1\"", LastScreen(output));
		Assert.DoesNotContain("load failed", Run(data, "screen"));
	}

	[Fact]
	public void AnotherAccountWipesLocalProgress()
	{
		string data = NewDataFolder();
		Run(data, RoundOfOne);
		// Signing in as another account drops the local best score and earned achievements, so
		// nothing from the first run is reported.
		string output = RunAs(data, "another-player", Commands(LostRound, "screen"));
		Assert.Contains("signed in as another-player", output);
		Assert.DoesNotContain("score 1 reported", output);
		Assert.DoesNotContain("HOPLESS", output);
		Assert.Contains("\"Best Score: 0\"", LastScreen(output));
	}

	[Fact]
	public void AchievementsEarnedBeforeSignInAreReportedAfterIt()
	{
		string data = NewDataFolder();
		var earned = new Dictionary<string, object> { { "ACHIEVEMENT_ID_PLACEHOLDER_BUNNY_HOPS", 1 } };
		var account = new Dictionary<string, object> { { "googleID", "0" } };
		// The social file is written as five maps, the first listing earned achievements and the
		// fifth the account; the achievement earned offline must be reported once the host signs
		// in.
		CyteFenFile.Save(Path.Combine(data, "social.hex"), new List<Dictionary<string, object>> { earned, new(), new(), new(), account });
		string output = Run(data, "wait 0.1");
		Assert.Contains("[play games] achievement ACHIEVEMENT_ID_PLACEHOLDER_BUNNY_HOPS at 100%", output);
	}
}
