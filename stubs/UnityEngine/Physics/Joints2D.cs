// Stand-in for UnityEngine's 2D effectors and joints (not Unity): their settings as state only; they exert nothing.
namespace UnityEngine
{
    public enum EffectorSelection2D
    {
        Rigidbody = 0,
        Collider = 1
    }

    public class Effector2D : Behaviour
    {
        public bool useColliderMask { get; set; } = true;

        public int colliderMask { get; set; } = -1;
    }

    /// <summary>
    /// Only the settings are stored. No force or drag reaches any body here, unlike Unity's
    /// AreaEffector2D.
    /// </summary>
    public class AreaEffector2D : Effector2D
    {
        public float forceAngle { get; set; }

        public bool useGlobalAngle { get; set; }

        public float forceMagnitude { get; set; }

        public float forceVariation { get; set; }

        public float drag { get; set; }

        public float angularDrag { get; set; }

        public EffectorSelection2D forceTarget { get; set; }
    }

    public struct JointAngleLimits2D
    {
        public float min { get; set; }

        public float max { get; set; }
    }

    public struct JointMotor2D
    {
        public float motorSpeed { get; set; }

        public float maxMotorTorque { get; set; }
    }

    public class Joint2D : Behaviour
    {
        public Rigidbody2D connectedBody { get; set; }

        public bool enableCollision { get; set; }

        public float breakForce { get; set; } = float.PositiveInfinity;

        public float breakTorque { get; set; } = float.PositiveInfinity;
    }

    public class AnchoredJoint2D : Joint2D
    {
        public Vector2 anchor { get; set; }

        public Vector2 connectedAnchor { get; set; }

        public bool autoConfigureConnectedAnchor { get; set; } = true;
    }

    /// <summary>
    /// Nothing is pinned, driven, limited or broken here, unlike a Unity HingeJoint2D.
    /// </summary>
    public class HingeJoint2D : AnchoredJoint2D
    {
        public bool useMotor { get; set; }

        public bool useLimits { get; set; }

        public JointMotor2D motor { get; set; }

        public JointAngleLimits2D limits { get; set; }
    }
}
