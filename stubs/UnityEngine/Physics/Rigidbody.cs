// Stand-in for UnityEngine.Rigidbody (Unity engine): velocity, forces, drag and gravity integrated
// by Physics.Simulate each fixed step, moving the transform. Bodies pass through each other; only
// colliders that have no body hold them (see Contacts). The inertia tensor is taken as the mass
// on every axis.
using System;

namespace UnityEngine
{
    public class Rigidbody : Component
    {
        private const float SleepThreshold = 0.005f;

        [NonSerialized] private Vector3 _velocity;
        [NonSerialized] private Vector3 _angularVelocity;
        [NonSerialized] private Vector3 _acceleration;
        [NonSerialized] private Vector3 _velocityChange;
        [NonSerialized] private Vector3 _angularAcceleration;
        [NonSerialized] private Vector3 _angularVelocityChange;
        [NonSerialized] private Vector3? _movePosition;
        [NonSerialized] private Quaternion? _moveRotation;
        [NonSerialized] private bool _pushed;
        [NonSerialized] private bool _sleeping;

        public Vector3 velocity
        {
            get { return _velocity; }
            set
            {
                _velocity = value;
                Wake();
            }
        }

        public Vector3 angularVelocity
        {
            get { return _angularVelocity; }
            set
            {
                _angularVelocity = value;
                Wake();
            }
        }

        public float mass { get; set; } = 1f;

        public float drag { get; set; }

        public float angularDrag { get; set; } = 0.05f;

        public bool useGravity { get; set; } = true;

        public bool isKinematic { get; set; }

        public bool detectCollisions { get; set; } = true;

        /// <summary>
        /// Stored only, since Step never reads it, so the transform moves in whole fixed steps. In
        /// Unity, Interpolate and Extrapolate smooth the pose shown between steps.
        /// </summary>
        public RigidbodyInterpolation interpolation { get; set; }

        /// <summary>
        /// Stored only, since Step never reads it. In Unity, the continuous modes sweep fast bodies
        /// against colliders.
        /// </summary>
        public CollisionDetectionMode collisionDetectionMode { get; set; }

        /// <summary>In radians per second.</summary>
        public float maxAngularVelocity { get; set; } = 7f;

        public float maxDepenetrationVelocity { get; set; } = 1e32f;

        /// <summary>The body's world position; setting it teleports the transform.</summary>
        public Vector3 position
        {
            get { return transform.position; }
            set
            {
                // The transform moves at once here. In Unity, a value set on Rigidbody.position
                // reaches the transform only after the next physics step.
                transform.position = value;
                Wake();
            }
        }

        public Quaternion rotation
        {
            get { return transform.rotation; }
            set
            {
                transform.rotation = value;
                Wake();
            }
        }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            Accumulate(force, mode, ref _acceleration, ref _velocityChange);
        }

        public void AddForce(float x, float y, float z, ForceMode mode = ForceMode.Force)
        {
            AddForce(new Vector3(x, y, z), mode);
        }

        public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            AddForce(transform.rotation * force, mode);
        }

        public void AddRelativeForce(float x, float y, float z, ForceMode mode = ForceMode.Force)
        {
            AddRelativeForce(new Vector3(x, y, z), mode);
        }

        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            Accumulate(torque, mode, ref _angularAcceleration, ref _angularVelocityChange);
        }

        public void AddTorque(float x, float y, float z, ForceMode mode = ForceMode.Force)
        {
            AddTorque(new Vector3(x, y, z), mode);
        }

        public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            AddTorque(transform.rotation * torque, mode);
        }

        public void AddRelativeTorque(float x, float y, float z, ForceMode mode = ForceMode.Force)
        {
            AddRelativeTorque(new Vector3(x, y, z), mode);
        }

        /// <summary>A force at a world point: the force, and its torque about the transform's position.</summary>
        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
        {
            AddForce(force, mode);
            AddTorque(Vector3.Cross(position - transform.position, force), mode);
        }

        /// <summary>Moves the body there in the next fixed step.</summary>
        public void MovePosition(Vector3 position)
        {
            _movePosition = position;
            Wake();
        }

        /// <summary>Turns the body to that rotation in the next fixed step.</summary>
        public void MoveRotation(Quaternion rot)
        {
            _moveRotation = rot;
            Wake();
        }

        /// <summary>Asleep once it keeps still without gravity, forces or moves; any of them wakes it.</summary>
        public bool IsSleeping()
        {
            return _sleeping;
        }

        private void Wake()
        {
            _sleeping = false;
            _pushed = true;
        }

        private void Accumulate(Vector3 amount, ForceMode mode, ref Vector3 perSecond, ref Vector3 now)
        {
            float inverseMass = mass > 0f ? 1f / mass : 0f;
            switch (mode)
            {
                case ForceMode.Force:
                    perSecond += amount * inverseMass;
                    break;
                case ForceMode.Acceleration:
                    perSecond += amount;
                    break;
                case ForceMode.Impulse:
                    now += amount * inverseMass;
                    break;
                default:
                    now += amount;
                    break;
            }
            Wake();
        }

        /// <summary>One fixed step: moves, then forces, gravity, drag and integration.</summary>
        internal void Step(float dt)
        {
            if (_movePosition.HasValue)
                transform.position = _movePosition.Value;
            if (_moveRotation.HasValue)
                transform.rotation = _moveRotation.Value;
            _movePosition = null;
            _moveRotation = null;
            bool pushed = _pushed;
            Vector3 a = _acceleration, dv = _velocityChange, aa = _angularAcceleration, dw = _angularVelocityChange;
            _acceleration = _velocityChange = _angularAcceleration = _angularVelocityChange = Vector3.zero;
            _pushed = false;
            if (isKinematic || (_sleeping && !pushed))
                return;

            bool gravity = useGravity && Physics.gravity != Vector3.zero;
            Vector3 v = _velocity + (a + (useGravity ? Physics.gravity : Vector3.zero)) * dt + dv;
            Vector3 w = _angularVelocity + aa * dt + dw;
            v *= 1f / (1f + drag * dt);
            w *= 1f / (1f + angularDrag * dt);
            if (w.magnitude > maxAngularVelocity)
                w = w.normalized * maxAngularVelocity;
            _velocity = v;
            _angularVelocity = w;

            transform.position += v * dt;
            float angle = w.magnitude * dt * Mathf.Rad2Deg;
            if (angle > 0f)
                transform.rotation = Quaternion.Normalize(Quaternion.AngleAxis(angle, w) * transform.rotation);

            // Gravity being on keeps a body awake here for good. Unity lets a body at rest under
            // gravity, such as one lying on the ground, fall asleep.
            if (!gravity && !pushed && 0.5f * (v.sqrMagnitude + w.sqrMagnitude) < SleepThreshold)
            {
                _sleeping = true;
                _velocity = _angularVelocity = Vector3.zero;
            }
        }
    }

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
        Interpolate,
        Extrapolate
    }

    public enum CollisionDetectionMode
    {
        Discrete,
        Continuous,
        ContinuousDynamic
    }
}
