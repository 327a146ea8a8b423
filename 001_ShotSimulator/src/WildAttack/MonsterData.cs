/*
 * Struct holding a weponWeight integer list plus integer num and speed.
 */
using System.Collections.Generic;

namespace WildAttack
{
    public struct MonsterData
    {
        public List<int> weponWeight;
        public int num;
        public int speed;
    }
}
