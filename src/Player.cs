using UnityEngine;

/// <summary>
/// The pet. A press that no UI element or dimmer takes makes it jump by its own arc; the rope reaching it on
/// the ground during a round makes it fall and ends the round.
/// </summary>
public class Player : MonoBehaviour {
	public int pet = 0;
	public float jumpSpeed = 8f;
	public float gravity = 20f;

	SpriteRenderer spriteRenderer;
	float ground;
	float velocity;
	bool jumping;

	void Start () {
		spriteRenderer = GetComponent<SpriteRenderer>();
		ground = transform.position.y;
		ShowPose(PoseType.Stand);
		Events.Listen("onRoundResume", () => ShowPose(PoseType.Stand));
		Events.Listen("onRoundCanStart", () => ShowPose(PoseType.Stand));
	}

	void Update () {
		if (Input.GetMouseButtonDown(0) && !jumping && Game.canStart && !Game.isRoundPaused
			&& !UI.touchCaptured && !UI.ContainsElementAtPoint(Input.mousePosition) && !OnDimmer(Input.mousePosition)) {
			jumping = true;
			velocity = jumpSpeed;
			ShowPose(PoseType.Jump);
			Gameplay.OnJump();
		}

		if (jumping) {
			velocity -= gravity * Time.deltaTime;
			Vector3 position = transform.position;
			position.y = Mathf.Max(ground, position.y + velocity * Time.deltaTime);
			transform.position = position;
			if (position.y <= ground) {
				jumping = false;
				ShowPose(PoseType.Stand);
			}
		}
	}

	void OnTriggerEnter (Collider rope) {
		if (!jumping && Game.isRoundStarted && !Game.isRoundPaused) {
			ShowPose(PoseType.Flop);
			Game.EndRound();
		}
	}

	// A dimmer has a collider but no UIElement: it blocks presses on what lies behind it.
	static bool OnDimmer (Vector2 point) {
		Camera camera = UI.GetUICamera();
		RaycastHit hit;
		return Physics.Raycast(camera.ScreenPointToRay(point), out hit, 100, camera.cullingMask)
			&& hit.collider.GetComponent<UIElement>() == null;
	}

	void ShowPose (PoseType pose) {
		spriteRenderer.sprite = Gameplay.GetPlayerSprite(pet, pose);
	}
}
