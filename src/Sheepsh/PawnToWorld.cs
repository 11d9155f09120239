/*
 * While the parent CharacterMovement reports it is grounded, sets this object's local y to the
 * wave height at its world position.
 */
using UnityEngine;

namespace Sheepsh
{
	public class PawnToWorld : MonoBehaviour {

		CharacterMovement mov;
		void Start () {
			mov = GetComponentInParent<CharacterMovement>();

		}

		void Update () {
			if (mov.isGrounded()) {
				float height = Waves.Instance.GetHeightForWorldPawn(transform.position);
				transform.localPosition = new Vector3(transform.localPosition.x, height, transform.localPosition.z);
			}
		}
	}

}
