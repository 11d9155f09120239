/*
 * Left-clicking raycasts from the cursor and launches sheep within radius 5, peak height 12,
 * around the hit point.
 */
using UnityEngine;

public class InputTest : MonoBehaviour
{
	private void Update()
	{
		if (Input.GetMouseButtonDown(0))
		{
			RaycastHit hit;
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			if (Physics.Raycast(ray, out hit))
			{
				Sheepsh.SheepManager.Instance.LaunchSheep(hit.point, 5, 12);
			}
		}
	}
}
