/*
 * Expands this object's sphere collider by 120 units per second, then destroys the object after
 * two seconds, about 240 units of growth.
 */
using UnityEngine;

public class FullscreenClearBubbleBehavior : MonoBehaviour
{
	private const float SpreadSpeed = 120f;

	private const float Lifetime = 2f;

	private float Age;

	private SphereCollider ClearCollider;

	private void Start()
	{
		ClearCollider = base.gameObject.GetComponent<SphereCollider>();
	}

	private void Update()
	{
		Age += Time.deltaTime;
		if (Age > 2f)
		{
			Object.Destroy(base.gameObject);
		}
		else
		{
			float radiusGrowth = SpreadSpeed * Time.deltaTime;
			ClearCollider.radius += radiusGrowth;
		}
	}
}
