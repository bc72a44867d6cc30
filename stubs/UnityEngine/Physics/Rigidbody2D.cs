// Stand-in for UnityEngine's Rigidbody2D (not Unity): body state; the stepping is in Physics2DWorld.
using System;
using StandIn;

namespace UnityEngine
{
    public enum RigidbodyType2D
    {
        Dynamic = 0,
        Kinematic = 1,
        Static = 2
    }

    [Flags]
    public enum RigidbodyConstraints2D
    {
        None = 0,
        FreezePositionX = 1,
        FreezePositionY = 2,
        FreezePosition = 3,
        FreezeRotation = 4,
        FreezeAll = 7
    }

    public enum RigidbodyInterpolation2D
    {
        None = 0,
        Interpolate = 1,
        Extrapolate = 2
    }

    public enum CollisionDetectionMode2D
    {
        Discrete = 0,
        Continuous = 1
    }

    public enum RigidbodySleepMode2D
    {
        NeverSleep = 0,
        StartAwake = 1,
        StartAsleep = 2
    }

    public enum ForceMode2D
    {
        Force = 0,
        Impulse = 1
    }

    public class Rigidbody2D : Component
    {
        RigidbodyType2D type = RigidbodyType2D.Dynamic;

        // Runtime motion state, not copied by Instantiate.
        [NonSerialized] Vector2 linearVelocity;
        [NonSerialized] float angularVelocityDeg;
        [NonSerialized] internal Vector2 standInForce;
        [NonSerialized] internal float standInTorque;
        [NonSerialized] internal bool standInHasMove, standInHasTurn;
        [NonSerialized] internal Vector2 standInMoveTo;
        [NonSerialized] internal float standInTurnTo;
        [NonSerialized] internal Vector2 standInImpactVelocity;   // velocity before this step's contacts
        [NonSerialized] internal float standInStill;              // seconds without moving: asleep from 0.5 s on, as in Unity
        [NonSerialized] internal Vector2 standInLastPosition;

        public RigidbodyType2D bodyType
        {
            get { return type; }
            set
            {
                type = value;
                if (value == RigidbodyType2D.Static)
                {
                    linearVelocity = new Vector2(0f, 0f);
                    angularVelocityDeg = 0f;
                }
            }
        }

        public bool isKinematic
        {
            get { return type == RigidbodyType2D.Kinematic; }
            set { bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; }
        }

        public bool simulated { get; set; } = true;

        public float gravityScale { get; set; } = 1f;

        public float mass { get; set; } = 1f;

        public float drag { get; set; }

        public float angularDrag { get; set; } = 0.05f;

        public Vector2 velocity
        {
            get { return linearVelocity; }
            set { linearVelocity = value; }
        }

        // Degrees per second.
        public float angularVelocity
        {
            get { return angularVelocityDeg; }
            set { angularVelocityDeg = value; }
        }

        public RigidbodyConstraints2D constraints { get; set; }

        public bool freezeRotation
        {
            get { return (constraints & RigidbodyConstraints2D.FreezeRotation) != 0; }
            set
            {
                constraints = value ? constraints | RigidbodyConstraints2D.FreezeRotation
                                    : constraints & ~RigidbodyConstraints2D.FreezeRotation;
            }
        }

        public RigidbodyInterpolation2D interpolation { get; set; }

        public CollisionDetectionMode2D collisionDetectionMode { get; set; }

        public RigidbodySleepMode2D sleepMode { get; set; } = RigidbodySleepMode2D.StartAwake;

        public bool useFullKinematicContacts { get; set; }

        public PhysicsMaterial2D sharedMaterial { get; set; }

        // The body's pose is its transform's.
        public Vector2 position
        {
            // This stub reads and writes the transform directly, so a new position shows on the
            // transform at once. In Unity the body keeps its own position, and a value set here
            // reaches the transform only after the next physics step.
            get
            {
                Vector3 p = transform.position;
                return new Vector2(p.x, p.y);
            }
            set
            {
                Vector3 p = transform.position;
                transform.position = new Vector3(value.x, value.y, p.z);
            }
        }

        // Degrees about z.
        public float rotation
        {
            get { return transform.eulerAngles.z; }
            // As with position, the new angle is written straight into the transform's z Euler
            // angle. In Unity it would reach the transform only after the next physics step.
            set
            {
                Vector3 e = transform.eulerAngles;
                transform.eulerAngles = new Vector3(e.x, e.y, value);
            }
        }

        // Moves there at the next physics step.
        public void MovePosition(Vector2 position)
        {
            standInMoveTo = position;
            standInHasMove = true;
        }

        public void MoveRotation(float angle)
        {
            standInTurnTo = angle;
            standInHasTurn = true;
        }

        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            if (type != RigidbodyType2D.Dynamic)
                return;
            if (mode == ForceMode2D.Impulse)
                linearVelocity = linearVelocity + force * (1f / Mass);
            else
                standInForce = standInForce + force;
        }

        public void AddTorque(float torque, ForceMode2D mode = ForceMode2D.Force)
        {
            if (type != RigidbodyType2D.Dynamic)
                return;
            if (mode == ForceMode2D.Impulse)
                angularVelocityDeg += torque / Physics2DWorld.Inertia(this) * (180f / MathF.PI);
            else
                standInTorque += torque;
        }

        internal bool StandInAsleep { get { return sleepMode != RigidbodySleepMode2D.NeverSleep && standInStill >= 0.5f; } }

        internal float Mass { get { return mass > 1e-6f ? mass : 1e-6f; } }

        internal override void StandInAttached() { Physics2DWorld.Bodies.Add(this); }

        internal override void StandInDetached() { Physics2DWorld.Bodies.Remove(this); }
    }
}
