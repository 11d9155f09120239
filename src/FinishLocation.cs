/*
 * Counts sheep that enter this trigger as delivered: each one is hidden, a matching pre-placed
 * static sheep model is shown, the on-screen count is refreshed and five seconds are added to the
 * UI timer. Start finds the UI components and seeds the timer from the inspector value, so it has
 * to run before any sheep arrives.
 */
using UnityEngine;

public class FinishLocation : MonoBehaviour {

        private BoxCollider _Collider;
        private int _TotalNumberOfSheep;
        private int _SheepInGoal;
    	public float timer;

        private UISheepCounter _SheepCounterUI;
        private UITimer _TimerUI;

    public GameObject[] _StaticSheep = new GameObject[40];
    
        // Use this for initialization
        void Start () {
            _SheepInGoal = 0;
            _Collider = GetComponent<BoxCollider>();
            _TotalNumberOfSheep = GameObject.FindGameObjectsWithTag("Sheep").Length;
            _SheepCounterUI = GameObject.FindGameObjectWithTag("UI").GetComponentInChildren<UISheepCounter>();
    	    _TimerUI = GameObject.FindGameObjectWithTag("UI").GetComponentInChildren<UITimer>();
            _TimerUI.setTimer(timer);
        }

        // Update is called once per frame
        void Update () {
            

        }

        void OnTriggerEnter(Collider other)
        {
            if (other.tag == "Sheep")
            {
    	        // _SheepInGoal doubles as the index of the next static sheep to reveal, so the
    	        // first delivery shows slot 0 and the third shows slot 2.
    	        _StaticSheep[_SheepInGoal].SetActive(true);
                _SheepInGoal++;
                _SheepCounterUI.setNumberOfSheep(_SheepInGoal);
                other.gameObject.SetActive(false);
				_TimerUI.addTimer(5f);
	        }
        }

        void OnTriggerExit(Collider other)
        {
            if (other.tag == "Sheep")
            {
                _SheepInGoal--;
    	        // Hides the last static sheep shown.
    	        _StaticSheep[_SheepInGoal].SetActive(false);
                _SheepCounterUI.setNumberOfSheep(_SheepInGoal);
            }
        }
}
