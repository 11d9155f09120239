using UnityEngine;

namespace Sheepsh {
    /// <summary>
    /// Reads one gamepad's axes, feeds camera-relative movement to CharacterMovement and forwards
    /// button presses as shepherd actions.
    /// </summary>
    public class PlayerController : MonoBehaviour
    {

        /********************************************************************************************
        * Variables
        ********************************************************************************************/
        private CharacterMovement MovementComp;
        private ShepherdPlayer ShepherdPlayerComp;

        // Set which controller this should respond to.
        public int ControllerIndex;

        // Store the controller axes in a string.
        private string horizontal;
        private string vertical;
        private string jump;
        private string attackX;
        private string attackY;
        private string attackB;

        private ShepherdAudio audio;

        private bool isPressed;

        private bool XButton;
        private bool YButton;
        private bool BButton;

        /// <summary>
        /// Mirrors the movement mode from the last step so take-off and landing are each handled
        /// once.
        /// </summary>
        private bool isGrounded = false;

        /********************************************************************************************
        * Initializes player controller, the movement component the ShepherdPlayer component and the shepherd audio component.
        * The strings are loaded via controller index. They are used to match the gamepad to the player.
        ********************************************************************************************/

        void Start()
        {
            MovementComp = GetComponent<CharacterMovement>();
            ShepherdPlayerComp = GetComponent<ShepherdPlayer>();
            audio = GetComponent<ShepherdAudio>();

            // If our controllerIndex is set to 0 it will be 0.
            //      - evaluates to "Horizontal0"
            // If our controllerIndex is set to 1 it will be 1.
            //      - evaluates to "Horizontal1"

            horizontal = "Horizontal" + ControllerIndex;
            vertical = "Vertical" + ControllerIndex;
            jump = "Jump" + ControllerIndex;
            attackB = "AttackB" + ControllerIndex;
            attackX = "AttackX" + ControllerIndex;
            attackY = "AttackY" + ControllerIndex;
        }

        /********************************************************************************************
        * FixedUpdate is called once per FixedUpdate() call. This is used to check if the player is on the ground.
        * Movement input is taken relative to the camera.
        * Player Action is computed.
        ********************************************************************************************/
        void FixedUpdate()
        {
            // Edge detection on mode changes: leaving the ground plays the jump sound, touching
            // down runs the land action and sound.
            if (isGrounded && MovementComp.isFalling())
            {
                jumped();
                isGrounded = false;
            }
            else if (!isGrounded && MovementComp.isGrounded())
            {
                landed();
                isGrounded = true;
            }

            // Only the yaw is used, so camera pitch never tilts the input into the ground.
            var CamRotation = Camera.main.transform.eulerAngles;
            // Take both inputs as vector3 horizontal and vertical directions
            var dir = new Vector3(Input.GetAxis(horizontal), 0.0f, Input.GetAxis(vertical));
            // Rotate the input direction by the camera's yaw
            dir = Quaternion.Euler(0.0f, CamRotation.y, 0.0f) * dir;
            // Normalization time boi
            dir = dir.normalized * Mathf.Min(dir.magnitude, 1f);

            MovementComp.AddMovementVector(dir);

            // if you're pushing jump d0 jump
            if (Mathf.Abs(Input.GetAxis(jump)) > 0.0f)
            {
                // make sure the button is not toggled...
                if (!isPressed)
                {
                    // isPressed is set only when a jump happens, so holding jump in the air still
                    // jumps on landing.
                    if (MovementComp.isGrounded())    // you can jump as much as you want on the ground
                    {
                        MovementComp.Jump();
                        isPressed = true;
                    }
                }
            }
            else
            {
                isPressed = false;
            }

            bool wasX = XButton;
            bool wasY = YButton;
            bool wasB = BButton;

            // Any nonzero axis value counts as pressed; actions fire only on the press edge, not
            // while held.
            XButton = Mathf.Abs(Input.GetAxis(attackX)) > 0.0f;
            YButton = Mathf.Abs(Input.GetAxis(attackY)) > 0.0f;
            BButton = Mathf.Abs(Input.GetAxis(attackB)) > 0.0f;

            if (XButton && !wasX)
            {
                ShepherdPlayerComp.DoXButtonAction();
            }
            if (YButton && !wasY)
            {
                ShepherdPlayerComp.DoYButtonAction();
            }
            if (BButton && !wasB)
            {
                ShepherdPlayerComp.DoBButtonAction();
            }
        }


        private void jumped()
        {
            audio.jumped();
        }

        private void landed()
        {
            ShepherdPlayerComp.DoLandAction();
            audio.landed();
        }
    }

}
