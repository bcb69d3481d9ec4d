/*
 * Brief "Success!" toast reached through a static instance set in Start. It is built once above
 * the screen and slides in on Show, then hides itself.
 */
using UnityEngine;

public class SuccessPopupUI : MonoBehaviour {
	static SuccessPopupUI instance;
	public Color32 textColor = new Color32(79,37,152,255);
	UIElement container;
	UIElement box;
	bool hidden;
	
	// Use this for initialization
	void Start () {
		instance = this;
		Init();
	}
	
	void Init () {
		container = UI.CreateContainer(0.5f, 1.5f, -50f);

		box = UI.Create("button.png", "button.png", 0.5f, 0.5f, 0);
		box.SetParent(container);
		box.SetFixedPosition(0, 0);
		box.scale = 0.65f;
		box.label = UI.CreateText("Success!", 0, 0, -1);
		box.label.SetParent(box);
		box.label.SetFixedPosition(0, 0);
		box.label.scale = 1.7f;
		box.label.SetColor(textColor);
		box.label.FitTextInside(box, 10, 0.5f);

		hidden = true;
	}
	
	public void _Show () {
		if (hidden) {
			container.TransitionTo(0.4f, new Vector2(0.5f, 0.45f), -99999f, Easing.Quintic.easeInOut, delegate (UIElement s) {
				hidden = false;
			});

			// The box grows from 0.01 to 0.65 over 0.6 seconds and then calls Hide. The 0.4-second
			// slide-in has already cleared hidden by then, so the automatic Hide goes through.
			box.scale = 0.01f;
			box.ScaleTo(0.6f, 0.65f, Easing.Quintic.easeInOut, delegate (UIElement s) {
				_Hide();
			});
		}
	}

	public void _Hide () {
		if (!hidden) {
			box.scale = 0.65f;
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
