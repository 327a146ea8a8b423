// Stand-in for the DragonBones runtime's Animation (DragonBones): an armature's animation player as plain state.
// Play starts the named animation; lastAnimationName says which one plays.
namespace DragonBones
{
    public class Animation
    {
        public string lastAnimationName { get; private set; }

        public void Play(string animationName)
        {
            lastAnimationName = animationName;
        }
    }
}
