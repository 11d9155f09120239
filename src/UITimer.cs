/*
 * Counts the set time down and shows it, with the shown number easing toward the real one at 10
 * per second. Whenever the time is at or below zero, including before setTimer gives a positive
 * value, it sends the counter's score to the start screen and switches the state to End.
 */
using UnityEngine;
using UnityEngine.UI;
using Sheepsh;
public class UITimer : MonoBehaviour
{
	public UISheepCounter SheepCounter;
	private float _Timer;
	private float _DrawTimer;
	private Text _TextComp;

	private void Start()
	{
		_TextComp = GetComponent<Text>();
	}

	private void Update()
	{
		if (_Timer > 0)
		{
			_DrawTimer = Mathf.MoveTowards(_DrawTimer, _Timer, 10 * Time.deltaTime);
			_Timer -= Time.deltaTime;
			UpdateTimer();
		}
		else if (_Timer <= 0)
		{
			StartScreen screen = StartScreen.Instance;
			screen.Score = SheepCounter.GetScore();
			screen.UpdateState(GameState.End);
		}
	}

	public void setTimer(float timer)
	{
		_Timer = timer;
		_DrawTimer = _Timer;
	}

	private void UpdateTimer()
	{
		_TextComp.text = "Timer: " + ((int)_DrawTimer).ToString();
	}
	public void addTimer(float timer)
	{
		_Timer += timer;
	}
}
