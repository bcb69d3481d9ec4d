/*
 * Mutes or unmutes the music on "onSoundChange", and starts playback when sound is unmuted and not
 * already playing.
 */
using UnityEngine;

public class Music : MonoBehaviour
{
	public AudioSource music;

	void Start ()
	{
		Events.Listen<bool> ("onSoundChange", delegate (bool mute) {
			music.mute = mute;
			if (!music.isPlaying && !mute) {
				music.Play ();
			}
		});
	}
}
