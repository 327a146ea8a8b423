/*
 * A click on this object's collider shatters the ball. An optional shattered prefab is spawned in
 * its place and its rigidbodies are flung in random upward-leaning directions. An optional
 * particle effect and sound play at its position, and then the ball is deactivated. Fragments are
 * destroyed after destroyDelay and the particle instance after its main duration.
 */
using UnityEngine;

/// <summary>
/// 玻璃球点击破碎效果
/// 使用前准备：物体需有碰撞体组件
/// </summary>
public class GlassBallBreak : MonoBehaviour
{
    [Header("破碎参数")]
    public GameObject brokenPrefab;       // 破碎后的预制体（碎片效果）
    public float explosionForce = 10f;    // 爆炸力度
    public float destroyDelay = 3f;       // 碎片消失延迟
    public ParticleSystem breakEffect;    // 可选：破碎粒子特效
    public AudioClip breakSound;          // 可选：破碎音效

    // 点击触发破碎
    void OnMouseDown()
    {
        BreakGlass();
    }

    // 破碎逻辑
    void BreakGlass()
    {
        // 1. 播放破碎效果
        if (brokenPrefab != null)
        {
            GameObject broken = Instantiate(
                brokenPrefab, 
                transform.position, 
                transform.rotation
            );

            // 2. 为碎片添加飞散效果
            AddExplosionForce(broken);

            // 3. 自动销毁碎片
            Destroy(broken, destroyDelay);
        }

        // 4. 特效与音效
        if (breakEffect != null)
        {
            ParticleSystem effect = Instantiate(
                breakEffect, 
                transform.position, 
                Quaternion.identity
            );
            effect.Play();
            Destroy(effect.gameObject, effect.main.duration);
        }

        if (breakSound != null)
        {
            // PlayClipAtPoint makes its own temporary audio source, so the sound keeps playing
            // after the ball is deactivated.
            AudioSource.PlayClipAtPoint(breakSound, transform.position);
        }

        // 5. 禁用原始对象（保留脚本实例）
        gameObject.SetActive(false);
    }

    // 为碎片添加物理爆炸效果
    void AddExplosionForce(GameObject brokenObject)
    {
        // Includes the root and every child Rigidbody of the shattered instance.
        Rigidbody[] rbs = brokenObject.GetComponentsInChildren<Rigidbody>();
        foreach (Rigidbody rb in rbs)
        {
            // 随机方向
            Vector3 randomDir = new Vector3(
                Random.Range(-1f, 1f),
                Random.Range(0.5f, 1f),
                Random.Range(-1f, 1f)
            ).normalized;

            // A y range of 0.5 to 1 keeps each direction upward. For example, (1, 0.5, 0)
            // normalizes to about (0.89, 0.45, 0), so the default force of 10 becomes an impulse
            // of about (8.9, 4.5, 0). The torque uses the same direction at a tenth of the force,
            // in the default Force mode.
            rb.AddForce(randomDir * explosionForce, ForceMode.Impulse);
            rb.AddTorque(randomDir * explosionForce * 0.1f);
        }
    }
}
