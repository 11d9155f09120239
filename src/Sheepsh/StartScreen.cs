using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace Sheepsh{
    /// <summary>
    /// Scene-wide game state machine that toggles UI canvases, the goal and character movement.
    /// </summary>
    public class StartScreen : MonoBehaviourSingleton<StartScreen>
    {

        public float Score;

        private GameState state;
        
        /********************************************************************************************
        * The following bit of code defines what happens with the game elements of the game.
        * Theses lines set up the relationship between elements (objects, food, players, menus, etc)
        *
        * The variables in the following lines, when initialized, will refer to the elements in the hierarchy panel of unity.
        ********************************************************************************************/
        GameObject gameStuff;
        GameObject canvas;              // Everything to do with the UI
        GameObject canvasStart;         // The Start UI has it's own thing
        GameObject canvasEnd;           // as does the end UI
        GameObject finishLoc;           // the finish location
        CharacterMovement[] charMoves;  // Handles the character movement

        public GameState GetState () { return state; }

        /********************************************************************************************
        * Initializes starting screen and will set the initial gameState as "Start". The relationship
        * between gmaestates for the game are declared in the next couple of lines.
        ********************************************************************************************/
        // Use this for initialization
        void Start () {

            gameStuff = GameObject.Find("GameStuff");
            finishLoc = GameObject.Find("FinishLocation");
            // Captured once at start; characters spawned later are not enabled or disabled by
            // state changes.
            charMoves = FindObjectsOfType<CharacterMovement>();

            canvas = GameObject.Find("Canvas");
            canvasStart = GameObject.Find("GameStateCanvas_Start");
            canvasEnd = GameObject.Find("GameStateCanvas_End");

            UpdateState(GameState.Start);

        }

        // Update is called once per frame
        void Update()
        {
            
        }

        /********************************************************************************************
        * This is the control panel for the state of the game.
        ********************************************************************************************/
        public void UpdateState (GameState gameState)
        {
            state = gameState;

            // turn everything off (inivisible and turns off interaction with everything)
            canvas.SetActive(false);
            finishLoc.SetActive(false);
            canvasStart.SetActive(false);
            canvasEnd.SetActive(false);

            switch (state)
            {
                case GameState.Start:
                    foreach(CharacterMovement mvt in charMoves)
                    {
                        mvt.enabled = false;
                    }
                    canvasStart.SetActive(true);
                    break;

                case GameState.Playing:
                    foreach (CharacterMovement mvt in charMoves)
                    {
                        mvt.enabled = true;
                    }
                    canvas.SetActive(true);
                    finishLoc.SetActive(true);
                    // Resets time scale for play; other states leave it unchanged.
                    Time.timeScale = 1.0f;
                        break;
                
                case GameState.End:
                    canvasEnd.SetActive(true);
                    Text[] scoreText = canvasEnd.GetComponentsInChildren<Text>();
                    // Uses the second Text under the end canvas, so child order there matters.
                    scoreText[1].text = string.Format("Score : " + Score);
                    break;
            }
        }

        public void DoXButtonAction (int controllerIndex)
        {
        }

        public void DoYButtonAction (int controllerIndex)
        {
        }

        public void DoBButtonAction(int controllerIndex)
        {
        }

        public void DoAButtonAction(int controllerIndex)
        {
            if (state == GameState.Start)
            {
                UpdateState(GameState.Playing);
            }
            else if (state == GameState.End)
            {
                // Reloads the scene at build index 0 to restart.
                SceneManager.LoadScene(0);
            }
        }



    }
}
