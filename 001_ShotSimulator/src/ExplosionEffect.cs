/*
 * On click, hides the object, spawns debrisCount pieces from random prefabs near its centre, and
 * pushes each one with a random upward-biased impulse and spin. Each piece then fades out through
 * a coroutine, and the original object is destroyed after lifeTime. The coroutines run on this
 * component, so a lifeTime longer than fadeOutTime lets the fades finish.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ExplosionEffect : MonoBehaviour
{
    [Header("爆炸碎片设置")]
    public GameObject[] debrisPrefabs;
    public int debrisCount = 15;
    public float minForce = 5f;
    public float maxForce = 15f;

    [Header("随机化设置")]
    public float rotationIntensity = 50f; 
    public Vector3 forceVariation = new Vector3(0.5f, 1f, 0.5f);

    [Header("特效设置")]
    public float lifeTime = 3f;
    public float fadeOutTime = 0.5f;

    void OnMouseDown()
    {

        // Disabling the renderer instead of destroying the object keeps this component alive for
        // the fade coroutines, and turning off the collider stops further clicks.
        GetComponent<Renderer>().enabled = false;
        GetComponent<Collider>().enabled = false;

        for (int i = 0; i < debrisCount; i++)
        {
            CreateDebris();
        }

        Destroy(gameObject, lifeTime);
    }

    void CreateDebris()
    {

        GameObject debris = Instantiate(
            debrisPrefabs[Random.Range(0, debrisPrefabs.Length)],
            transform.position + Random.insideUnitSphere * 0.5f,
            Random.rotation
        );


        Rigidbody rb = debris.GetComponent<Rigidbody>();
        if (rb == null)
        {
            rb = debris.AddComponent<Rigidbody>();
        }


        // Y is drawn only from 0 upward, so debris is never pushed down; variation (0.5, 1, 0.5)
        // draws x in [-0.5, 0.5] and y in [0, 1].
        Vector3 forceDirection = new Vector3(
            Random.Range(-forceVariation.x, forceVariation.x),
            Random.Range(0f, forceVariation.y),
            Random.Range(-forceVariation.z, forceVariation.z)
        ).normalized;

        float forceMagnitude = Random.Range(minForce, maxForce);
        rb.AddForce(forceDirection * forceMagnitude, ForceMode.Impulse);


        rb.AddTorque(Random.insideUnitSphere * rotationIntensity, ForceMode.Impulse);


        StartCoroutine(FadeOutDebris(debris));
    }

    System.Collections.IEnumerator FadeOutDebris(GameObject debris)
    {
        Renderer[] renderers = debris.GetComponentsInChildren<Renderer>();
        float timer = 0f;

        while (timer < fadeOutTime)
        {
            timer += Time.deltaTime;
            // Alpha falls linearly; with fadeOutTime 0.5 and timer 0.25, alpha is 0.5.
            float alpha = Mathf.Lerp(1f, 0f, timer / fadeOutTime);

            foreach (Renderer rend in renderers)
            {
                // Accessing rend.material gives this renderer its own material instance, so only
                // this piece is faded.
                if (rend.material.HasProperty("_Color"))
                {
                    Color color = rend.material.color;
                    color.a = alpha;
                    rend.material.color = color;
                }
            }

            yield return null;
        }

        Destroy(debris);
    }
}
