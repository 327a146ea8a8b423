// Stand-in for the Unity engine's ForceMode (UnityEngine): how a force given to a Rigidbody changes its velocity.
namespace UnityEngine
{
    public enum ForceMode
    {
        Force = 0,
        Acceleration = 5,
        Impulse = 1,
        VelocityChange = 2
    }
}
