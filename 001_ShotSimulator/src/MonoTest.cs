/*
 * Empty MonoBehaviour whose Start and Update do nothing.
 */
using UnityEngine;
using UnityEngine.Rendering;
public class MonoTest : MonoBehaviour
{
    private void Start()
    {
        
    }
    private void Update()
    {
       
    }
}
