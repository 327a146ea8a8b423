/// <summary>
/// A camera behaviour for an arrow in flight, run from ArrowCamera.FixedUpdate; beforeHit comes
/// from the arrow as it strikes. ArrowCameraNew.cs holds the same family for the split-screen
/// ArrowNew2.
/// </summary>
public abstract class ArrowCameraTemplate
{
    public ArrowCamera arrowCamera;

    public ArrowCameraTemplate(ArrowCamera arrowCamera)
    {
        this.arrowCamera = arrowCamera;
    }

    public abstract void Update();

    public abstract void beforeHit();
}
