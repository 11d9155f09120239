/*
 * Drives the shepherd's Animator. Each frame, horizontal speed feeds "Speed" and falling sets
 * "InAir", while jump and action events from the movement and player components on the same object
 * fire one-shot triggers. Start subscribes to those delegates, so both components must already be
 * attached.
 */
using UnityEngine;

namespace Sheepsh {
    public class ShepherdAnimationManager : MonoBehaviour
    {

        private CharacterMovement MovementComp;
        private ShepherdPlayer PlayerComp;
        private Animator ShepherdAnimator;

        void Start()
        {
            MovementComp = GetComponent<CharacterMovement>();
            PlayerComp = GetComponent<ShepherdPlayer>();
            ShepherdAnimator = GetComponentInChildren<Animator>();

            // Subscribes once at start and never unsubscribes.
            PlayerComp.OnAction += OnAction;
            MovementComp.OnJumped += OnJumped;
        }

        // Update is called once per frame
        void Update()
        {
            // Only horizontal speed counts here, so vertical motion during a jump or fall does not
            // drive the run animation.
            ShepherdAnimator.SetFloat("Speed", GGJ2017.GetHorizontalMagnitude(MovementComp.GetVelocity()));
            ShepherdAnimator.SetBool("InAir", MovementComp.isFalling() );
        }

        /********************************************************************************************
        * Animations
        ********************************************************************************************/

        private void OnJumped ()
        {
            ShepherdAnimator.SetTrigger("Jump");
        }

        /// <summary>
        /// Only Stomp and Swoosh have triggers; any other action plays nothing.
        /// </summary>
        private void OnAction (ShepherdPlayer.EShepherdAction action)
        {
            switch (action)
            {
                case ShepherdPlayer.EShepherdAction.Stomp:
                    ShepherdAnimator.SetTrigger("Hit1");
                    break;
                case ShepherdPlayer.EShepherdAction.Swoosh:
                    ShepherdAnimator.SetTrigger("Hit2");
                    break;
            }
        }
    }
}
