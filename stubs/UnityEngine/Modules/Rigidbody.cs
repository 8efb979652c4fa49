// Stand-in for Unity's Rigidbody, ConstantForce and joints: bodies move by their velocity each fixed step; a fixed joint carries its body along.
using System;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32,
        FreezeRotationZ = 64, FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
    }

    public class Rigidbody : Component
    {
        Vector3 m_Velocity, m_AngularVelocity, m_Accel, m_DeltaV, m_AngAccel, m_DeltaW;
        Vector3? m_MovePosition;
        Quaternion? m_MoveRotation;
        bool m_Sleeping;

        public float mass = 1f, drag, angularDrag = 0.05f;
        public bool useGravity = true, isKinematic, detectCollisions = true;
        public RigidbodyConstraints constraints;

        public Vector3 velocity { get { return m_Velocity; } set { m_Velocity = value; m_Sleeping = false; } }
        public Vector3 angularVelocity { get { return m_AngularVelocity; } set { m_AngularVelocity = value; m_Sleeping = false; } }
        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (mode == ForceMode.Force) m_Accel += force / mass;
            else if (mode == ForceMode.Acceleration) m_Accel += force;
            else if (mode == ForceMode.Impulse) m_DeltaV += force / mass;
            else m_DeltaV += force;
            m_Sleeping = false;
        }

        public void AddForce(float x, float y, float z, ForceMode mode = ForceMode.Force) { AddForce(new Vector3(x, y, z), mode); }

        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            // Torque is divided by mass here, whereas Unity divides it by the body's inertia
            // tensor, so bodies of any shape and size turn alike for equal mass.
            if (mode == ForceMode.Force) m_AngAccel += torque / mass;
            else if (mode == ForceMode.Acceleration) m_AngAccel += torque;
            else if (mode == ForceMode.Impulse) m_DeltaW += torque / mass;
            else m_DeltaW += torque;
            m_Sleeping = false;
        }

        public void AddTorque(float x, float y, float z, ForceMode mode = ForceMode.Force) { AddTorque(new Vector3(x, y, z), mode); }

        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
        {
            // Distance runs from the body's position, not from the nearest point of its colliders
            // as in Unity.
            Vector3 dir = position - (explosionPosition - Vector3.up * upwardsModifier);
            float dist = dir.magnitude;
            if (explosionRadius > 0f && dist > explosionRadius) return;
            float scale = explosionRadius > 0f ? 1f - dist / explosionRadius : 1f;
            AddForce((dist > 1e-5f ? dir / dist : Vector3.up) * explosionForce * scale, mode);
        }

        public void MovePosition(Vector3 position) { m_MovePosition = position; }
        public void MoveRotation(Quaternion rot) { m_MoveRotation = rot; }
        public bool IsSleeping() { return m_Sleeping; }
        public void WakeUp() { m_Sleeping = false; }

        internal bool IsDynamic { get { return !isKinematic; } }

        internal void Step(float dt)
        {
            if (m_MovePosition.HasValue) { transform.position = m_MovePosition.Value; m_MovePosition = null; }
            if (m_MoveRotation.HasValue) { transform.rotation = m_MoveRotation.Value; m_MoveRotation = null; }
            if (isKinematic) { m_Accel = m_DeltaV = m_AngAccel = m_DeltaW = Vector3.zero; return; }
            foreach (var cf in GetComponents<ConstantForce>())
                if (cf.enabled) { m_Accel += (cf.force + transform.rotation * cf.relativeForce) / mass; m_AngAccel += cf.torque / mass; }
            m_Velocity += m_DeltaV + (m_Accel + (useGravity ? Physics.gravity : Vector3.zero)) * dt;
            m_AngularVelocity += m_DeltaW + m_AngAccel * dt;
            m_Accel = m_DeltaV = m_AngAccel = m_DeltaW = Vector3.zero;
            m_Velocity *= Mathf.Clamp01(1f - drag * dt);
            m_AngularVelocity *= Mathf.Clamp01(1f - angularDrag * dt);
            m_Velocity = Freeze(m_Velocity, RigidbodyConstraints.FreezePositionX);
            m_AngularVelocity = Freeze(m_AngularVelocity, RigidbodyConstraints.FreezeRotationX);
            if (m_Velocity.sqrMagnitude > 0f) transform.position += m_Velocity * dt;
            float w = m_AngularVelocity.magnitude;
            if (w > 1e-6f) transform.rotation = Quaternion.AngleAxis(w * dt * Mathf.Rad2Deg, m_AngularVelocity / w) * transform.rotation;
        }

        /// <summary>
        /// A body sleeps after any single step whose squared linear and angular speeds are both
        /// under 1e-4, while Unity compares mass-normalized kinetic energy with sleepThreshold.
        /// </summary>
        internal void EndStep() { m_Sleeping = m_Velocity.sqrMagnitude < 1e-4f && m_AngularVelocity.sqrMagnitude < 1e-4f; }

        // v with the axes frozen by the constraints of that kind (given by its X flag) set to zero.
        internal Vector3 Freeze(Vector3 v, RigidbodyConstraints freezeX)
        {
            int c = (int)constraints / (int)freezeX;
            return new Vector3((c & 1) != 0 ? 0f : v.x, (c & 2) != 0 ? 0f : v.y, (c & 4) != 0 ? 0f : v.z);
        }
    }

    public class ConstantForce : Behaviour
    {
        public Vector3 force, relativeForce, torque;
    }

    public class Joint : Component
    {
        Rigidbody m_Body;
        internal Vector3 m_Pos;
        internal Quaternion m_Rot;

        public float breakForce = float.PositiveInfinity, breakTorque = float.PositiveInfinity;

        // The connected body's pose relative to this object is taken when it is connected.
        public Rigidbody connectedBody
        {
            get { return m_Body; }
            set
            {
                m_Body = value;
                if (value == null) return;
                Quaternion inv = Quaternion.Inverse(transform.rotation);
                m_Pos = inv * (value.position - transform.position);
                m_Rot = inv * value.rotation;
            }
        }
    }

    // Holds its connected body fixed to this object after each step.
    public class FixedJoint : Joint
    {
        internal void Hold()
        {
            // Only the connected body moves: it is snapped to its recorded pose and given this
            // body's velocity, where Unity's fixed joint is solved by the physics engine and acts
            // on both bodies.
            Rigidbody body = connectedBody, own = GetComponent<Rigidbody>();
            if (body == null) return;
            body.position = transform.position + transform.rotation * m_Pos;
            body.rotation = transform.rotation * m_Rot;
            body.velocity = own != null ? own.velocity : Vector3.zero;
        }
    }

    public class CharacterJoint : Joint { }
}
