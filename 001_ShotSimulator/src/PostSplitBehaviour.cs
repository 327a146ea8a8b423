using UnityEngine;

/// <summary>
/// Put on each shatterable part of a smashed fruit. Every piece the split makes is a copy that
/// carries it, and on the "PostSplit" message each piece leaves the fruit (which is destroyed at once;
/// the pieces' PieceRemover takes them later), takes the fruit's flesh material (when the fruit has
/// one) and is pushed away from the fruit's centre.
/// </summary>
public class PostSplitBehaviour : MonoBehaviour
{
    private const float ExplosionForce = 300f;
    private const float ExplosionRadius = 5f;

    public Material PostSplitMat;
    public Vector3 ExplosionPosition;

    public void PostSplit(GameObject[] newGameObjects)
    {
        transform.SetParent(null, true);
        if (PostSplitMat != null)
        {
            GetComponent<MeshRenderer>().material = PostSplitMat;
        }
        GetComponent<Rigidbody>().AddExplosionForce(ExplosionForce, ExplosionPosition, ExplosionRadius);
    }
}
