/*
 * Rate-the-game popup kept as a single static instance, so other code can call Show or Hide; both
 * do nothing until Start has run. The popup is built once, parked above the screen at y 1.5, and
 * slid in or out over 0.4 seconds. "Yeah" opens the app page and hides the popup, and "Nah" just
 * hides it.
 */
using UnityEngine;

public class RateUsPopupUI : MonoBehaviour {
	static RateUsPopupUI instance;
	public Color32 textColor = new Color32(79,37,152,255);
	UIElement container;
	UIElement box;
	UIElement accept;
	UIElement decline;
	bool hidden;
	
	// Use this for initialization
	void Start () {
		instance = this;
		Init();
	}
	
	void Init () {
		container = UI.CreateContainer(0.5f, 1.5f, -50f);

		box = UI.Create("popup.png", "popup.png", 0.5f, 0.5f, 0);
		box.SetParent(container);
		box.SetFixedPosition(0, 0);
		box.scale = 0.85f;
		box.label = UI.CreateText("Would you like to rate this game?", 0, 0, -1);
		box.label.SetParent(box);
		box.label.SetFixedPosition(0f, 0.12f);
		box.label.scale = 3;
		box.label.SetColor(textColor);
		box.label.FitTextInside(box, 10, 0.5f);

		accept = UI.CreateButton("Yeah", "button-yesno.png", "button-yesno-depressed.png", 0.25f, 0.75f, -1f);
		accept.scale = 0.5f;
		accept.SetParent(box);
		accept.SetFixedPosition(0.25f, -0.2f);
		accept.label.SetColor(textColor);
		accept.label.scale = 2;
		accept.onTouchUpInside += (UIElement sender) => {
			Game.OpenAppPage();
			_Hide();
		};

		decline = UI.CreateButton("Nah", "button-yesno.png", "button-yesno-depressed.png", 0.25f, 0.75f, -1f);
		decline.scale = 0.5f;
		decline.SetParent(box);
		decline.SetFixedPosition(-0.25f, -0.2f);
		decline.label.SetColor(textColor);
		decline.label.scale = 2;
		decline.onTouchUpInside += (UIElement sender) => {
			_Hide();
		};

		hidden = true;
	}
	
	public void _Show () {
		if (hidden) {
			// hidden turns false only when the slide-in finishes. A Hide during the slide is
			// therefore ignored, and a second Show restarts the transition.
			container.TransitionTo(0.4f, new Vector2(0.5f, 0.45f), -99999f, Easing.Quintic.easeInOut, delegate (UIElement s) {
				hidden = false;
			});
		}
	}

	public void _Hide () {
		if (!hidden) {
			container.TransitionTo(0.4f, new Vector2(0.5f, 1.5f), -99999f, Easing.Quintic.easeInOut, delegate (UIElement s) {
				hidden = true;
			});
		}
	}

	public static void Show () {
		if (instance != null) instance._Show();
	}

	public static void Hide () {
		if (instance != null) instance._Hide();
	}
}
