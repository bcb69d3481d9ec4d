/*
 * Exercises the game's library code directly inside one in-process scene: UI element factories,
 * transitions, text fitting, the scroll view, progress bars, localized strings, the event bus, the
 * saved-file format, the player identity, the Play Games helpers and a few gameplay components.
 * Tests advance simulated time with Engine.Frame or Engine.RunSeconds and destroy what they
 * create, so later tests see the scene as they left it. Log text captured by Scene.Capture or
 * Scene.Run is matched against lines written by the store, Play Games and the level loader.
 * Because the scene is shared, tests that swap the data folder, string table or store answer put
 * them back in finally blocks.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using CutiePetsJumpRope;
using GooglePlayGames;
using UnityEngine;
using Xunit;

/// <summary>The calls made for other code, and the paid store, in the one in-process scene.</summary>
public class LibraryTests
{
	/// <summary>
	/// xUnit builds a new instance for every fact, so each test passes through Scene.Ensure before
	/// it touches any engine object.
	/// </summary>
	public LibraryTests() { Scene.Ensure(); }

	/// <summary>
	/// Advances simulated time by the given seconds so timed transitions and waits can finish.
	/// </summary>
	static void Frames(float seconds) { Engine.RunSeconds(seconds); }

	/// <summary>
	/// The extra frame is needed because Unity's Object.Destroy only takes effect at the end of a
	/// frame; without it the destroyed objects would still be in the scene when the next test
	/// starts.
	/// </summary>
	static void Gone(params Object[] objects) { foreach (var o in objects) Object.Destroy(o); Engine.Frame(); }

	[Fact]
	public void PaidNoAdsIsStoredRebuildsTheRowAndShowsSuccess()
	{
		// Makes the store report the next purchase as paid; the finally block turns this off so a
		// failed assertion cannot leave later tests buying for free.
		InAppPurchaseHelper.AnswerPaidForTest(true);
		try {
			// (256, 48) is the no-ads button in the launch row and (160, 297) is the popup's
			// Remove Ads button; the waits let the popup open and the purchase finish.
			string output = Scene.Run("tap 256 48", "wait 1", "tap 160 297", "wait 1.3");
			Assert.Contains("[store] purchase of no.ads.jumprope paid", output);
			Assert.Contains("\"Success!\"", Host.Screen());
		} finally {
			InAppPurchaseHelper.AnswerPaidForTest(false);
		}
		// Two seconds let the success message go away and the button row be rebuilt.
		Frames(2);
		string screen = Host.Screen();
		Assert.DoesNotContain("Success!", screen);
		Assert.DoesNotContain("no-ads-button", screen);
		// With the no-ads button gone, the three remaining buttons spread out to 80, 160 and 240
		// instead of 64, 128 and 192.
		Assert.Contains("more-games-button at (80, 48)", screen);
		Assert.Contains("leaderboard-button at (160, 48)", screen);
		Assert.Contains("sound-button-on at (240, 48)", screen);
		Assert.True(Game.DidBuyNoAds());

		// A separate host process on the same data folder proves the purchase was written to disk:
		// a round is lost, the first screen shows the continue offer, and tapping Yeah at (211,
		// 223) goes straight to Ready with no ads line in the log.
		string next = HostProcess.Run(Application.persistentDataPath, "tap 20 150", "wait 1", "rope", "wait 1", "screen", "tap 211 223", "wait 1", "screen");
		Assert.Contains("\"Continue?\"", HostProcess.Screens(next)[0]);
		Assert.Contains("\"Ready!\" at (160, 240)", HostProcess.Screens(next)[1]);
		Assert.DoesNotContain("[ads]", next);
	}

	[Fact]
	public void FactoriesMakeEachKindOfElement()
	{
		// Arguments are the normal and pressed textures, x and y position, then depth; the element
		// takes its name from the first texture without the extension.
		UIElement sprite = UI.Create("button.png", "button-depressed.png", 0.5f, 0.5f, 0f);
		UIElement nineSlice = UI.CreateRect("nine-slice-squircle.png", "nine-slice-squircle.png", 0.5f, 0.5f, 300f, 200f, 0f);
		UIElement text = UI.CreateText("Close", 0.5f, 0.5f, 0f);
		UIElement button = UI.CreateButton("Close", "button.png", "button-depressed.png", 0.5f, 0.5f, 0f);
		// The pressed texture for the off state comes last, after position and depth.
		UIElement toggle = UI.CreateToggle("sound-button-on.png", "sound-button-on-depressed.png", "sound-button-off.png", 0.5f, 0.5f, 0f, "sound-button-off-depressed.png");
		UIElement container = UI.CreateContainer(0.5f, 0.5f, 0f);
		// A dimmer created at depth 10 is expected at local z 0.1.
		GameObject dimmer = UI.CreateDimmer(10f);
		GameObject focus = UI.CreateFocusDimmer(5f);
		// One frame lets the new objects finish setting up before their state is checked.
		Engine.Frame();

		Assert.Equal("button", sprite.name);
		Assert.NotNull(sprite.GetComponent<MeshCollider>());
		Assert.Equal(new Vector2(0.5f, 0.5f), sprite.GetPosition());
		Assert.True(nineSlice.isNineSlice);
		Assert.Equal(300f, nineSlice.nineSliceTexelWidth);
		Assert.True(text.isText);
		Assert.Equal("Close", text.GetComponent<TextMesh>().text);
		Assert.Equal("Close", button.label.text);
		Assert.Equal(button.transform, button.label.transform.parent);
		// One click turns the toggle on and swaps its name to the off texture.
		toggle.MouseUpAsButton();
		Assert.True(toggle.GetToggleState());
		Assert.Equal("sound-button-off", toggle.name);
		// A container stays hidden, draws nothing and has no collider, so it cannot take taps.
		Assert.True(container.hidden);
		Assert.False(container.renderer.enabled);
		Assert.Null(container.GetComponent<MeshCollider>());
		// Creating a dimmer records it as the active one.
		Assert.Same(dimmer, UI.activeDimmer);
		Assert.NotNull(dimmer.GetComponent<Animation>());
		Assert.Equal(0.1f, dimmer.transform.localPosition.z, 4);
		Assert.Null(focus.GetComponent<Collider>());
		Assert.Equal(4f, focus.transform.localScale.x);
		Gone(sprite.gameObject, nineSlice.gameObject, text.gameObject, button.gameObject, toggle.gameObject, container.gameObject, dimmer, focus);
	}

	[Fact]
	public void TransitionsReachTheirTargetsAndCallTheirCompletion()
	{
		UIElement sprite = UI.Create("button.png", "button-depressed.png", 0.5f, 0.5f, 0f);
		UIElement nineSlice = UI.CreateRect("nine-slice-squircle.png", "nine-slice-squircle.png", 0.5f, 0.5f, 200f, 200f, 0f);
		var done = new List<string>();
		// The move, scale and resize all last 0.3 s and run at the same time on two elements.
		sprite.TransitionTo(0.3f, new Vector2(0.2f, 0.7f), 5f, Easing.Quintic.easeInOut, s => done.Add("moved"));
		sprite.ScaleTo(0.3f, 2f, null, s => done.Add("scaled"));
		nineSlice.SizeTo(0.3f, new Vector2(400f, 250f), Easing.Quintic.easeInOut, s => done.Add("sized"));
		// At 0.15 s, halfway through, no callback has fired, and the eased x lies strictly between
		// the start at 0.5 and the target at 0.2.
		Frames(0.15f);
		Assert.Empty(done);
		Assert.InRange(sprite.GetPosition().x, 0.21f, 0.49f);
		// After another 0.3 s all three have ended; the callbacks may fire in any order within a
		// frame, so they are sorted before comparing.
		Frames(0.3f);
		Assert.Equal(new[] { "moved", "scaled", "sized" }, done.OrderBy(d => d));
		Assert.Equal(0.2f, sprite.GetPosition().x, 4);
		Assert.Equal(0.7f, sprite.GetPosition().y, 4);
		// The target depth is applied when the move completes.
		Assert.Equal(5f, sprite.GetDepth());
		Assert.Equal(2f, sprite.scale);
		Assert.Equal(400f, nineSlice.nineSliceTexelWidth);
		Assert.Equal(250f, nineSlice.nineSliceTexelHeight);

		// A move cut short by a newer one neither sets its depth nor calls back.
		sprite.TransitionTo(0.3f, new Vector2(0.5f, 0.5f), 9f, null, s => done.Add("cut short"));
		Frames(0.1f);
		// This newer, shorter move replaces the 0.3 s move after only 0.1 s; 0.4 s later it has
		// finished.
		sprite.TransitionTo(0.1f, new Vector2(0.3f, 0.3f));
		Frames(0.4f);
		Assert.DoesNotContain("cut short", done);
		Assert.NotEqual(9f, sprite.GetDepth());
		// SizeTo on an element that is not a nine-slice only logs an error; Vector2.Lerp of two
		// default vectors just supplies a zero size.
		Assert.Contains("Size To only works for 9 slices", Scene.Capture(() => sprite.SizeTo(0.3f, Vector2.Lerp(default, default, 0))));
		Gone(sprite.gameObject, nineSlice.gameObject);
	}

	[Fact]
	public void FitTextInsideShrinksOrWrapsBelowTheMinimum()
	{
		UIElement box = UI.Create("button-yesno.png", "button-yesno.png", 0.5f, 0.5f, 0f);
		UIElement shrunk = UI.CreateText("Watch a video to continue?", 0.5f, 0.5f, 0f);
		shrunk.scale = 1f;
		// With a floor of 0.2 the text fits by shrinking on one line; with 0.9 shrinking alone
		// cannot fit it, so it is wrapped onto more lines instead.
		shrunk.FitTextInside(box, 0f, 0.2f, true);
		UIElement wrapped = UI.CreateText("Watch a video to continue?", 0.5f, 0.5f, 0f);
		wrapped.scale = 1f;
		wrapped.FitTextInside(box, 0f, 0.9f, true);

		Assert.InRange(shrunk.localizationScale, 0.01f, 0.99f);
		Assert.DoesNotContain("\n", shrunk.text);
		// Half a unit of slack absorbs rounding in the measured widths.
		Assert.True(shrunk.GetScreenRect().width <= box.GetScreenRect().width + 0.5f);
		Assert.Contains("\n", wrapped.text);
		Assert.True(wrapped.GetScreenRect().width <= box.GetScreenRect().width + 0.5f);
		Gone(box.gameObject, shrunk.gameObject, wrapped.gameObject);
	}

	[Fact]
	public void ScrollViewScrollsByDragAndByPosition()
	{
		UIElement frame = UI.Create("popup.png", "popup.png", 0.5f, 0.5f, -80f);
		UIElement view = UI.CreateScrollView(frame);
		for (int i = 0; i < 6; i++) {
			UIElement item = UI.Create("button.png", "button.png", 0.5f, 0.5f, 0f);
			item.SetParent(view);
			// Items are set at y 1, 0.5, 0, -0.5, -1 and -1.5, so the content is taller than the
			// frame and has room to scroll.
			item.SetFixedPosition(0f, 1f - i * 0.5f);
		}
		// Scroll bounds are worked out from the children, so this runs only after all six items
		// are added.
		view.CalculateScrollBounds();
		// The view draws through its own child camera into a texture twice the frame's width, and
		// its culling mask holds only bit 31, so that camera sees only objects on layer 31.
		Camera camera = view.transform.Cast<Transform>().Select(t => t.GetComponent<Camera>()).First(c => c != null);
		Assert.Equal((int)frame.width * 2, camera.targetTexture.width);
		Assert.Equal(1 << 31, camera.cullingMask);

		Transform content = view.GetContainer().transform;
		// Position 0 is the top and 1 the far end; scrolling to the end lifts the content by more
		// than half a unit.
		view.SetScrollPosition(0f);
		Assert.Equal(0f, view.GetScrollPosition(), 3);
		float top = content.localPosition.y;
		view.SetScrollPosition(1f);
		Assert.Equal(1f, view.GetScrollPosition(), 3);
		Assert.True(content.localPosition.y > top + 0.5f);

		view.SetScrollPosition(0.5f);
		float before = content.position.y;
		// Dragging 30 pixels from y 240 to 270 should lift the content by 30 × 2 / 480 = 0.125
		// world units.
		Engine.Press(160, 240);
		Engine.Frame();
		Engine.Move(160, 270);
		Engine.Frame();
		Assert.Equal(before + 30 * 2f / 480, content.position.y, 3);
		Engine.Release();
		// A second after release lets any drag motion settle before the next check.
		Frames(1);

		// Later taps with no drag, off the list and on it, leave it where it is.
		float settled = content.position.y;
		// y 20 is off the list and y 200 is on it; each is a brief press and release with no
		// movement.
		foreach (float y in new[] { 20f, 200f }) {
			Engine.Press(160, y);
			Frames(0.05f);
			Engine.Release();
			Frames(1);
		}
		Assert.Equal(settled, content.position.y, 3);
		Gone(frame.gameObject, view.gameObject);
	}

	[Fact]
	public void ProgressBarEasesTowardItsTarget()
	{
		// The asserted values match a bar that starts at 0 and moves a quarter of the remaining
		// distance per call toward a target held within 0 to 1: 0 + 1 × 0.25 = 0.25, then 0.25 +
		// 0.75 × 0.25 = 0.4375, then with -3 held at 0, 0.4375 × 0.75 = 0.328125.
		ProgressBarDelegate bar = UI.CreateProgressBar(null, 0.25f, 0.75f, 0.5f, new Color32(0, 255, 0, 255));
		Assert.Equal(0.25f, bar(1f));
		Assert.Equal(0.4375f, bar(1f));
		Assert.Equal(0.328125f, bar(-3f));
	}

	[Fact]
	public void LocalStringsFallBackToEnglishAndFontUpdateReloadsTheScene()
	{
		// A small string table: hello exists in French and English, bye only in English.
		UI.strings = new Hashtable {
			{ "hello", new Hashtable { { "fr", new Hashtable { { "text", "Bonjour" } } }, { "en", new Hashtable { { "text", "Hello" } } } } },
			{ "bye", new Hashtable { { "en", new Hashtable { { "text", "Bye" } } } } },
		};
		try {
			// The scene's language is French, so hello comes back in French, bye falls back to
			// English and an unknown key gives null.
			Assert.Equal("fr", Game.GetLanguageCode());
			Assert.Equal("Bonjour", UI.LocalStringData("hello")["text"]);
			Assert.Equal("Bye", UI.LocalStringData("bye")["text"]);
			Assert.Null(UI.LocalStringData("missing"));
			// CreateText treats its label as a string key and shows the localized text.
			UIElement text = UI.CreateText("hello", 0.5f, 0.5f, 0f);
			Assert.Equal("Bonjour", text.text);
			Gone(text.gameObject);
		} finally {
			// Cleared so no later test reads this table.
			UI.strings = null;
		}
		// Updating the font texture reloads level 1, which shows up as a loader log line.
		Assert.Contains("[load level] 1", Scene.Capture(() => UI.UpdateFontTexture()));
	}

	[Fact]
	public void EventsReachTheirListenersUntilCleared()
	{
		int value = 0, plain = 0, keyed = 0;
		object owner = new object();
		Events.Listen<int>("test-value", v => value = v);
		Events.Listen("test-plain", () => plain++);
		Events.Listen("test-keyed", owner, () => keyed++);
		Events.Broadcast("test-value", 7);
		// A broadcast without a value leaves the int listener untouched, while the no-argument
		// listener runs both with and without a value, which gives the expected (7, 2, 1).
		Events.Broadcast("test-value");
		Events.Broadcast("test-plain");
		Events.Broadcast("test-plain", 3);
		Events.Broadcast("test-keyed");
		Assert.Equal((7, 2, 1), (value, plain, keyed));
		// Sending a string to an int listener is reported as a type mismatch.
		Assert.Contains("Listener doesn't match broadcast type", Scene.Capture(() => Events.Broadcast("test-value", "seven")));

		// Clearing by owner removes the keyed listener and clearing by name removes the plain one;
		// only the int listener still reacts, so value becomes 9 and the counts stay put.
		Events.Clear(owner);
		Events.Clear("test-plain");
		Events.Broadcast("test-keyed");
		Events.Broadcast("test-plain");
		Events.Broadcast("test-value", 9);
		Assert.Equal((9, 2, 1), (value, plain, keyed));
	}

	[Fact]
	public void CyteFenFileSavesAndLoadsMapsAndText()
	{
		string folder = HostProcess.NewDataFolder();
		string file = Path.Combine(folder, "maps.hex");
		// Covers an int, a bool, a string, a null value and an empty map.
		var maps = new List<Dictionary<string, object>> { new() { { "n", 3 }, { "b", true }, { "s", "plat" }, { "z", null } }, new() };
		CyteFenFile.Save(file, maps);
		var loaded = CyteFenFile.Load(file);
		Assert.Equal(maps, loaded);
		// Whole numbers come back as int, not as a wider numeric type.
		Assert.IsType<int>(loaded[0]["n"]);
		CyteFenFile.Save(Path.Combine(folder, "note.txt"), "hello");
		Assert.Equal("hello", CyteFenFile.LoadText(Path.Combine(folder, "note.txt")));
		// A missing file gives null rather than an exception.
		Assert.Null(CyteFenFile.Load(Path.Combine(folder, "missing.hex")));
		Assert.Null(CyteFenFile.LoadText(Path.Combine(folder, "missing.txt")));
	}

	[Fact]
	public void IdentityKeepsItsValuesAcrossAReload()
	{
		// Identity reads and writes under Game.persistentDataPath, so the test points it at a
		// fresh folder and restores the scene's folder in finally.
		string scenePath = Game.persistentDataPath;
		Game.persistentDataPath = HostProcess.NewDataFolder();
		try {
			var identity = new Identity();
			// The id must survive a reload even when its bytes are no valid UTF-16.
			while (Encoding.Unicode.GetBytes(Encoding.Unicode.GetString(identity.GetGUIDBytes())).SequenceEqual(identity.GetGUIDBytes())) {
				// Deleting the saved file before each retry forces a newly generated id instead of
				// reloading the previous one.
				File.Delete(Path.Combine(Game.persistentDataPath, "identity.hex"));
				identity = new Identity();
			}
			Assert.True(identity.isNew);
			// A new profile starts with 500 points, 10 gems and level 1, and needs 4 progress to
			// reach the next level.
			Assert.Equal((500, 10, 1, 4), (identity.GetPoints(), identity.GetGems(), identity.GetLevel(), identity.GetProgressToNextLevel()));
			// Two level-ups take level 1 to level 3, where 108 progress is needed.
			identity.LevelUp();
			identity.LevelUp();
			Assert.Equal(108, identity.GetProgressToNextLevel());
			identity.SetPoints(650);
			identity.SetGems(3);
			identity.SetProgress(40);
			// Only the numeric values are saved explicitly; the reload below expects the later
			// settings to be kept without another SaveIfNeeded call.
			identity.SaveIfNeeded();
			identity.SetName("Plat");
			identity.SetLanguage("ja");
			identity.SetHasRated(true);
			identity.SetShouldAlwaysNotify(true);
			identity.SetDidRequestNotificationPermission(true);
			identity.SetMusicSetting(false);

			var again = new Identity();
			Assert.False(again.isNew);
			Assert.Equal(identity.GetGUID(), again.GetGUID());
			Assert.Equal((650, 3, 3, 40, 108), (again.GetPoints(), again.GetGems(), again.GetLevel(), again.GetProgress(), again.GetProgressToNextLevel()));
			Assert.Equal(("Plat", "ja"), (again.GetName(), again.GetLanguage()));
			Assert.True(again.GetHasRated() && again.GetShouldAlwaysNotify() && again.GetDidRequestNotificationPermission());
			Assert.False(again.GetMusicSetting());
			// Sound effects were never changed, so they keep their default of on.
			Assert.True(again.GetSFXSetting());

			// Writes an id stored as a UTF-16 string of the GUID's bytes under "u"; loading it
			// must give back the same GUID text.
			var older = new System.Guid("01234567-89ab-4def-8123-456789abcdef");
			CyteFenFile.Save(Path.Combine(Game.persistentDataPath, "identity.hex"), new List<Dictionary<string, object>> { new() { { "u", Encoding.Unicode.GetString(older.ToByteArray()) } } });
			Assert.Equal(older.ToString(), new Identity().GetGUID());
		} finally {
			Game.persistentDataPath = scenePath;
		}
	}

	[Fact]
	public void SocialHelperKeepsTheBetterScoreAndData()
	{
		// By default the higher score is kept (5 over 3); in Lowest mode the lower one is (5 over
		// 8, then 2 over 5).
		SocialHelper.LogScore("test-high", 5);
		SocialHelper.LogScore("test-high", 3);
		SocialHelper.LogScore("test-low", 5, AchievementMode.Lowest);
		SocialHelper.LogScore("test-low", 8, AchievementMode.Lowest);
		Assert.Equal((5, 5), (SocialHelper.GetHighscore("test-high"), SocialHelper.GetHighscore("test-low")));
		SocialHelper.LogScore("test-low", 2, AchievementMode.Lowest);
		Assert.Equal(2, SocialHelper.GetHighscore("test-low"));

		// Each mode gets 4 then 2: Increment adds them to 6, Highest keeps 4 and Lowest keeps 2.
		foreach (var mode in new[] { AchievementMode.Increment, AchievementMode.Highest, AchievementMode.Lowest }) {
			SocialHelper.TrackAchievementData("test-" + mode, 4, mode);
			SocialHelper.TrackAchievementData("test-" + mode, 2, mode);
		}
		Assert.Equal(6, SocialHelper.GetAchievementData("test-Increment"));
		Assert.Equal(4, SocialHelper.GetAchievementData("test-Highest"));
		Assert.Equal(2, SocialHelper.GetAchievementData("test-Lowest"));
	}

	[Fact]
	public void AchievementsAreEarnedOnceAtTheirThresholdAndReportedWhenSignedIn()
	{
		SocialHelper.SetAchievementData("test-earn-data", 4);
		// With data at 4, a threshold of 5 is not reached, and in Lowest mode a threshold of 3 is
		// not reached either.
		Assert.False(SocialHelper.ConditionallyEarnAchievement("test-earn", "test-earn-data", 5));
		Assert.False(SocialHelper.ConditionallyEarnAchievement("test-earn", "test-earn-data", 3, AchievementMode.Lowest));
		string output = Scene.Capture(() => {
			Assert.True(SocialHelper.ConditionallyEarnAchievement("test-earn", "test-earn-data", 4));
			// Earning an achievement that is already earned returns false.
			Assert.False(SocialHelper.EarnAchievement("test-earn"));
			// A frame lets the unlock reach Play Games before the achievements screen is listed.
			Frames(0.1f);
			SocialHelper.ShowAchievementsUI();
		});
		Assert.Contains("[play games] achievement test-earn at 100%", output);
		Assert.Contains("[play games]   test-earn: unlocked", output);
		Assert.Contains("test-earn", SocialHelper.GetAchievements());
	}

	[Fact]
	public void SyncSendsOnlyTheMissingStepsAndTakesTheServiceState()
	{
		// On the service, test-ahead has 4 steps, test-behind 7, and test-unlocked is fully
		// unlocked.
		PlayGamesPlatform.Instance.IncrementAchievement("test-ahead", 4, null);
		PlayGamesPlatform.Instance.IncrementAchievement("test-behind", 7, null);
		PlayGamesPlatform.Instance.ReportProgress("test-unlocked", 100, null);
		// Locally test-ahead is ahead at 7 and test-behind is behind at 5, so sync sends the
		// missing 3 steps for one and raises the local value to 7 for the other.
		SocialHelper.SetAchievementData("test-ahead-data", 7);
		SocialHelper.SetAchievementData("test-behind-data", 5);
		var list = new[] { "test-ahead", "test-behind", "test-unlocked", "test-unknown" }.Select(id => new CutieAchievement(
			new Hashtable { { "gpgsID", id }, { "data", id + "-data" }, { "threshold", 20f }, { "mode", "Highest" }, { "increment", true } }, id)).ToList();
		string output = Scene.Capture(() => { SocialHelper.SyncAchievements(list); Frames(0.1f); });
		Assert.Contains("[play games] achievement test-ahead incremented by 3 to 7", output);
		Assert.Equal(7, SocialHelper.GetAchievementData("test-behind-data"));
		// The unlocked achievement is marked earned and its local data is set to its threshold of
		// 20; the id unknown to the service stays unearned.
		Assert.True(list[2].earned);
		Assert.Equal(20, SocialHelper.GetAchievementData("test-unlocked-data"));
		Assert.False(list[3].earned);
	}

	[Fact]
	public void AFreshProfileKeepsItsProgressAtTheFirstSignIn()
	{
		string scenePath = Game.persistentDataPath;
		// The current helper and data folder are saved so the finally block can put the scene
		// back.
		SocialHelper scene = SocialHelper.instance;
		Game.persistentDataPath = HostProcess.NewDataFolder();
		try {
			SocialHelper.instance = new SocialHelper();
			// Progress recorded before the first sign-in; syncing an empty list must not wipe it.
			SocialHelper.SetAchievementData("test-offline", 4);
			SocialHelper.SyncAchievements(new List<CutieAchievement>());
			Assert.Equal(4, SocialHelper.GetAchievementData("test-offline"));
		} finally {
			SocialHelper.instance = scene;
			Game.persistentDataPath = scenePath;
		}
	}

	[Fact]
	public void AchievementEarnerReadsTheSocialTableAndEarnsByNameAndData()
	{
		Assert.Equal(GPGSIDs.leaderboard_sweatiest_plats, AchievementEarner.GetLeaderboardId("jumps"));
		// An unknown leaderboard key gives an empty string.
		Assert.Equal(string.Empty, AchievementEarner.GetLeaderboardId("nope"));
		var all = AchievementEarner.GetAchievements();
		// The social table holds six achievements, each named by its Play Games id.
		Assert.Equal(6, all.Count);
		Assert.All(all, a => Assert.Equal(a.achievementName, a.gpgsID));
		CutieAchievement Named(string id) { return all.Single(a => a.achievementName == id); }

		// 10 jumps is enough for Bunny Hops but not Schoolyard Champion; 25 is enough for it.
		SocialHelper.SetAchievementData("jumps", 10);
		string output = Scene.Capture(() => AchievementEarner.EarnAllAchievementsOfType("jumps"));
		Assert.Contains("Earned " + GPGSIDs.achievement_bunny_hops + " !", output);
		Assert.False(Named(GPGSIDs.achievement_schoolyard_champion).earned);
		SocialHelper.SetAchievementData("jumps", 25);
		AchievementEarner.EarnAchievement(GPGSIDs.achievement_schoolyard_champion);
		Assert.True(Named(GPGSIDs.achievement_schoolyard_champion).earned);
		SocialHelper.SetAchievementData("share", 1);
		// EarnAchievements checks every achievement against its data, which earns the share
		// achievement once share is 1.
		AchievementEarner.EarnAchievements();
		Assert.True(Named(GPGSIDs.achievement_platypus_platypus_platypus).earned);

		int plays = SocialHelper.GetAchievementData("plays");
		// The increment is added to the local data and sent as the same number of steps to Play
		// Games.
		output = Scene.Capture(() => { AchievementEarner.TrackAchievementIncrements("plays", 2); Frames(0.1f); });
		Assert.Equal(plays + 2, SocialHelper.GetAchievementData("plays"));
		Assert.Contains("achievement " + GPGSIDs.achievement_jump_rope_pro + " incremented by 2", output);
	}

	[Fact]
	public void PlayerSpritesShadowAndRopeFollowThePet()
	{
		// size only marks the end of the pose list and has no sprite, so it maps to null.
		Assert.Equal(new[] { "flop", "jump", "stand", null }, new[] { PoseType.Flop, PoseType.Jump, PoseType.Stand, PoseType.size }.Select(p => Gameplay.GetPlayerSprite(0, p)?.name));

		var body = new GameObject("body");
		var shadow = new GameObject("shadow").AddComponent<Shadow>();
		shadow.body = body.transform;
		Engine.Frame();
		// With the body on the ground the shadow's x scale is 1.056002; after one frame at height
		// 1.5 it is expected at the mean of that value and 0.4853905.
		Assert.Equal(1.056002f, shadow.transform.localScale.x, 4);
		body.transform.position = new Vector3(0, 1.5f, 0);
		Engine.Frame();
		Assert.Equal((1.056002f + 0.4853905f) / 2, shadow.transform.localScale.x, 4);

		var rope = new GameObject("rope");
		Animator animator = rope.AddComponent<Animator>();
		rope.AddComponent<Rope>();
		Engine.Frame();
		// Rope speed is 1 + score / 6 × 0.61, so score 3 gives 1.305; score 30 would give 4.05 by
		// that formula but stays between 1.6 and 1.9.
		Events.Broadcast("onScoreChange", 3);
		Assert.Equal(1f + 3 / 6f * 0.61f, animator.speed, 4);
		Events.Broadcast("onScoreChange", 30);
		Assert.InRange(animator.speed, 1.6f, 1.9f);
		Events.Broadcast("onScoreChange", 3);
		// While paused the speed is 0 and score changes are ignored; resuming restores the speed
		// for score 3, not 5.
		Events.Broadcast("onRoundPause");
		Events.Broadcast("onScoreChange", 5);
		Assert.Equal(0f, animator.speed);
		Events.Broadcast("onRoundResume");
		Assert.Equal(1f + 3 / 6f * 0.61f, animator.speed, 4);
		Events.Broadcast("onScoreChange", 0);
		Assert.Equal(1f, animator.speed);
		Gone(body, shadow.gameObject, rope);
	}
}
