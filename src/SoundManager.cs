/*
 * Plays clips in sequence: each call made within half a second of the previous one plays the next
 * clip in the list and stays on the last once it is reached, while a half-second pause starts
 * again from the first. Nothing plays until soundOnOff(true) is called.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SoundManager : MonoBehaviour {

	public AudioSource source;

	private int soundPlayIndex = -1;
	public List<AudioClip> soundClipList;

	public static SoundManager instance;

	bool IS_SOUND_ON = false;

	void Awake () {
		instance = this;
	}

	public void playSound () {
		if (!IS_SOUND_ON) {
			return;
		}
		if (soundPlayIndex < soundClipList.Count - 1) {
			soundPlayIndex += 1;
		}
		source.PlayOneShot (soundClipList [soundPlayIndex], 0.5f);

		this.StopCoroutine ("soundStopperThread");
		StartCoroutine ("soundStopperThread");
	}

	IEnumerator soundStopperThread () {
		yield return new WaitForSeconds (0.5f);
		stopSound ();
	}

	public void stopSound () {
		soundPlayIndex = -1;
	}

	public void soundOnOff (bool state) {
		IS_SOUND_ON = state;
	}


}
