/*
 * Triangulator contract whose Fill returns edge, triangle and triangle-edge arrays through out
 * parameters.
 */
namespace ShatterToolkit
{
    public interface ITriangulator
    {
        void Fill(out int[] newEdges, out int[] newTriangles, out int[] newTriangleEdges);
    }
}
