/*
 * Plays a random bleat clip at random intervals: the first delay falls anywhere from zero to the
 * maximum, later ones between the minimum and maximum.
 */
using UnityEngine;
using UnityEngine.UI;



public class SheepAudioScript : MonoBehaviour {
    public float minBleatingTimer;
    public float maxBleatingTimer;
    public AudioClip[] bleating;

    private float bleatingTimer;

    AudioSource audio;

    // Use this for initialization
    void Start () {
        bleatingTimer = Random.Range(0.0f, maxBleatingTimer);
        audio = GetComponent<AudioSource>();
	}
	
	// Update is called once per frame
	void Update () {
		// With no clips assigned the countdown never runs.
		if (bleating.Length >0 )
        {
            bleatingTimer -= Time.deltaTime;
            if (bleatingTimer <= 0.0f)
            {
                // Integer Random.Range excludes its upper bound, so the index stays inside the
                // array.
                int randomNumber = Random.Range(0, bleating.Length);
                AudioClip sound = bleating[randomNumber];
                audio.PlayOneShot(sound, 0.7f);
                bleatingTimer = Random.Range(minBleatingTimer, maxBleatingTimer);
            }

        }
    }
}
