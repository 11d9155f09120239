/*
 * Shows a score that counts up toward 1000 points per collected sheep at 2000 points per second,
 * and plays a rising or falling sound whenever the count is set. GetScore returns the displayed
 * value, which may still be counting.
 */
using UnityEngine;
using UnityEngine.UI;

public class UISheepCounter : MonoBehaviour
{
	private Text _TextComp;

	private float _CollectedSheep;
	private float _UICountUp;
	private int _TotalNumberOfSheep;

	public AudioClip scoreIncrease;
	public AudioClip scoreDecrease;
	private AudioSource audio;
	public float GetScore()
	{
		return _UICountUp;
	}
	private void Start()
	{
		_TextComp = GetComponent<Text>();
		audio = GetComponent<AudioSource>();
		UpdateText();
	}

	private void Update()
	{
		_UICountUp = Mathf.MoveTowards(_UICountUp, _CollectedSheep * 1000.0f, 2000 * Time.deltaTime);
		UpdateText();
	}

	private void UpdateText()
	{
		_TextComp.text = "Score: " + ((int)_UICountUp).ToString();
	}

	public void setNumberOfSheep(int sheepCount)
	{
		// An equal count plays the decrease sound.
		if(sheepCount > (int)_CollectedSheep)
		{
			audio.PlayOneShot(scoreIncrease, 0.7f);
		}
		else
		{
			audio.PlayOneShot(scoreDecrease, 0.7f);
		}
		_CollectedSheep = sheepCount;
	}
}
