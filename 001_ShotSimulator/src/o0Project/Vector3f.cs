namespace o0Project
{
    /// <summary>
    /// Three floats: the plain form in which the calibraters hand vectors to JSON.
    /// </summary>
    public struct Vector3f
    {
        public float x;
        public float y;
        public float z;

        public Vector3f(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }
}
