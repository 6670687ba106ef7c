// Stand-in for the contacts Unity's physics engine would report: the host delivers them here (no collision
// detection exists), as OnCollision*/OnTrigger* messages to both objects and OnJointBreak for a broken joint.
namespace UnityEngine
{
    public enum HostContact
    {
        Enter,
        Exit
    }

    public static partial class Host
    {
        /// <summary>
        /// A contact between a and b: each side gets OnCollisionEnter with a Collision describing the
        /// other. relativeVelocity is a's velocity relative to b (b gets it negated); the point is a's
        /// position and the normal points from b towards a (negated for b).
        /// </summary>
        public static void Hit(GameObject a, GameObject b, Vector3 relativeVelocity)
        {
            Vector3 p = a.transform.position;
            Vector3 normal = (a.transform.position - b.transform.position).normalized;
            if (normal == Vector3.zero)
                normal = relativeVelocity == Vector3.zero ? Vector3.up : -relativeVelocity.normalized;

            string message = "OnCollisionEnter";
            var toA = MakeCollision(b, relativeVelocity, p, normal);
            var toB = MakeCollision(a, -relativeVelocity, p, -normal);
            a.SendMessage(message, toA, SendMessageOptions.DontRequireReceiver);
            b.SendMessage(message, toB, SendMessageOptions.DontRequireReceiver);
        }

        /// <summary>a and b overlap as triggers: each gets OnTriggerEnter/Exit with the other's collider.</summary>
        public static void Trigger(GameObject a, GameObject b, HostContact phase = HostContact.Enter)
        {
            string message = "OnTrigger" + phase;
            Collider colliderA = a.GetComponent<Collider>();
            Collider colliderB = b.GetComponent<Collider>();
            a.SendMessage(message, colliderB, SendMessageOptions.DontRequireReceiver);
            b.SendMessage(message, colliderA, SendMessageOptions.DontRequireReceiver);
        }

        /// <summary>Sends OnJointBreak(breakForce) to the joint's object, then destroys the joint.</summary>
        public static void BreakJoint(Joint joint)
        {
            joint.gameObject.SendMessage("OnJointBreak", joint.breakForce, SendMessageOptions.DontRequireReceiver);
            Object.Destroy(joint);
        }

        private static Collision MakeCollision(GameObject other, Vector3 relativeVelocity, Vector3 point, Vector3 normal)
        {
            Collider otherCollider = other.GetComponent<Collider>();
            return new Collision
            {
                gameObject = other,
                rigidbody = otherCollider != null ? otherCollider.attachedRigidbody : other.GetComponentInParent<Rigidbody>(),
                relativeVelocity = relativeVelocity,
                contacts = new[]
                {
                    new ContactPoint { point = point, normal = normal }
                }
            };
        }
    }
}
