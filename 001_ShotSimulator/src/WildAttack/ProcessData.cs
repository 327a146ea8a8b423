/*
 * Struct holding an id, a monsterId list, nested weight lists and a float refreshTime list.
 */
using System.Collections.Generic;

namespace WildAttack
{
    public struct ProcessData
    {
        public int id;
        public List<int> monsterId;
        public List<List<int>> weight;
        public List<float> refreshTime;
    }
}
