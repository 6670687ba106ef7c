// Stand-in for Unity's 3D physics types (Rigidbody, colliders, joints, Collision). The physics engine is NOT
// simulated: no gravity, no collision detection, joints hold their settings and are not solved. What it does:
// bodies hold what is set on them; AddForce/AddTorque/AddRelativeForce change velocities by ForceMode at once;
// in FixedUpdate a non-kinematic body moves by its velocity, turns about z by angularVelocity.z (rad/s) and is
// damped by drag/angularDrag; MovePosition/MoveRotation set the transform; collider bounds come from the
// transform. Contacts, triggers and joint breaks are delivered by the host (HostPhysics.cs).
using System;

namespace UnityEngine
{
    public enum ForceMode
    {
        Force = 0,
        Impulse = 1,
        VelocityChange = 2,
        Acceleration = 5
    }

    public enum RigidbodyInterpolation
    {
        None,
        Interpolate
    }

    public class Rigidbody : Component
    {
        public bool isKinematic;
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public float mass = 1f;
        public float drag;
        public float angularDrag = 0.05f;
        public Vector3 centerOfMass;
        public RigidbodyInterpolation interpolation;

        public Vector3 position
        {
            get => transform.position;
            set => transform.position = value;
        }

        public Quaternion rotation
        {
            get => transform.rotation;
            set => transform.rotation = value;
        }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (!isKinematic)
                velocity += Change(force, mode);
        }

        public void AddRelativeForce(Vector3 force)
        {
            AddForce(transform.rotation * force);
        }

        public void AddTorque(Vector3 torque)
        {
            if (!isKinematic)
                angularVelocity += Change(torque, ForceMode.Force);
        }

        public void AddTorque(float x, float y, float z)
        {
            AddTorque(new Vector3(x, y, z));
        }

        public void MovePosition(Vector3 position)
        {
            transform.position = position;
        }

        public void MoveRotation(Quaternion rotation)
        {
            transform.rotation = rotation;
        }

        private Vector3 Change(Vector3 value, ForceMode mode)
        {
            switch (mode)
            {
                case ForceMode.Force: return value / mass * Time.fixedDeltaTime;
                case ForceMode.Acceleration: return value * Time.fixedDeltaTime;
                case ForceMode.Impulse: return value / mass;
                default: return value;
            }
        }

        private void FixedUpdate()
        {
            if (isKinematic)
                return;

            float dt = Time.fixedDeltaTime;
            transform.position += velocity * dt;
            if (angularVelocity.z != 0)
                transform.rotation = Quaternion.AngleAxis(angularVelocity.z * Mathf.Rad2Deg * dt, Vector3.forward) * transform.rotation;

            velocity *= Math.Max(0f, 1f - drag * dt);
            angularVelocity *= Math.Max(0f, 1f - angularDrag * dt);
        }
    }

    /// <summary>Base collider; its bounds are the transform's world position with the lossy scale as size.</summary>
    public class Collider : Component
    {
        public bool enabled = true;

        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();

        public virtual Bounds bounds => BoxBounds(Vector3.zero, Vector3.one);

        /// <summary>World axis-aligned box around the local box (center, size) carried through the transform.</summary>
        protected Bounds BoxBounds(Vector3 center, Vector3 size)
        {
            Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
            Vector3 max = -min;
            for (int i = 0; i < 8; i++)
            {
                var sign = new Vector3((i & 1) == 0 ? -0.5f : 0.5f, (i & 2) == 0 ? -0.5f : 0.5f, (i & 4) == 0 ? -0.5f : 0.5f);
                var corner = transform.TransformPoint(center + Vector3.Scale(sign, size));
                min = Vector3.Min(min, corner);
                max = Vector3.Max(max, corner);
            }
            return new Bounds((min + max) * 0.5f, max - min);
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        public override Bounds bounds => BoxBounds(center, size);
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;

        public override Bounds bounds
        {
            get
            {
                var s = transform.lossyScale;
                float r = radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
                return new Bounds(transform.TransformPoint(center), new Vector3(r, r, r) * 2f);
            }
        }
    }

    public struct JointMotor
    {
        public float force;
        public float targetVelocity;
        public bool freeSpin;
    }

    public struct JointSpring
    {
        public float spring;
        public float targetPosition;
    }

    /// <summary>Holds its settings only; the host breaks a joint through Host.BreakJoint.</summary>
    public class Joint : Component
    {
        public Rigidbody connectedBody;
        public float breakForce = float.PositiveInfinity;
    }

    public class HingeJoint : Joint
    {
        public JointMotor motor;
        public JointSpring spring;
        public bool useMotor;
        public bool useSpring;
    }

    public class FixedJoint : Joint
    {
    }

    public struct ContactPoint
    {
        public Vector3 point;
        public Vector3 normal;
    }

    /// <summary>One side's view of a contact: the other object and its body, built by the host.</summary>
    public class Collision
    {
        public GameObject gameObject { get; internal set; }
        public Rigidbody rigidbody { get; internal set; }
        public Vector3 relativeVelocity { get; internal set; }
        public ContactPoint[] contacts { get; internal set; }
    }
}
