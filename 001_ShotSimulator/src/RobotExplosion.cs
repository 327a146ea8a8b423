/*
 * The first click on the robot spawns an optional effect and scatters debrisAmount randomly chosen
 * pieces with random impulse and spin. It then hides the robot by turning off its renderers and
 * colliders while the object itself stays active. Each piece has a coroutine on this component
 * that waits, fades its material alpha to zero and destroys it. Because of that, the robot must
 * stay active for the debris to be cleaned up.
 */
using UnityEngine;

/// <summary>
/// 碎片式爆炸
/// </summary>
public class RobotExplosion : MonoBehaviour
{
    [Header("爆炸特效")]
    public GameObject explosionEffect;
    public float effectDuration = 2f;

    [Header("碎片设置")]
    public GameObject[] debrisPrefabs;
    public int debrisAmount = 20;
    public float minForce = 5f;
    public float maxForce = 15f;
    public float torqueIntensity = 50f;

    [Header("消失设置")]
    public float debrisLifeTime = 3f;
    public float fadeDuration = 0.5f;

    private bool isExploded;

    void OnMouseDown()
    {
        if (!isExploded)
        {
            StartExplosion();
            // Set after the explosion so any later click does nothing. The disabled colliders also
            // stop further OnMouseDown calls.
            isExploded = true;
        }
    }

    void StartExplosion()
    {
        // 生成爆炸特效
        if (explosionEffect != null)
        {
            GameObject effect = Instantiate(
                explosionEffect,
                transform.position,
                Quaternion.identity
            );
            Destroy(effect, effectDuration);
        }

        // 生成碎片
        for (int i = 0; i < debrisAmount; i++)
        {
            SpawnDebris();
        }

        // 隐藏原始机器人
        SetRobotVisible(false);
    }

    void SpawnDebris()
    {
        // With no prefabs every call returns here, so only the effect and the hiding take place.
        if (debrisPrefabs.Length == 0) return;

        // 随机选择碎片预制体
        GameObject prefab = debrisPrefabs[Random.Range(0, debrisPrefabs.Length)];

        // 生成位置（爆炸点随机偏移）
        Vector3 spawnPos = transform.position + Random.insideUnitSphere * 0.5f;

        // 随机旋转
        Quaternion randomRot = Random.rotation;

        // 创建碎片实例
        GameObject debris = Instantiate(prefab, spawnPos, randomRot);

        // 添加刚体组件（如果预制体没有）
        Rigidbody rb = debris.GetComponent<Rigidbody>();
        if (rb == null)
        {
            // An added Rigidbody has default settings, including mass 1 and gravity.
            rb = debris.AddComponent<Rigidbody>();
        }

        // 计算爆炸方向
        Vector3 explosionDir = new Vector3(
            Random.Range(-1f, 1f),
            Random.Range(0.5f, 1f),
            Random.Range(-1f, 1f)
        ).normalized;

        // 应用爆炸力
        float force = Random.Range(minForce, maxForce);
        // With the defaults each piece gets an impulse between 5 and 15 along the upward-biased
        // direction, plus a random spin of up to 50.
        rb.AddForce(explosionDir * force, ForceMode.Impulse);
        rb.AddTorque(Random.insideUnitSphere * torqueIntensity, ForceMode.Impulse);

        // 启动消失协程
        StartCoroutine(DestroyDebris(debris));
    }

    System.Collections.IEnumerator DestroyDebris(GameObject debris)
    {
        // 等待消失
        yield return new WaitForSeconds(debrisLifeTime - fadeDuration);

        // 渐隐效果
        Renderer[] renderers = debris.GetComponentsInChildren<Renderer>();
        float timer = 0;

        while (timer < fadeDuration)
        {
            timer += Time.deltaTime;
            // Alpha falls linearly, e.g. 0.25 s into a 0.5 s fade gives 0.5. Reading r.material
            // gives each renderer its own material instance.
            float alpha = Mathf.Lerp(1, 0, timer / fadeDuration);

            foreach (Renderer r in renderers)
            {
                // Only materials with a _Color property fade; the rest disappear when the piece is
                // destroyed.
                if (r.material.HasProperty("_Color"))
                {
                    Color color = r.material.color;
                    color.a = alpha;
                    r.material.color = color;
                }
            }
            yield return null;
        }

        Destroy(debris);
    }

    void SetRobotVisible(bool visible)
    {
        // 禁用渲染器和碰撞体
        foreach (Renderer r in GetComponentsInChildren<Renderer>())
        {
            // Covers this object and all its children, so the whole robot model is hidden.
            r.enabled = visible;
        }

        foreach (Collider c in GetComponentsInChildren<Collider>())
        {
            c.enabled = visible;
        }
    }
}
