/*
 * Each collider entering this trigger scores a point and plays the "swish" sound.
 */
using UnityEngine;

public class ScoreBox : MonoBehaviour
{

	void OnTriggerEnter (Collider collider)
	{
		Game.ScorePoint ();
		Game.PlayAudio ("swish");
	}
}
