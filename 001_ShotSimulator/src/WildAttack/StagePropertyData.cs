/*
 * Stage property stats: integer atk, radius, cd and score plus a float moderate.
 */
namespace WildAttack
{
    public struct StagePropertyData
    {
        public int atk;
        public int radius;
        public float moderate;
        public int cd;
        public int score;
    }
}
