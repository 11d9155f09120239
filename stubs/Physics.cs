// Stand-in for Unity: physics queries and trigger events on colliders' boxes, and the camera.
// Every collider is the box around it, aligned with the world axes; the stand-in moves no bodies.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum QueryTriggerInteraction
    {
        UseGlobal,
        Ignore,
        Collide,
    }

    public struct Ray
    {
        public Vector3 origin;
        public Vector3 direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }
    }

    public struct RaycastHit
    {
        public float distance;
        public Vector3 normal;
        public Vector3 point;
        public Collider collider;
    }

    public abstract class Collider : Component
    {
        public bool isTrigger;

        /// <summary>Half the size of the collider's world box.</summary>
        internal abstract Vector3 Extents { get; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = new Vector3(1, 1, 1);
        internal override Vector3 Extents => Vector3.Scale(size, transform.lossyScale) * 0.5f;
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;

        internal override Vector3 Extents
        {
            get
            {
                Vector3 scale = transform.lossyScale;
                float r = radius * Mathf.Max(scale.x, Mathf.Max(scale.y, scale.z));
                return new Vector3(r, r, r);
            }
        }
    }

    public class CapsuleCollider : Collider
    {
        public float radius = 0.5f;
        public float height = 2;

        internal override Vector3 Extents
        {
            get
            {
                Vector3 scale = transform.lossyScale;
                float r = radius * Mathf.Max(scale.x, scale.z);
                return new Vector3(r, Mathf.Max(height * 0.5f, radius) * scale.y, r);
            }
        }
    }

    public class Rigidbody : Component
    {
        public bool SweepTest(Vector3 direction, out RaycastHit hitInfo, float maxDistance, QueryTriggerInteraction queryTriggerInteraction)
        {
            Collider own = GetComponent<Collider>();
            // UseGlobal counts as Collide here, so triggers are hit; Unity decides UseGlobal by
            // Physics.queriesHitTriggers.
            return Physics.Cast(transform.position, own.Extents, direction, maxDistance, own,
                queryTriggerInteraction != QueryTriggerInteraction.Ignore, out hitInfo);
        }
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        // Boxes that touch within this distance neither overlap nor block a move along them.
        const float Skin = 1e-4f;
        static readonly Dictionary<Collider, List<Collider>> contacts = new Dictionary<Collider, List<Collider>>();

        public static bool Raycast(Ray ray, out RaycastHit hitInfo) =>
            Cast(ray.origin, Vector3.zero, ray.direction, float.PositiveInfinity, null, true, out hitInfo);

        /// <summary>
        /// Moves a box of the given extents from a point along a direction and finds the nearest
        /// collider it meets, skipping those that it overlaps at the start.
        /// </summary>
        internal static bool Cast(Vector3 from, Vector3 extents, Vector3 direction, float maxDistance, Collider self, bool triggers, out RaycastHit hitInfo)
        {
            hitInfo = new RaycastHit { distance = float.PositiveInfinity };
            foreach (Collider other in Object.FindObjectsOfType<Collider>())
            {
                if (other == self || (other.isTrigger && !triggers)) continue;
                Vector3 centre = other.transform.position, half = other.Extents, reach = half + extents;
                if (Overlaps(centre - from, reach)) continue;
                float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
                int axis = -1;
                for (int i = 0; i < 3; i++)
                {
                    float low = centre[i] - reach[i] - from[i], high = centre[i] + reach[i] - from[i];
                    if (Math.Abs(direction[i]) < 1e-9f)
                    {
                        if (low < -Skin && high > Skin) continue;
                        exit = float.NegativeInfinity;
                        break;
                    }
                    float near = Math.Min(low / direction[i], high / direction[i]), far = Math.Max(low / direction[i], high / direction[i]);
                    if (near > enter)
                    {
                        enter = near;
                        axis = i;
                    }
                    exit = Math.Min(exit, far);
                }
                float distance = Math.Max(enter, 0);
                if (axis < 0 || enter > exit || exit <= Skin || distance > maxDistance || distance >= hitInfo.distance) continue;
                var normal = new Vector3(axis == 0 ? 1 : 0, axis == 1 ? 1 : 0, axis == 2 ? 1 : 0) * -Math.Sign(direction[axis]);
                Vector3 at = from + direction * distance;
                hitInfo = new RaycastHit
                {
                    distance = distance,
                    normal = normal,
                    point = new Vector3(Mathf.Clamp(at.x, centre.x - half.x, centre.x + half.x),
                        Mathf.Clamp(at.y, centre.y - half.y, centre.y + half.y), Mathf.Clamp(at.z, centre.z - half.z, centre.z + half.z)),
                    collider = other,
                };
            }
            return hitInfo.collider != null;
        }

        // Two boxes overlap when the gap between their centres is under their summed extents.
        static bool Overlaps(Vector3 gap, Vector3 reach)
        {
            return Math.Abs(gap.x) < reach.x - Skin && Math.Abs(gap.y) < reach.y - Skin && Math.Abs(gap.z) < reach.z - Skin;
        }

        /// <summary>
        /// Sends OnTriggerEnter and OnTriggerExit to a trigger's scripts as other colliders start
        /// and stop overlapping it. A collider that goes inactive leaves without a message.
        /// </summary>
        internal static void UpdateTriggers()
        {
            Collider[] colliders = Object.FindObjectsOfType<Collider>();
            foreach (Collider trigger in colliders.Where(c => c.isTrigger))
            {
                Vector3 centre = trigger.transform.position, extents = trigger.Extents;
                var now = colliders.Where(c => !c.isTrigger && Overlaps(c.transform.position - centre, c.Extents + extents)).ToList();
                List<Collider> before = contacts.TryGetValue(trigger, out var known) ? known : new List<Collider>();
                contacts[trigger] = now;
                // Only the trigger's own object gets a message here, and only about non-trigger
                // colliders. Unity also sends it to the other collider's object, needs a Rigidbody
                // on one of the two, and sends OnTriggerStay, which this stub never does.
                foreach (Collider entered in now.Except(before)) EngineLoop.SendToAll(trigger.gameObject, "OnTriggerEnter", entered);
                foreach (Collider left in before.Except(now).Where(c => c.gameObject.activeInHierarchy))
                {
                    EngineLoop.SendToAll(trigger.gameObject, "OnTriggerExit", left);
                }
            }
            foreach (Collider gone in contacts.Keys.Where(t => !t.gameObject.activeInHierarchy).ToList()) contacts.Remove(gone);
        }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60;
        /// <summary>
        /// Fixed at 1920 by 1080 here; Unity gives the pixel size of the camera's viewport on the
        /// current screen.
        /// </summary>
        public int pixelWidth => 1920;
        public int pixelHeight => 1080;

        /// <summary>The first enabled camera on an active object tagged MainCamera.</summary>
        public static Camera main =>
            GameObject.FindGameObjectsWithTag("MainCamera").Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);

        // A perspective camera; the screen's origin is its bottom left corner.
        public Ray ScreenPointToRay(Vector3 position)
        {
            float tan = (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            var direction = new Vector3((2 * position.x / pixelWidth - 1) * tan * pixelWidth / pixelHeight,
                (2 * position.y / pixelHeight - 1) * tan, 1);
            // The ray starts at the camera's position; Unity starts it on the camera's near clip
            // plane.
            return new Ray(transform.position, transform.rotation * direction);
        }
    }
}
