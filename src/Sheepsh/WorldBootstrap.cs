/*
 * Obtains or creates the SheepManager and Waves instances on Start, and quits when Escape is
 * pressed.
 */
using UnityEngine;

namespace Sheepsh {
    public class WorldBootstrap : MonoBehaviour
    {
        private void Start()
        {
            SheepManager.GetOrCreateInstance();
            Waves.GetOrCreateInstance();
        }

        private void Update()
        {
            // Application.Quit does nothing in the Unity Editor, only in built players.
            if (Input.GetKeyDown(KeyCode.Escape)) UnityEngine.Application.Quit();
        }
    }
}
