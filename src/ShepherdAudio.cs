using UnityEngine;
using UnityEngine.UI;

public class ShepherdAudio: MonoBehaviour {

	public AudioClip[] jumpSound;
	public AudioClip[] landSound;
	AudioSource audio;

	// Use this for initialization
	void Start () {
		// landed and jumped rely on this having run first.
		audio = GetComponent<AudioSource> ();
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	public void landed(){
		// All clips start together; PlayOneShot overlaps them.
		foreach (AudioClip sound in landSound) {
			audio.PlayOneShot (sound, .7f);
		}
	}

	public void jumped(){
		foreach (AudioClip sound in jumpSound) {
			audio.PlayOneShot (sound, .3f);
		}
	}
}
