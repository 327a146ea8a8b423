// Stand-in for the Shatter Toolkit's ShatterTool (ShatterToolkit): breaks its object into pieces as plain state
// (no mesh is cut). It answers the messages "Shatter" (Vector3 point: Cuts planes with random normals through
// the point) and "Split" (Plane[] planes): each plane doubles the pieces, every piece a copy of the object one
// generation older, then the object is destroyed. An object at GenerationLimit no longer breaks. With
// SendPostSplitMessage each new piece receives "PostSplit" with the array of all new pieces.
using UnityEngine;

namespace ShatterToolkit
{
    public class ShatterTool : MonoBehaviour
    {
        public int GenerationLimit = 3;
        public int Cuts = 2;
        public bool SendPostSplitMessage;

        public int Generation { get; private set; } = 1;

        public void Shatter(Vector3 point)
        {
            Plane[] planes = new Plane[Cuts];
            for (int i = 0; i < Cuts; i++) planes[i] = new Plane(Random.rotation * Vector3.forward, point);
            Split(planes);
        }

        public void Split(Plane[] planes)
        {
            if (planes == null || planes.Length == 0 || Generation >= GenerationLimit) return;
            GameObject[] pieces = new GameObject[1 << planes.Length];
            Transform t = transform;
            for (int i = 0; i < pieces.Length; i++)
            {
                pieces[i] = Instantiate(gameObject, t.position, t.rotation, t.parent);
                pieces[i].GetComponent<ShatterTool>().Generation = Generation + 1;
            }
            if (SendPostSplitMessage)
            {
                foreach (GameObject piece in pieces) piece.SendMessage("PostSplit", pieces, SendMessageOptions.DontRequireReceiver);
            }
            Destroy(gameObject);
        }
    }
}
