/*
 * On each left mouse click it casts a ray from the main camera through the cursor. If the ray hits
 * any collider, an optional effect is spawned at the hit point for two seconds, and each collider
 * on affectedLayers within explosionRadius that has a Rigidbody on its own object gets an
 * explosion impulse from that point. Nothing happens when the ray misses.
 */
using UnityEngine;

/// <summary>
/// 点击爆炸实现（射线需命中有碰撞体的物体）
/// 使用方法：挂载到场景中的物体上
/// </summary>
public class ExplosionOnClick : MonoBehaviour
{
    [Header("Settings")]
    public GameObject explosionEffect;    // 爆炸特效预制体
    public LayerMask affectedLayers;      // 作用层级
    public float explosionRadius = 5f;    // 爆炸范围
    public float explosionForce = 700f;   // 爆炸力度
    public float damage = 50f;            // 伤害值

    void Update()
    {
        // 监听鼠标左键点击
        if (Input.GetMouseButtonDown(0)) 
        {
            CreateExplosion();
        }
    }

    /// <summary>
    /// 创建爆炸效果
    /// </summary>
    void CreateExplosion()
    {
        // 创建射线
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        RaycastHit hit;

        // 射线检测
        if (Physics.Raycast(ray, out hit))
        {
            Vector3 explosionPosition = hit.point;

            // 生成爆炸特效
            if (explosionEffect != null)
            {
                GameObject effect = Instantiate(
                    explosionEffect, 
                    explosionPosition, 
                    Quaternion.identity
                );
                Destroy(effect, 2f); // 2秒后销毁特效
            }

            // 范围检测
            Collider[] hitColliders = Physics.OverlapSphere(
                explosionPosition, 
                explosionRadius, 
                affectedLayers
            );

            // 处理受影响的物体
            foreach (Collider col in hitColliders)
            {
                // 物理推力
                Rigidbody rb = col.GetComponent<Rigidbody>();
                // Colliders without a Rigidbody on the same object are skipped. Several colliders
                // sharing one Rigidbody on that object would each push it once.
                if (rb != null)
                {
                    // The push falls off with distance and reaches zero at explosionRadius. The
                    // upward modifier of 3 moves the force's origin down, so bodies are thrown
                    // upward more, and Impulse applies the whole push in one step.
                    rb.AddExplosionForce(
                        explosionForce, 
                        explosionPosition, 
                        explosionRadius, 
                        3f, // 向上偏移系数
                        ForceMode.Impulse
                    );
                }
            }
        }
    }

    // 调试用：绘制爆炸范围线框
    void OnDrawGizmosSelected()
    {
        // Draws the radius around this object in the editor, not around where a click lands.
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(transform.position, explosionRadius);
    }
}
