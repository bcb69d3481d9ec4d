/*
 * Builds a dimmed popup with three buttons (remove ads, restore purchases, close) and slides it on
 * and off the screen. Start stores the component in a static field so the static Show and Hide can
 * reach it, and both do nothing until Start has run. Every button closes the popup after its
 * action. The hidden flag changes only when a slide finishes, so a Show made during the hide
 * slide, or a Hide during the show slide, is ignored.
 */
using UnityEngine;

/**
	Popup offering to remove ads or restore purchases.
*/
public class BuyNoAdsPopupUI : MonoBehaviour
{
	/// <summary>
	/// Set in Start; a later started instance replaces an earlier one.
	/// </summary>
	static BuyNoAdsPopupUI instance;

	UIElement container;

	UIElement box;
	UIElement buy;
	UIElement restore;
	UIElement close;
	GameObject dimmer;
	Animation dimmerAnimation;

	/// <summary>
	/// True from Init until the show slide completes, and true again once the hide slide completes.
	/// </summary>
	bool hidden;
	public Color32 textColor = new Color32 (79, 37, 152, 255);


	void Start ()
	{
		instance = this;
		Init ();
	}

	void Init ()
	{
		dimmer = UI.CreateDimmer (70f);
		dimmerAnimation = dimmer.GetComponent<Animation> ();
		dimmer.SetActive (false);

		// Starts at y 1.5, the same position _Hide slides it back to.
		container = UI.CreateContainer (0.5f, 1.5f, -50f);

		box = UI.Create ("popup.png", "popup.png", 0.5f, 0.5f, 0f);
		box.SetParent (container);
		box.SetFixedPosition (0, 0);
		box.scale = .85f;

		buy = UI.CreateButton ("Remove Ads", "button.png", "button-depressed.png", 0f, 0f, -1f);
		buy.scale = .5f;
		buy.SetParent (box);
		// Buy and restore sit symmetrically at +0.16 and -0.16 inside the box, and close sits
		// lower at -0.6.
		buy.SetFixedPosition (0, .16f);
		buy.label.SetColor (textColor);
		buy.label.scale = 1.7f;
		buy.onTouchUpInside += delegate(UIElement sender) {
			Game.InitiateInAppPurchase ("no.ads.jumprope");
			_Hide ();
		};

		restore = UI.CreateButton ("Restore Purchases", "button.png", "button-depressed.png", 0f, 0f, -1f);
		restore.scale = .5f;
		restore.SetParent (box);
		restore.SetFixedPosition (0, -.16f);
		restore.label.SetColor (textColor);
		restore.label.scale = 1.7f;
		restore.onTouchUpInside += delegate(UIElement sender) {
			InAppPurchaseHelper.RestoreCompletedTransactions ();
			_Hide ();
		};

		close = UI.CreateButton ("Close", "button-yesno.png", "button-yesno-depressed.png", 0f, 0f, -1f);
		close.scale = .5f;
		close.SetParent (box);
		close.SetFixedPosition (0, -.6f);
		close.label.SetColor (textColor);
		close.label.scale = 1.7f;
		close.onTouchUpInside += delegate(UIElement s) {
			_Hide ();
		};

		hidden = true;
	}

	public void _Show ()
	{
		if (hidden) {
			// The dimmer is inactive while hidden, so it must be activated before its fade-in can
			// play.
			dimmer.SetActive (true);
			dimmerAnimation.Play ("FadeDimmerIn");
			container.TransitionTo (0.4f, new Vector2 (0.5f, 0.45f), -99999, Easing.Quintic.easeInOut, delegate(UIElement s) {
				hidden = false;
			});
		}
	}

	public void _Hide ()
	{
		if (!hidden) {
			dimmerAnimation.Play ("FadeDimmerOut");
			container.TransitionTo (0.4f, new Vector2 (0.5f, 1.5f), -99999, Easing.Quintic.easeInOut, delegate(UIElement s) {
				hidden = true;
				// Deactivated only after the slide ends so the fade-out animation has time to
				// play.
				dimmer.SetActive (false);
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
}
