/*
 * Builds and drives the game's on-screen interface by reacting to game events. Start creates the
 * instruction text, the score display and a row of menu buttons, then subscribes to score changes,
 * round start, round end and the no-ads purchase. Round start slides the instructions and button
 * row away. Round end builds a fresh game-over panel with the best score and replay and share
 * buttons, and slides the menu back. Button presses hand off to Game, SocialHelper and
 * SharingHelper for settings, purchases, leaderboards and sharing.
 */
using UnityEngine;
using System.Collections;

public class GameUI : MonoBehaviour {
	public string instructions = "Tap to Jump Rope";
	public Color32 textColor = new Color32(79, 37, 152, 255);
	UIElement scoreUI;
	UIElement scoreContainerUI;
	UIElement instructionsUI;
	UIElement buttonsContainer;
	UIElement moreGamesButton;
	UIElement leaderboardButton;
	UIElement noAdsButton;
	UIElement soundButton;
	bool sharing = false;
	bool isMoreGamesShowing = false;

	void Start () {
		instructionsUI = UI.CreateText(instructions, 0.5f, 0.05f, 0f);
		instructionsUI.SetColor(textColor);

		scoreContainerUI = UI.CreateRect("nine-slice-scorecontainer.png", "nine-slice-scorecontainer.png", 0.5f, 0.14f, 50f, 50, 1f);
		scoreContainerUI.scale = 0.6f;
		scoreUI = UI.CreateText("0", 0.5f, 0.14f, 0f);
		scoreUI.scale = 2f;
		scoreUI.SetColor(textColor);

		int currentScoreLength = 1;

		// Each digit widens the score backdrop by 60 units: going from 9 to 10 changes the length
		// from 1 to 2 and animates the size to 120 by 50. currentScoreLength starts at 1 to match
		// the initial "0" text, and the lambda captures it so it persists between events.
		Events.Listen<int>("onScoreChange", (score) => {
			scoreUI.text = score + "";
			int newScoreLength = scoreUI.text.Length;
			if (newScoreLength != currentScoreLength) {
				currentScoreLength = newScoreLength;
				scoreContainerUI.SizeTo(0.4f, new Vector2(60 * newScoreLength, 50), Easing.Quintic.easeInOut);
			}
		});

		buttonsContainer = UI.CreateContainer(0.5f, 0.5f, 0f);

		CreateGameStartMenu();

		Events.Listen("onRoundCanStart", ShowInstructions);
		Events.Listen("onRoundStart", HideButtons);
		Events.Listen<int>("onRoundEnd", ShowButtons);
		// The rebuild handler is registered only while ads are still active. It destroys every
		// child of the button row and builds the menu again, so the no-ads button disappears and
		// the others respace for four slots.
		if (!Game.DidBuyNoAds()) {
			Events.Listen<bool>("onBuyNoAds", (x) => {
			   // destroy the existing ui elements
				foreach (Transform child in buttonsContainer.gameObject.transform)
				{
					Destroy(child.gameObject);
				}
				CreateGameStartMenu();
			});
		}


	}

	void CreateGameStartMenu() {
		// Slots are 1/n apart starting at 1/n, and buttons scale by 2/n. With n = 5 they sit at x
		// 0.2, 0.4, 0.6 and 0.8 at scale 0.4; with n = 4 they sit at 0.25, 0.5 and 0.75 at scale
		// 0.5.
		float numButtons = Game.DidBuyNoAds() ? 4 : 5;
		float buttonX = 1 / numButtons;
		float buttonSpacing = 1 / numButtons;
		float buttonScale = 2 / numButtons;

		moreGamesButton = UI.Create("more-games-button.png", "more-games-button-depressed.png", buttonX, 0.9f, 0f);
		moreGamesButton.scale = buttonScale;
		moreGamesButton.onTouchUpInside += ShowMoreGames;

		buttonX += buttonSpacing;

		leaderboardButton = UI.Create("leaderboard-button.png", "leaderboard-button-depressed.png", buttonX, 0.9f, 0f);
		leaderboardButton.scale = buttonScale;
		leaderboardButton.onTouchUpInside += (self) => {
			SocialHelper.ShowLeaderboardUI(AchievementEarner.GetLeaderboardId("jumps"));
		};

		buttonX += buttonSpacing;

		soundButton = UI.CreateToggle("sound-button-on.png", "sound-button-on-depressed.png", "sound-button-off.png", buttonX, 0.9f, 0f, "sound-button-off-depressed.png");
		soundButton.scale = buttonScale;
		soundButton.onTouchUpInside += (self) => {
			Game.SetSFXSetting(!self.GetToggleState());
		};
		// The toggled state means sound off, so it is set from the inverse of the stored SFX
		// setting and written back inverted on touch.
		soundButton.SetToggleState(!Game.GetSFXSetting());
		buttonX += buttonSpacing;

		if (!Game.DidBuyNoAds()) {
			noAdsButton = UI.Create("no-ads-button.png", "no-ads-button-depressed.png", buttonX, 0.9f, 0f);
			noAdsButton.scale = buttonScale;
			noAdsButton.onTouchUpInside += (self) => {
				Game.AttemptToBuyNoAds();
			};
			noAdsButton.SetParent(buttonsContainer);
		}

		moreGamesButton.SetParent(buttonsContainer);
		leaderboardButton.SetParent(buttonsContainer);
		soundButton.SetParent(buttonsContainer);
	}

	void ShowInstructions() {
		instructionsUI.TransitionTo(0.3f, new Vector2(0.5f, 0.05f), -99999f, Easing.Quintic.easeInOut);
	}

	void HideMoreGames() {
		isMoreGamesShowing = false;
	}

	void ShowMoreGames(UIElement sender) {
		Game.OpenPublisherPage();
	}

	void HideButtons() {
	   instructionsUI.TransitionTo(0.3f, new Vector2(0.5f, -1), -99999f, Easing.Quintic.easeInOut);
	   buttonsContainer.TransitionTo(0.3f, new Vector2(0.5f, 1), -99999f, Easing.Quintic.easeInOut);
	}

	IEnumerator ShareScore(UIElement self) {
		// The share button checks this flag so only one share runs at a time. The half-second wait
		// sits between the screenshot request and the share call.
		sharing = true;
		Application.CaptureScreenshot("screenshot.png");
		yield return new WaitForSeconds(0.5f);

		GameAnalytics.DesignEvent("ShareScore", 1f);
		SharingHelper.Share("Cutie Pets Jump Rope", "So Sweaty! I just jumped rope " + Game.GetScore() + " times!", "http://share.example/game", true);
		sharing = false;

		SocialHelper.TrackAchievementData("share", 1, AchievementMode.Increment);
		AchievementEarner.EarnAllAchievementsOfType("share");
	}

	void ShowButtons(int score) {
		// Each round end creates a new game-over panel that starts at y -1 and slides to the
		// centre. It is destroyed only after the replay button slides it back out.
		Game.canStart = false;

		UIElement gameOverContainer = UI.CreateContainer(0.5f, -1f, 0f);
		UIElement highscoreUI = UI.CreateText("Best Score: " + SocialHelper.GetHighscore("jumps"), 0.5f, 0.05f, 0.5f);
		highscoreUI.SetColor(textColor);

		UIElement playAgain = UI.CreateButton("Replay", "button.png", "button-depressed.png", 0.5f, 0.34f, 0f);
		playAgain.scale = 0.5f;
		playAgain.label.scale = 2f;
		playAgain.label.SetColor(textColor);

		UIElement share = UI.CreateButton("Share Score", "button.png", "button-depressed.png", 0.5f, 0.45f, 0f);
		share.scale = 0.5f;
		share.label.scale = 2f;
		share.label.SetColor(textColor);
		share.onTouchUpInside += (self) => {
			if (!sharing) {
				StartCoroutine(ShareScore(self));
			}
		};

		highscoreUI.SetParent(gameOverContainer);
		playAgain.SetParent(gameOverContainer);
		share.SetParent(gameOverContainer);

	   gameOverContainer.TransitionTo(0.3f, new Vector2(0.5f, 0.5f), -99999f, Easing.Quintic.easeInOut);
	   playAgain.onTouchUpInside += (self) => {
		   Game.Reset();
		   gameOverContainer.TransitionTo(0.3f, new Vector2(0.5f, -1f), -99999f, Easing.Quintic.easeInOut, (o) => {
			Destroy(gameOverContainer.gameObject);	
		   });
	   };

		buttonsContainer.TransitionTo(0.5f, new Vector2(0.5f, 0.5f), -99999f, Easing.Quintic.easeInOut);
	}

	void Update () {
		if (isMoreGamesShowing) {
			UI.touchCaptured = true;
		}
	}
}
