// Stand-in for Unity's NativeArray<T> (Unity.Collections): a view of an array of structs; writes go to the array it views.
namespace Unity.Collections
{
    public struct NativeArray<T> where T : struct
    {
        private readonly T[] m_Array;

        internal NativeArray(T[] array)
        {
            m_Array = array;
        }

        public T this[int index]
        {
            get { return m_Array[index]; }
            set { m_Array[index] = value; }
        }
    }
}
