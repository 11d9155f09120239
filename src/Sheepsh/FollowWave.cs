/*
 * Makes the object ride the wave field: each frame it keeps its starting local x and z and offsets
 * its starting local y by the wave height under its world position.
 */
using UnityEngine;

namespace Sheepsh
{
	public class FollowWave : MonoBehaviour {

		// ********************* //
		// *** MEMBERS/FIELDS ** //
		// ********************* //
		private Vector3 startLocalPosition;

		// ************* //
		// *** EVENTS ** //
		// ************* //
		private void Start()
		{
			startLocalPosition = transform.localPosition;
		}
		private void Update()
		{
			
			// Height runs from -3 to 3. The 0..1 normalized height has 0.5 taken off and is then
			// multiplied by 6.
			float height = Waves.Instance.GetHeightForWorldPawn(transform.position);
			transform.localPosition = new Vector3(startLocalPosition.x, startLocalPosition.y + height, startLocalPosition.z);
		}


	}
}
