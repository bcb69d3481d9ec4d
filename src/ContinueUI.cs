/*
 * Offers to continue a lost round through two elements: a sliding prompt with Yeah and Nah
 * buttons, and a separate Ready button that grows from near-zero scale. Yeah calls
 * Game.ShowContinue and Nah ends the round, and both slide the prompt away. The Ready button has
 * no parent and is driven by its own flag and ShowReady/HideReady; tapping it resumes the round.
 * Static wrappers reach the instance registered in Start and do nothing before that. Each flag
 * flips only at the end of its animation, so a call made while the opposite animation runs is
 * ignored.
 */
using UnityEngine;

/**
	Simple one line popup with yes/no buttons.
*/
public class ContinueUI : MonoBehaviour
{
	static ContinueUI instance;

	UIElement container;

	UIElement box;
	UIElement accept;
	UIElement decline;

	UIElement readyBox;
	UIElement readyAccept;

	/// <summary>
	/// Each flag is true from Init until its show animation completes, and true again once its hide
	/// animation completes.
	/// </summary>
	bool hiddenPrompt;
	bool hiddenReady;
	public Color32 textColor = new Color32 (79, 37, 152, 255);


	void Start ()
	{
		instance = this;
		Init ();
	}

	void Init ()
	{
		container = UI.CreateContainer (0.5f, 1.5f, -50f);

		box = UI.Create ("popup.png", "popup.png", 0.5f, 0.5f, 0f);
		box.SetParent (container);
		box.SetFixedPosition (0, 0);
		box.scale = .85f;

		box.label = UI.CreateText ("Watch a video to continue?");
		// The prompt text is chosen once here, so a purchase made after Init does not change it.
		if (Game.DidBuyNoAds ()) {
			box.label.text = "Continue?";
		}
		box.label.SetParent (box);
		box.label.SetFixedPosition (0, 0.12f);
		box.label.scale = 3.0f;
		box.label.SetColor (textColor);
		box.label.FitTextInside (box, 10f, 0.5f, true);

		accept = UI.CreateButton ("Yeah", "button-yesno.png", "button-yesno-depressed.png", 0.25f, 0.75f, -1f);
		accept.scale = .5f;
		accept.SetParent (box);
		accept.SetFixedPosition (0.25f, -.2f);
		accept.label.SetColor (textColor);
		accept.label.scale = 2f;
		accept.onTouchUpInside += delegate(UIElement sender) {
			Game.ShowContinue ();
			_Hide ();
		};

		decline = UI.CreateButton ("Nah", "button-yesno.png", "button-yesno-depressed.png", 0.25f, 0.75f, -1f);
		decline.scale = .5f;
		decline.SetParent (box);
		decline.SetFixedPosition (-0.25f, -.2f);
		decline.label.SetColor (textColor);
		decline.label.scale = 2f;
		decline.onTouchUpInside += delegate(UIElement sender) {
			Game.EndRound ();
			_Hide ();
		};

		// Not parented to the box, so it stays on screen at the centre when the prompt slides
		// away.
		readyAccept = UI.CreateButton ("Ready!", "button-yesno.png", "button-yesno-depressed.png", 0.5f, 0.5f, -1f);
		readyAccept.scale = 1f;
		readyAccept.label.SetColor (textColor);
		readyAccept.label.scale = 2f;
		readyAccept.onTouchUpInside += delegate(UIElement sender) {
			Game.ResumeRound ();
			_HideReady ();
		};

		// Starts shrunk to 0.0001 and hidden; _ShowReady unhides it first and then grows it to
		// scale 1.
		readyAccept.scale = 0.0001f;
		readyAccept.hidden = true;

		hiddenReady = hiddenPrompt = true;
	}

	public void _Show ()
	{
		if (hiddenPrompt) {
			container.TransitionTo (0.4f, new Vector2 (0.5f, 0.45f), -99999, Easing.Quintic.easeInOut, delegate(UIElement s) {
				hiddenPrompt = false;
			});
		}
	}

	public void _Hide ()
	{
		if (!hiddenPrompt) {
			container.TransitionTo (0.4f, new Vector2 (0.5f, 1.5f), -99999, Easing.Quintic.easeInOut, delegate(UIElement s) {
				hiddenPrompt = true;
			});
		}
	}

	public static void Show ()
	{
		if (instance != null) {
			instance._Show ();
		}
	}

	public static void Hide ()
	{
		if (instance != null) {
			instance._Hide ();
		}
	}


	public void _ShowReady ()
	{
		if (hiddenReady) {
			readyAccept.hidden = false;
			readyAccept.ScaleTo (0.4f, 1f, Easing.Quintic.easeInOut, delegate(UIElement s) {
				hiddenReady = false;
			});
		}
	}

	public void _HideReady ()
	{
		if (!hiddenReady) {
			readyAccept.ScaleTo (0.4f, 0.0001f, Easing.Quintic.easeInOut, delegate(UIElement s) {
				hiddenReady = true;
				// Hidden only after the shrink finishes, so the shrink stays visible.
				readyAccept.hidden = true;
			});
		}
	}

	public static void ShowReady ()
	{
		if (instance != null) {
			instance._ShowReady ();
		}
	}

	public static void HideReady ()
	{
		if (instance != null) {
			instance._HideReady ();
		}
	}
}
