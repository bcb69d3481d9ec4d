/*
 * Blocking "Working..." popup with a screen dimmer, shown when an in-app purchase starts and
 * hidden when it completes, driven by events rather than direct calls. Init registers its
 * listeners against this instance, and OnDestroy clears them so no callbacks reach a destroyed
 * object.
 */
using UnityEngine;

public class WorkingPopupUI : MonoBehaviour {
	static WorkingPopupUI instance;
	public Color32 textColor = new Color32(79,37,152,255);
	UIElement container;
	UIElement box;
	bool hidden;
	UIElement buy;
	UIElement restore;
	UIElement close;
	GameObject dimmer;
	Animation dimmerAnimation;
	// Use this for initialization
	void Start () {
		instance = this;
		Init();
	}
	
	void Init () {
		container = UI.CreateContainer(0.5f, 1.5f, -50f);
		dimmer = UI.CreateDimmer(70f);
		dimmerAnimation = dimmer.GetComponent<Animation>();
		dimmer.SetActive(false);
		box = UI.Create("button.png", "button.png", 0.5f, 0.5f, 0);
		box.SetParent(container);
		box.SetFixedPosition(0, 0);
		box.scale = 0.65f;
		box.label = UI.CreateText("Working...", 0, 0, -1);
		box.label.SetParent(box);
		box.label.SetFixedPosition(0, 0);
		box.label.scale = 1.7f;
		box.label.SetColor(textColor);
		box.label.FitTextInside(box, 10, 0.5f);

		Events.Listen("OnInAppPurchaseInitiated", this, _Show);
		Events.Listen("OnInAppPurchaseComplete", this, _Hide);
		hidden = true;
	}

	public void OnDestroy () {
		Events.Clear(this);	
	}

	public void _Show () {
		if (hidden) {
			dimmer.SetActive(true);
			dimmerAnimation.Play("FadeDimmerIn");
			container.TransitionTo(0.4f, new Vector2(0.5f, 0.45f), -99999f, Easing.Quintic.easeInOut);
			// Unlike the hide path, this clears hidden at once, so a completion event arriving
			// mid-slide still hides the popup.
			hidden = false;
		}
	}

	public void _Hide () {
		if (!hidden) {
			dimmerAnimation.Play("FadeDimmerOut");
			container.TransitionTo(0.4f, new Vector2(0.5f, 1.5f), -99999f, Easing.Quintic.easeInOut, (s) => {
				hidden = true;
				// The dimmer stays active until the slide-out ends so its fade-out animation can
				// play.
				dimmer.SetActive(false);
			});
		}
	}
}
