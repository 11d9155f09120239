/*
 * Moves a character by its own velocity rather than through physics forces. Each fixed step
 * applies ground friction, adds the steering input a controller has set, sweeps the rigidbody
 * along the velocity and slides off whatever it hits, then turns the body toward its horizontal
 * heading. Two modes split the sweep logic: grounded snaps to and slides along the floor, and
 * falling adds gravity. Each sweep may switch modes and pass leftover time to another pass, up to
 * three per step. Input must be resupplied every step because it is cleared afterward; Launch,
 * Jump and AddImpulse change the velocity directly.
 */
using UnityEngine;
using System.Linq;

namespace Sheepsh
{
    public class CharacterMovement : MonoBehaviour {

        public enum EMode
        {
            Grounded,
            Falling,
        }
        public delegate void OnJumpEvent ();
        public delegate void OnLaunchEvent ();

        /// <summary>
        /// While set, HandleInputs ignores steering and ground friction uses
        /// OutOfControlDeceleration instead of GroundDeceleration.
        /// </summary>
        public bool OutOfControl = false;
        /// <summary>
        /// Lowest normal y a surface may have and still count as floor; Start derives it from
        /// MaxFloorAngle, e.g. 45° gives cos 45° ≈ 0.707.
        /// </summary>
        private float MinFloorY;
        /// <summary>
        /// Starts as Falling, so the first steps drop the character until a sweep hits a floor.
        /// </summary>
        private EMode Mode = EMode.Falling;

        // ---- COMPONENTS --------------------------
        private Collider ColliderComp;
        private SphereCollider SphereComp;
        private CapsuleCollider CapsuleComp;
        private Rigidbody BodyComp;

        private int CollidableLayers;

        // ---- MOVEMENT VARIABLES --------------------------
        private Vector3 Velocity = Vector3.zero;
        /// <summary>
        /// Set by AddMovementVector and reset to zero after each step; its horizontal length scales
        /// the speed cap, and the damping step reads it too.
        /// </summary>
        private Vector3 ControlMoveInput = Vector3.zero ;

        // ---- GROUND ---------------------------------
        [Header ("Ground")]
        [SerializeField]
        private float FloorTestDist = 0.1f;
        [SerializeField]
        private float FloorFloatingHeight = 0.03f;
        [SerializeField]
        private float MaxFloorAngle = 45f;
        [SerializeField]
        private float GroundDeceleration = 60f;
        [SerializeField]
        private float OutOfControlDeceleration = 1f;
        /// <summary>
        /// Normal of the floor found by the latest FindFloor call, or zero when none was found;
        /// grounded moves are projected onto it.
        /// </summary>
        private Vector3 FloorNormal = Vector3.zero;

        // ---- MOVEMENT ---------------------------------
        [Header ("Movement")]
        [SerializeField]
        private float MaxAccleration = 35f; // [m/s²]
        [SerializeField]
        private float MaxSpeed = 10;    // [m/s]
        [SerializeField]
        private float RotationStrength = 15;

        // ---- AERIAL -------------------------------------
        [Header ("Aerial")]
        [SerializeField]
        private float JumpHeight = 5;
        [SerializeField]
        private float JumpSpeedMultiplier = 1;
        [SerializeField]
        private float GravityMultiplier = 1;
        [SerializeField]
        private float AirSteering = 0.2f;

        // ---- LAND BOUNCE -------------------------------------
        [Header("LandBounce")]
        [SerializeField]
        private float LandBounceSpeedThreshold = -1;
        [SerializeField]
        private float LandBounceRestitution = 0.5f;

        // ---- EVENTS -------------------------------------
        public OnJumpEvent OnJumped = delegate() {};
        public OnLaunchEvent OnLaunched = delegate() {};


        /********************************************************************************************
        * Init
        ********************************************************************************************/
        void Start () {
            ColliderComp = GetComponent<Collider>();
            SphereComp = GetComponent<SphereCollider>();
            CapsuleComp = GetComponent<CapsuleCollider>();
            BodyComp = GetComponent<Rigidbody>();

            CollidableLayers = ~LayerMask.GetMask("Sheep", "Player");
            MinFloorY = Mathf.Cos(Mathf.Deg2Rad * MaxFloorAngle);
        }

        /********************************************************************************************
        * Movement update
        ********************************************************************************************/
        void FixedUpdate ()
        {
            MovementUpdate(Time.fixedDeltaTime);
        }

        /// <summary>
        /// Friction runs before input so this step's input can cancel it, and input is applied
        /// before the sweep so it moves the body this same step. The 3 caps how many
        /// sweep-and-slide passes one step may take.
        /// </summary>
        void MovementUpdate (float deltaTime) {

            UpdateDamping(deltaTime);
            HandleInputs(deltaTime);
            PerformMovement(deltaTime, 3);
            UpdateRotation(deltaTime);

            ControlMoveInput = Vector3.zero;
        }

        /// <summary>
        /// Friction cuts speed by deceleration*deltaTime, less the more the input points along the
        /// velocity. Example: speed 5, GroundDeceleration 60, deltaTime 0.02 and no input give 5 -
        /// 1.2 = 3.8; input of length 0.5 along the velocity sets damping to 0.5 and gives 4.4;
        /// input opposite the velocity leaves full friction. Speeds of 0.01 or less are left alone,
        /// so a near-zero vector is never normalized.
        /// </summary>
        void UpdateDamping (float deltaTime) {
            
            // damping when on ground
            if (Mode == EMode.Grounded && Velocity.sqrMagnitude > 0.0001f)
            {
                float damping = 1f;
                if (ControlMoveInput != Vector3.zero && !OutOfControl)
                {
                    damping *= 1f - Mathf.Max(Vector3.Dot(ControlMoveInput, Velocity.normalized), 0f);
                }

                float l = Velocity.magnitude;
                float deceleration = OutOfControl ? OutOfControlDeceleration : GroundDeceleration;
                l = Mathf.Max(0f, l - deceleration * damping * deltaTime);
                Velocity = Velocity.normalized * l;
            }
        }
        
        void HandleInputs(float deltaTime)
        {
            if (OutOfControl)
            {
                return;
            }
            // The cap is MaxSpeed, except in the air when the character already moves faster
            // horizontally, where its current horizontal speed becomes the cap. Either is then
            // scaled by how far the input is pushed: MaxSpeed 10 with input length 0.5 caps at 5,
            // and falling at 14 with the same input caps at 7.
            bool ShouldUseInitialForwardVel = GGJ2017.GetHorizontalMagnitude(Velocity) > MaxSpeed;
            float MaxControlVelocity = (Mode == EMode.Falling && ShouldUseInitialForwardVel)
                ? GGJ2017.GetHorizontalMagnitude(Velocity) : MaxSpeed;
            MaxControlVelocity *= GGJ2017.GetHorizontalMagnitude(ControlMoveInput);
            

            Vector3 AccelerationVector = ControlMoveInput * MaxAccleration;
            // In the air only AirSteering of the acceleration applies, e.g. 35 * 0.2 = 7 m/s².
            if (isFalling()) AccelerationVector *= AirSteering;

            Velocity += AccelerationVector * deltaTime;
            Velocity = GGJ2017.ClampVectorLengthHorizontal(Velocity, MaxControlVelocity);
        }

        /// <summary>
        /// Each pass runs the current mode's update with the remaining time. Those updates call
        /// back here with the time their sweep left over and one fewer pass, so a single step can
        /// fall, land and slide; it stops when the time or the passes run out.
        /// </summary>
        void PerformMovement (float timeRemain, int iterations)
        {
            if (timeRemain <= 0f || iterations <= 0) return;

            switch (Mode)
            {
                case EMode.Grounded:
                    UpdateGrounded(timeRemain, iterations);
                    break;

                case EMode.Falling:
                    UpdateFalling(timeRemain, iterations);
                    break;
            }
        }
        
        void UpdateGrounded(float timeRemain, int iterations)
        {
            Vector3 moveVel = Velocity * timeRemain;

            // check floor every step
            RaycastHit floorHit;
            // The floor probe comes first. The body moves down by the hit distance minus
            // FloorFloatingHeight so it hovers that high, e.g. a hit at 0.08 moves it down 0.05,
            // and a hit closer than 0.03 lifts it.
            if (FindFloor(out floorHit))
            {
                float floatingDelta = floorHit.distance - FloorFloatingHeight;
                transform.position += Vector3.down * floatingDelta;
            }
            else
            {
                // With no floor within FloorTestDist the mode flips and the rest of this step's
                // time is dropped, so falling starts on the next step.
                Mode = EMode.Falling;
                return;
            }

            // slope
            if (FloorNormal != Vector3.zero)
            {
                // Projecting onto the floor plane makes the move follow a slope instead of pushing
                // into it or off it.
                moveVel = Vector3.ProjectOnPlane(moveVel, FloorNormal);
            }

            RaycastHit hitInfo;
            if (SweepTest(moveVel, out hitInfo))
            {
                // Haxx: sometimes result.distance returns weird values... so don't rely much on it for the time delta
				timeRemain *= 1 - hitInfo.distance / moveVel.magnitude;
                // The body stops 0.01 short of the contact point; a zero-distance hit moves
                // nothing and only redirects the velocity.
                if (hitInfo.distance > 0)
                {
                    moveVel = moveVel.normalized * (hitInfo.distance - 0.01f);
                    transform.position += moveVel;
                }

                // Removing the velocity component that points into the hit surface lets the next
                // pass slide along it with the leftover time.
                Velocity = ComputeSlideVector(Velocity, hitInfo.normal);
            }
            else
            {
                // With no hit the whole move is made, and zero time ends the passes.
                timeRemain = 0;
                transform.position += moveVel;
            }

            // Rechecks the floor after the move, which also refreshes FloorNormal for the next
            // pass.
            if (!FindFloor()) Mode = EMode.Falling;

            PerformMovement(timeRemain, iterations - 1);
        }



        void UpdateFalling(float deltaTime, int iterations)
        {
            // Gravity is applied before the sweep, so this pass moves with the updated velocity.
            Velocity += GetGravity() * deltaTime;

            Vector3 moveVel = Velocity * deltaTime;

            RaycastHit hitInfo;
            if (SweepTest(moveVel, out hitInfo))
            {
                float remainTime = deltaTime;

                // move a little bit (hits
                if ( hitInfo.distance >= 0)
                {
                    // Same leftover-time split and 0.01 stand-off as the grounded sweep.
                    remainTime = deltaTime * (1 - hitInfo.distance / moveVel.magnitude);
                    Vector3 initialVel = Velocity;
                    moveVel = moveVel.normalized * (hitInfo.distance - 0.01f);
                    transform.position += moveVel;

                    Velocity = ComputeSlideVector(Velocity, hitInfo.normal);
                    // Landing splits the velocity it had before the hit into a part along the
                    // floor and a part into it. On flat ground (3,-8,0) splits into (3,0,0) and
                    // (0,-8,0); with threshold 1 and restitution 0.5 the result is (3,4,0). Below
                    // the threshold the slid velocity stands, and the mode becomes Grounded either
                    // way.
                    if (IsFloor(hitInfo))
                    {
                        
                        Vector3 InitialVelocitySlideOnFloor = Vector3.ProjectOnPlane(initialVel, hitInfo.normal);
                        Vector3 VelocityDiff = initialVel - InitialVelocitySlideOnFloor;

                        if (LandBounceSpeedThreshold > 0 &&
                            VelocityDiff.magnitude > LandBounceSpeedThreshold)
                        {
                             
                            Velocity = InitialVelocitySlideOnFloor - VelocityDiff * LandBounceRestitution;
                        }
                        

                        SetMode(EMode.Grounded);
                    }
                    else
                    {
                        // A wall, or a slope too steep to stand on, pushes the body out along its
                        // normal by FloorFloatingHeight, and the character keeps falling.
                        transform.position += hitInfo.normal * FloorFloatingHeight;
                    }

                    PerformMovement(remainTime, iterations - 1);
                }
            }
            else
            {
                transform.position += moveVel;
            }
        }

        // ---- FUNCTION HELPERS ----------------------------------------
        Vector3 ComputeSlideVector(Vector3 delta, Vector3 normal)
        {
            return Vector3.ProjectOnPlane(delta, normal);
        }

        bool FindFloor ()
        {
            RaycastHit hitInfo;
            return FindFloor(out hitInfo);
        }

        bool FindFloor (out RaycastHit hitInfo) {

            // Floor is found by sweeping the body down FloorTestDist; a hit that is too steep
            // counts as no floor and clears FloorNormal.
            if (SweepTest(Vector3.down * FloorTestDist, out hitInfo))
            {
                if (IsFloor(hitInfo))
                {
                    FloorNormal = hitInfo.normal;
                    return true;
                }
            }

            FloorNormal = Vector3.zero;
            return false;
        }

        bool IsFloor (RaycastHit hitInfo)
        {
            // Strict test: with 45° a 30° slope (normal y ≈ 0.866) is floor, and a 60° one (0.5)
            // is not.
            if (hitInfo.normal.y > MinFloorY)
            {
                return true;
            }

            return false;
        }

        void SetMode (EMode mode)
        {
            Mode = mode;
        }

        void UpdateRotation (float deltaTime)
        {
            Vector3 TargetRotation = Velocity;
            TargetRotation.y = 0;
            
            // Horizontal speeds up to 0.1 skip turning, which also keeps LookRotation away from a
            // zero vector. Otherwise each step closes deltaTime*RotationStrength of the gap, e.g.
            // 0.02*15 = 0.3, capped at 1.
            if (TargetRotation.magnitude > 0.1f)
            {
                Quaternion LookRot = Quaternion.LookRotation(TargetRotation, Vector3.up);
                transform.rotation = Quaternion.Lerp(transform.rotation, LookRot, Mathf.Min( (deltaTime * RotationStrength), 1f) );
            }
        }

        float GetColliderRadius ()
        {
            // The sphere is used before the capsule when both exist; with neither, the gizmos use
            // 0.
            if (SphereComp) return SphereComp.radius;
            if (CapsuleComp) return CapsuleComp.radius;
            return 0;
        }
        float GetColliderHalfHeight ()
        {
            if (SphereComp) return SphereComp.radius;
            if (CapsuleComp) return CapsuleComp.height / 2.0f;
            return 0;
        }



        public Vector3 GetGravity ()
        {
            return Physics.gravity * GravityMultiplier;
        }

        bool SweepTest (Vector3 delta, out RaycastHit hitInfo)
        {
            // Sweeps the whole rigidbody shape along the move's direction for its length; trigger
            // colliders never block it.
            return BodyComp.SweepTest(delta.normalized, out hitInfo, delta.magnitude, QueryTriggerInteraction.Ignore);
        }


        // -------- PUBLIC ------------------------------------
        public void AddMovementVector (Vector3 vec)
        {
            ControlMoveInput = vec;

        }

        public void Launch (Vector3 launchVel, float existRatio=1f)
        {
            // Launch acts only on the ground. Its vertical part is floored at 0 so it never pushes
            // down, and existRatio keeps that share of the old velocity: 0 replaces it, 1 adds to
            // it.
            if (Mode == EMode.Grounded)
            {
                launchVel.y = Mathf.Max(0, launchVel.y);
                Velocity *= existRatio;
                Velocity += launchVel;
                Mode = EMode.Falling;
            }
        }

        public void Jump ()
        {
            // There is no mode check here, so callers decide when jumping is allowed. Horizontal
            // velocity is scaled by JumpSpeedMultiplier and the vertical part replaced, and
            // nothing happens unless the helper returns a positive speed.
            float LaunchSpeed = GGJ2017.ComputeVerticalSpeedForLaunch(JumpHeight, GetGravity().y);
            if (LaunchSpeed > 0)
            {
                Velocity *= JumpSpeedMultiplier;
                Velocity.y = LaunchSpeed;

                // Subscribers run before the mode switch, so they still see the character as
                // grounded.
                OnJumped();

                // force falling mode
                Mode = EMode.Falling;
            }
        }

        public void AddImpulse (Vector3 impulse)
        {
            Velocity += impulse;
        }

        void OnDrawGizmos ()
        {
            if (!Application.isPlaying) return;

            // test capsule
            Color capsuleColor = Mode == EMode.Falling ? Color.red : Color.yellow;
            capsuleColor.a = 0.5f;
            Gizmos.color = capsuleColor;
            if (SphereComp) Gizmos.DrawSphere(transform.position, GetColliderRadius() * 1.1f);
            else if (CapsuleComp)
            {
                Gizmos.DrawSphere(transform.position + Vector3.down * (GetColliderHalfHeight() - GetColliderRadius()), GetColliderRadius() * 1.1f);
                Gizmos.DrawSphere(transform.position + Vector3.up * (GetColliderHalfHeight() - GetColliderRadius()), GetColliderRadius() * 1.1f);
            }

            // velocity
            Gizmos.color = Color.red;
            Vector3 arrowBase = transform.position + Vector3.up * GetColliderHalfHeight() * 1.5f;
            Gizmos.DrawSphere(arrowBase, 0.05f);
            // The red line shows velocity and the green line just above it shows this step's
            // input; the floor normal is drawn at three times its length from the collider bottom.
            Gizmos.DrawLine(arrowBase, arrowBase + Velocity);

            arrowBase.y += 0.1f;
            Gizmos.color = Color.green;
            Gizmos.DrawLine(arrowBase, arrowBase + ControlMoveInput);

            // floor normal
            Gizmos.color = Color.red;
            Vector3 floorBase = transform.position + Vector3.down * GetColliderHalfHeight();
            Gizmos.DrawLine(floorBase, floorBase + FloorNormal * 3);
        }

        public bool isFalling ()
        {
            return Mode == EMode.Falling;
        }

        public bool isGrounded ()
        {
            return Mode == EMode.Grounded;
        }

        public Vector3 GetVelocity ()
        {
            return Velocity;
        }
    }
}
