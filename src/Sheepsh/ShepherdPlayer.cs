/*
 * Turns landings and the X, Y and B presses into shepherd actions chosen per slot in the
 * inspector. Swoosh spawns a scary wave around the shepherd, and Stomp launches nearby sheep and
 * spawns a jumping wave. Each action has its own cooldown, kept as the time it next becomes
 * available. Only an action that actually ran is announced through OnAction.
 */
using UnityEngine;

namespace Sheepsh
{
    public class ShepherdPlayer : MonoBehaviour
    {

        public enum EShepherdAction
        {
            None, // no action

            Swoosh, // Wave scaring sheep
            Stomp,  // Launches nearby sheep
        }
        public delegate void OnActionEvent (EShepherdAction action);


        [Header ("Cooldowns")]
        [SerializeField]
        private float StompCooldownTime = 1;
        /// <summary>
        /// Starting at the lowest float makes each action usable right away.
        /// </summary>
        private float StompAvailableTime = -float.MaxValue;
        [SerializeField]
        private float SwooshCooldownTime = 1;
        private float SwooshAvailableTime = -float.MaxValue;

        [Header ("Stomp")]
        [SerializeField]
        private float StompRadius = 15;
        [SerializeField]
        private float StompStrength = 15;

        [SerializeField]
        private EShepherdAction OnLandAction;

        [SerializeField]
        private EShepherdAction ButtonActionX;
        [SerializeField]
        private EShepherdAction ButtonActionY;
        [SerializeField]
        private EShepherdAction ButtonActionB;

        /// <summary>
        /// The empty default handler lets OnAction fire with no subscribers; the animation manager
        /// listens to it.
        /// </summary>
        public OnActionEvent OnAction = delegate(EShepherdAction a) {}; 


        public void DoLandAction ()
        {
            DoAction(OnLandAction);
        }

        public void DoXButtonAction ()
        {
            DoAction(ButtonActionX);
        }

        public void DoYButtonAction ()
        {
            DoAction(ButtonActionY);
        }

        public void DoBButtonAction ()
        {
            DoAction(ButtonActionB);
        }



        private void DoAction (EShepherdAction action)
        {
            switch (action)
            {
                case EShepherdAction.Swoosh:
                    // Strict check: with a 1-second cooldown started at time 10, the next swoosh
                    // works once Time.time passes 11.
                    if (Time.time > SwooshAvailableTime)
                    {
                        Waves.Instance.SpawnWaveFromType(transform.position, Wave.Type.Scary, 0.6f);
                        SwooshAvailableTime = Time.time + SwooshCooldownTime;
                    }
                    else
                    {
                        // On cooldown the press does nothing.
                        return;
                    }
                    break;
                    
                case EShepherdAction.Stomp:
                    if (Time.time > StompAvailableTime)
                    {
                        // Stomp launches sheep within StompRadius of the shepherd at StompStrength
                        // before spawning its wave.
                        SheepManager.Instance.LaunchSheep(transform.position, StompRadius, StompStrength);
                        Waves.Instance.SpawnWaveFromType(transform.position, Wave.Type.Jumping, 0.5f);
                        StompAvailableTime = Time.time + StompCooldownTime;
                    }
                    else
                    {
                        return;
                    }
                    break;

                // None, or any value outside the cases, returns before OnAction, so no animation
                // plays.
                case EShepherdAction.None:
                default:
                    return;
            }

            // if we got here, we did something :D
            OnAction(action);
        }
    }

}
