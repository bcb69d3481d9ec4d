/*
 * Drives the rope animator from game events. A round start makes it spin, a round end returns it
 * to idle at speed 1, and a pause freezes it until resume restores the saved speed. Score changes
 * raise the spin speed.
 */
using UnityEngine;

public class Rope : MonoBehaviour
{
	Animator animator;
	float previousSpeed;
	bool paused;

	void Start ()
	{
		animator = GetComponent<Animator> ();
		Events.Listen<int> ("onScoreChange", StepDifficulty);
		Events.Listen ("onRoundStart", delegate () {
			animator.CrossFade ("Rope2Spin", 0.2f);
			animator.CrossFade ("RopeSpin", 0.2f);
		});
		Events.Listen<int> ("onRoundEnd", delegate (int x) {
			animator.CrossFade ("Rope2Idle", 0.2f);
			animator.CrossFade ("RopeIdle", 0.2f);
			paused = false;
			animator.speed = 1.0f;
		});
		Events.Listen ("onRoundPause", delegate () {
			// Saved so resume restores it; while paused, StepDifficulty leaves the speed at 0.
			previousSpeed = animator.speed;
			animator.speed = 0.0f;
			paused = true;
		});
		Events.Listen ("onRoundResume", delegate () {
			animator.speed = previousSpeed;
			paused = false;
		});
	}

	void StepDifficulty (int score)
	{
		if (!paused) {
			if (score == 0) {
				animator.speed = 1.0f;
			} else if (score < 7) {
				// Score 3 gives 1 + 3/6 × 0.61 = 1.305; score 6 gives 1.61.
				animator.speed = 1.0f + (score) / 6.0f * 0.61f;
			} else if (score < 25) {
				// Adds a random 0.5 to 0.8. Score 7 gives 1.078 to 1.378, and score 24 gives 1.486
				// to 1.786.
				animator.speed = 0.41f + (score) / 25.0f * 0.6f + Random.Range (0.5f, 0.8f);
			} else {
				// From score 25 the speed is random, between 1.6 and 1.9.
				animator.speed = 1.1f + (Random.Range (0.5f, 0.8f));
			}
		}
	}
}
