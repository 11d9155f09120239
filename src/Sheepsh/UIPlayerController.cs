/*
 * Reads the buttons of one controller, chosen by ControllerIndex, and passes each new press to the
 * start screen. Start builds the input axis names by appending the index, so it must run before
 * FixedUpdate reads them. Each physics step saves the previous button states and then samples the
 * axes. A StartScreen action is called only when a button goes from released to pressed, so
 * holding a button fires its action once.
 */
using UnityEngine;

namespace Sheepsh
{
	public class UIPlayerController : MonoBehaviour
	{
		public int ControllerIndex;
		private string horizontal;
		private string vertical;
		private string jump;
		private string attackX;
		private string attackY;
		private string attackB;

		private bool XButton;
		private bool YButton;
		private bool BButton;
		private bool AButton;

		// ************* //
		// *** EVENTS ** //
		// ************* //
		void Start()
		{
			horizontal = "Horizontal" + ControllerIndex;
			vertical = "Vertical" + ControllerIndex;
			jump = "Jump" + ControllerIndex;
			attackB = "AttackB" + ControllerIndex;
			attackX = "AttackX" + ControllerIndex;
			attackY = "AttackY" + ControllerIndex;
		}

		bool lastFrameXButton;
		bool lastFrameYButton;
		bool lastFrameBButton;
		bool lastFrameAButton;
		void FixedUpdate()
		{
			lastFrameXButton = XButton;
			lastFrameYButton = YButton;
			lastFrameBButton = BButton;
			lastFrameAButton = AButton;
			// Any nonzero axis value, of either sign, counts as pressed. The A button is read from
			// the jump axis.
			XButton = (Mathf.Abs(Input.GetAxis(attackX)) > 0);
			YButton = (Mathf.Abs(Input.GetAxis(attackY)) > 0);
			BButton = (Mathf.Abs(Input.GetAxis(attackB)) > 0);
			AButton = (Mathf.Abs(Input.GetAxis(jump)) > 0);

			StartScreen screen = StartScreen.Instance;

			if(XButton && !lastFrameXButton)
			{
				screen.DoXButtonAction(ControllerIndex);
			}

			if(YButton && !lastFrameYButton)
			{
				screen.DoYButtonAction(ControllerIndex);
			}

			if(BButton && !lastFrameBButton)
			{
				screen.DoBButtonAction(ControllerIndex);
			}

			if(AButton && !lastFrameAButton)
			{
				screen.DoAButtonAction(ControllerIndex);
			}
		}
	}

}
