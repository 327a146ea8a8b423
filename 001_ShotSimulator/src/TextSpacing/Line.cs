/*
 * Holds the vertex range of one line of text, counting six vertices per character.
 */
namespace TextSpacing
{
    public class Line
    {
        private int _startVertexIndex;
        private int _endVertexIndex;
        private int _vertexCount;

        public int StartVertexIndex
        {
            get { return _startVertexIndex; }
        }
        public int EndVertexIndex
        {
            get { return _endVertexIndex; }
        }
        public int VertexCount
        {
            get { return _vertexCount; }
        }


        public Line(int startVertexIndex, int length)
        {
            _startVertexIndex = startVertexIndex;
            // End index is inclusive. Start 12 with length 3 gives VertexCount 18 and
            // EndVertexIndex 29.
            _endVertexIndex = length * 6 - 1 + startVertexIndex;
            _vertexCount = length * 6;
        }
    }
}
