/*
 * Keeps the array of every Sheep found at start, refreshes each sheep's buddy on every physics
 * step, and applies radial launches and shoves to sheep near a point. Both radial methods select
 * sheep by horizontal distance to the epicentre. Closer sheep move faster, and in a launch they
 * also go steeper. SheepList and every loop here read the array filled in Start, so they rely on
 * Start having run.
 */
using UnityEngine;

namespace Sheepsh
{
	public enum GameState
	{
		Start = 0,
		Playing,
		End,
	}


	// Before the sheep, so each has a buddy before its first steering step.
	[DefaultExecutionOrder(-1)]
	public class SheepManager : MonoBehaviourSingleton<SheepManager> {

		public static Sheep[] SheepList
		{
			get { return Instance.AllTheSheep; }
		}

		private Sheep[] AllTheSheep;
		void Start ()
		{
			AllTheSheep = FindObjectsOfType<Sheep>();
		}

		
		void FixedUpdate ()
		{
			UpdateBuddies();
		}

		void UpdateBuddies()
		{
			foreach (var sheep in AllTheSheep)
			{
				var sheepController = sheep.GetComponent<SheepController>();
				sheepController.UpdateBuddy();
			}
				
		}

		public void LaunchSheep( Vector3 epicenter, float radius, float maxHeight)
		{
			foreach (var sheep in AllTheSheep)
			{
				Vector3 posRelative = (sheep.transform.position - epicenter);
				float radialDistance = posRelative.GetHorizontalMagnitude();
				if (radialDistance < radius)
				{
					CharacterMovement mover = sheep.GetComponent<CharacterMovement>();
					// Alpha is 0 at the epicentre and 1 at the radius. The factor
					// (cos(alpha·π)+1)/2 scales the vertical launch speed for maxHeight: 1 at the
					// centre, 0.5 halfway out and 0 at the edge.
					float alpha = radialDistance / radius;
					float initialV = ((Mathf.Cos(alpha * Mathf.PI) + 1.0f) * 0.5f)
						* GGJ2017.ComputeVerticalSpeedForLaunch(maxHeight, mover.GetGravity().y);
					// The angle above the ground runs from 70 degrees at the epicentre to 5 at the
					// edge of the radius.
					float launchAngle = Mathf.Deg2Rad * Mathf.Lerp(5f, 70f, 1 - alpha);
					float yComponent = initialV * Mathf.Sin(launchAngle);
					float xzComponent = initialV * Mathf.Cos(launchAngle);
					Vector3 launchVector = posRelative.GetHorizontalNormal () * xzComponent;
					launchVector.y = yComponent;
					mover.Launch(launchVector, 0.8f);
				}
			}
		}

		public void ShoveTheSheep(Vector3 epicenter, float radius, float speed, float cooldown)
		{
			foreach (var sheep in AllTheSheep)
			{
				Vector3 posRelative = (sheep.transform.position - epicenter);
				// Dropping y makes the shove purely horizontal and turns the radius test into a
				// circle on the ground.
				posRelative.y = 0;
				float radialDistance = posRelative.magnitude;

				if (radialDistance < radius)
				{
					SheepController sheepCont = sheep.GetComponent<SheepController>();
					sheepCont.Shove(posRelative.normalized * speed, cooldown);
				}
			}
		}

		public static bool CanBeBuddies(Sheep a, Sheep b)
		{
			// The only rule is that a sheep cannot be its own buddy.
			return (a != b);
		}
	}
}
