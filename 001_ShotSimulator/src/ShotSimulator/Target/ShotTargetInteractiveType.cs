/*
 * Seven shot target interaction kinds, OnEnter through OnNotEntering, numbered 0 to 6.
 */
namespace ShotSimulator.Target
{
    public enum ShotTargetInteractiveType
    {
        OnEnter, OnHovering, OnUpdate, OnFixedUpdate, OnClick, OnExit, OnNotEntering
    }
}
