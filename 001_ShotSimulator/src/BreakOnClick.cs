/*
 * When the object is clicked, spawns the assigned effect prefab at the object's position and
 * rotation, schedules the effect's removal, and destroys the clicked object.
 */
using UnityEngine;

public class BreakOnClick : MonoBehaviour
{
 
    [Header("破碎效果预制体")]
    public GameObject fractureEffect; 

    void OnMouseDown()
    {
       
        if (fractureEffect != null)
        {
           
            GameObject effect = Instantiate(fractureEffect, transform.position, transform.rotation);
            Destroy(effect, effect.GetComponent<ParticleSystem>().main.duration); 
        }


        Destroy(gameObject);
    }
}
