using zaldarel.Serialization;

namespace zaldarel.Stream
{
    public static class Extension
    {
        /// <summary>
        /// Reads a value of the given type from bytes that Binary wrote.
        /// </summary>
        public static object FromByteStream(byte[] data, System.Type type) => Binary.Serializer[type].Deserialize(data);
        public static void FromByteStream(byte[] data, System.Type type, ref object o) => Binary.Serializer[type].Deserialize(data, ref o);
    }
}
