/*
 * Struct holding a float scalar and two Edge values, splitA and splitB.
 */
namespace ShatterToolkit
{
    public struct EdgeHit
    {
        public float scalar;
        public Edge splitA;
        public Edge splitB;
    }
}
