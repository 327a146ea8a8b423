using System;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// One Hyperspace target (its look is the Spine animation under it). GeneratingTarget sizes it
/// with Init, a Move places it in canvas units about the canvas centre, and it leaves when it is
/// hit or when its order's ShowTime is over; either way it reports its end once.
/// </summary>
public class SpineAnimationLoader : MonoBehaviour
{
    private Order _order;
    private Action _onDestroy;

    public RectTransform rectTransform
    {
        get { return transform as RectTransform; }
    }

    public void Init(float scale, Order order, Action onDestroy)
    {
        transform.localScale = new Vector3(scale, scale, 1);
        _order = order;
        _onDestroy = onDestroy;
        Invoke(nameof(Leave), order.ShowTime);
    }

    /// <summary>
    /// Moves run over the whole show time, so a moving target ends its path as it leaves.
    /// </summary>
    public float GetDuration()
    {
        return _order.ShowTime;
    }

    /// <summary>
    /// Half the target's width as scaled on the canvas.
    /// </summary>
    public float Radius()
    {
        return rectTransform.rect.width * 0.5f * transform.localScale.x;
    }

    public void SetPos(Vector2 pos)
    {
        transform.localPosition = new Vector3(pos.x, pos.y, transform.localPosition.z);
    }

    /// <summary>
    /// A centre that keeps the whole target on the canvas. In the corner kinds |x| and |y| start at
    /// relativeX and relativeY of the half size; Left and Right take the outer half of their side;
    /// a Barrier kind takes a whole half of the canvas; Rotate lies on a circle round the centre.
    /// </summary>
    public Vector2 GetRandomPos(PosType posType, float relativeX, float relativeY = 0)
    {
        Vector2 half = GeneratingTarget.gm.GetCanvasSize() * 0.5f;
        float radius = Radius();
        float xMax = half.x - radius;
        float yMax = half.y - radius;
        float x = Random.Range(relativeX * half.x, xMax);
        float y = Random.Range(relativeY * half.y, yMax);
        float anyX = Random.Range(-xMax, xMax);
        float anyY = Random.Range(-yMax, yMax);
        switch (posType)
        {
            case PosType.Left:
                return new Vector2(-Random.Range(half.x * 0.5f, xMax), anyY);
            case PosType.Right:
                return new Vector2(Random.Range(half.x * 0.5f, xMax), anyY);
            case PosType.LeftTop:
                return new Vector2(-x, y);
            case PosType.LeftDown:
                return new Vector2(-x, -y);
            case PosType.RightTop:
                return new Vector2(x, y);
            case PosType.RightDown:
                return new Vector2(x, -y);
            case PosType.LeftBarrier:
                return new Vector2(-x, anyY);
            case PosType.RightBarrier:
                return new Vector2(x, anyY);
            case PosType.TopBarrier:
                return new Vector2(anyX, y);
            case PosType.BottomBarrier:
                return new Vector2(anyX, -y);
            case PosType.Rotate:
                float angle = Random.Range(0f, 2 * Mathf.PI);
                return new Vector2(Mathf.Cos(angle), Mathf.Sin(angle)) * Random.Range(radius, yMax);
            default:
                return new Vector2(anyX, anyY);
        }
    }

    /// <summary>
    /// Ten rings: the centre scores 10 and each tenth of the radius outward one less, down to 1 at
    /// the rim. The score counts only for a shot that counts (GeneratingTarget.getAddCountScore);
    /// the popup sits by the quadrant of the hit, 1 top right, 2 bottom right, 3 bottom left,
    /// 4 top left.
    /// </summary>
    public void CalculateScore(Vector3 hitPoint)
    {
        Vector2 offset = transform.InverseTransformPoint(hitPoint);
        float ring = offset.magnitude / (rectTransform.rect.width * 0.5f);
        int score = Mathf.Clamp(10 - Mathf.FloorToInt(ring * 10), 1, 10);
        int posIdx = offset.x >= 0 ? (offset.y >= 0 ? 1 : 2) : (offset.y >= 0 ? 4 : 3);

        GeneratingTarget gm = GeneratingTarget.gm;
        if (gm.getAddCountScore)
        {
            gm.score += score;
        }
        gm.hitCount++;
        gm.ShowScoreCom(score, hitPoint, offset, transform, posIdx);
        Leave();
    }

    private void Leave()
    {
        Destroy(gameObject);
    }

    private void OnDestroy()
    {
        _onDestroy?.Invoke();
    }
}
