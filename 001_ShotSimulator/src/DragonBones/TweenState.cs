/*
 * Three DragonBones tween states: None (zero), Once and Always.
 */
namespace DragonBones
{
    internal enum TweenState { None, Once, Always }
}
