/*
 * Per-duck settings with defaults, read by Duck at start and at wall touches.
 */
namespace DuckHunter
{
    public class DuckConfig
    {
        public int type = 1;
        public float positionX = 300f;
        public float flyAngle = 60;
        public float flySpeed = 100f;
        public int touchBoundCount = 4;
        public int shootChance = 3;
    }
}
