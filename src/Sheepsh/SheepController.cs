/*
 * Steers a sheep by giving its movement component a fresh input every fixed step. The input
 * combines a pull or push toward one buddy sheep, a push away from each nearby player, and a
 * sideways wobble that oscillates over time. Scary waves override this by shoving the sheep, which
 * takes steering away until a timed callback hands it back. The buddy is set only by UpdateBuddy,
 * and each sheep draws its own buddy spacing, wobble period and player-avoidance weight once at
 * start.
 */
using UnityEngine;
using System.Linq;

namespace Sheepsh
{
    public class SheepController : MonoBehaviour 
    {
        private Sheep SheepComponent;
        private CharacterMovement MovementComponent;
        private Sheep Buddy;
        private PlayerController PlayerControllerComp;

        // Could be parametrized if we want
        private float BuddyTargetDist;
        private float MeanderPeriod;
        private float AvoidPlayerWeight;


        /********************************************************************************************
        * Init
        ********************************************************************************************/
        void Start()
        {
            SheepComponent = GetComponent<Sheep>();
            MovementComponent = GetComponent<CharacterMovement>();
            PlayerControllerComp = FindObjectOfType<PlayerController>();

            // Find something to do when you're dumb
            BuddyTargetDist = Random.Range(1.25f, 5f);
            MeanderPeriod = Random.Range(1f, 2f);
            AvoidPlayerWeight = Random.Range(1f, 2f);
            
        }


        /********************************************************************************************
        * Movement update
        ********************************************************************************************/
        void FixedUpdate () 
        {
            // Waves scare sheep here
            var wave = Waves.Instance.GetFirstAffectingWaveOfType(transform.position, Wave.Type.Scary);
            // Each step inside a scary wave shoves again with a 1-second cooldown, and Shove
            // cancels the previous timer, so control returns one second after the last affected
            // step.
            if (wave != null)
            {
                // Push grows with distance from the wave centre times its decayed strength.
                Shove((transform.position - wave.WorldPosition) * 0.5f * wave.GetCurrentDecayedStrength(), 1f);

                Debug.DrawLine(transform.position + new Vector3(0f, 5f, 0f), wave.WorldPosition + new Vector3(0, 5, 0));
            }
            
                    
                    
            // Buddiesh doin'
            Vector3 buddyVec = Buddy != null ? ComputeAvoidance(Buddy.transform, BuddyTargetDist, true) : Vector3.zero;
                    

            // Player avoidish doin'
            Vector3 playerVec = Vector3.zero;
            // Every player in the scene is found again each step and their pushes add up, each
            // acting only within 4 units.
            var HerdingDogs = FindObjectsOfType<PlayerController>();
            foreach (var player in HerdingDogs)
            {
                playerVec += ComputeAvoidance(player.transform, 4.0f, false);
            }


            var totalVec = buddyVec + playerVec * AvoidPlayerWeight;
            // The wobble runs sideways to the combined steering and scales with it, so a sheep
            // with nothing to steer by does not wobble. With period 1.5 it repeats about every 9.4
            // seconds, and because it is added after the clamp the input can exceed length 1.
            var sidevec = Vector3.Cross(totalVec, Vector3.up);
            var meanderVec = sidevec * Mathf.Cos(Time.time / MeanderPeriod) * 0.3f;

            totalVec = GGJ2017.ClampVectorLengthHorizontal(totalVec, 1.0f);
            MovementComponent.AddMovementVector(totalVec + meanderVec);
    
        }

        
        /// <summary>
        /// Picks the nearest sheep by squared distance among those SheepManager allows as buddies;
        /// the null check makes the first eligible one the starting candidate.
        /// </summary>
        public void UpdateBuddy()
        {
            Sheep[] sheepList = SheepManager.SheepList;
            float MinDistBuddies = float.MaxValue;
            Buddy = null;

            for (int i = 0; i < sheepList.Length; i++)
            {
                // Buddy stays null when no sheep qualifies, and steering then leaves it out.
                if (!SheepManager.CanBeBuddies(SheepComponent, sheepList[i])) continue;

                Vector3 vec = sheepList[i].transform.position - SheepComponent.transform.position;
                float dist = vec.sqrMagnitude;
                if (Buddy == null || dist < MinDistBuddies)
                {
                    Buddy = sheepList[i];
                    MinDistBuddies = dist;
                }
            }
        }
        
        
        /// <summary>
        /// Works in the horizontal plane only. The weight stays zero beyond 1.5 times
        /// targetDistance, so a buddy out of that range has no pull at all.
        /// </summary>
        private Vector3 ComputeAvoidance(Transform other, float targetDistance, bool magnetic)
        {
            // init
            Vector3 action = other.position - SheepComponent.transform.position;
            action.y = 0;
            float distance = action.magnitude;
            float maxRange = targetDistance * 1.5f;

            float weight = 0f;

            if (distance < maxRange)
            {
                // Negative weights push away from the other, positive ones pull toward it: at 0 the
                // weight is -2, at half targetDistance about -1.21, at targetDistance 0, and at 1.5
                // times it about 0.71.
                weight = -Mathf.Cos((distance / targetDistance) * Mathf.PI * 0.5f) - Mathf.Max(0f, 1f - (distance / targetDistance));
            }
            
            if (distance > targetDistance)
            {
                if (magnetic)
                {
                    // Beyond targetDistance the buddy pulls the sheep back, and the pull is capped
                    // at 0.3.
                    weight = Mathf.Min(weight, 0.3f);
                }
                else
                {
                    // Players only ever repel: beyond targetDistance they contribute nothing.
                    return Vector3.zero;
                }
            }

            // The result's length is the weight's size, at most 2 when touching; a zero horizontal
            // offset gives a zero vector.
            return action.normalized * weight;
        }



        /********************************************************************************************
        * Shovage
        ********************************************************************************************/
        private void FinishShove()
        {
            MovementComponent.OutOfControl = false;
        }

        public void Shove (Vector3 impulse, float cooldown)
        {
            // Cancelling first makes repeated shoves extend the out-of-control time instead of
            // letting an earlier timer end it.
            CancelInvoke("FinishShove");
            MovementComponent.OutOfControl = true;
            MovementComponent.AddImpulse(impulse);
            Invoke("FinishShove", cooldown);
        }


        void OnDrawGizmos ()
        {
            if (!Application.isPlaying) return;

            Gizmos.color = Color.magenta;
            Vector3 arrowBase = transform.position + Vector3.up * 1.5f;
            Gizmos.DrawSphere(arrowBase, 0.1f);
            // Scene-view line from above the sheep to its current buddy.
            if (Buddy != null) Gizmos.DrawLine(arrowBase, Buddy.transform.position);
        }
    }
}
