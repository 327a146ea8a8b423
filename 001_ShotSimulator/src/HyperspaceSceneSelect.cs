/*
 * Three parameterless methods, each loading one of three fixed scenes by name through
 * SceneManager.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class HyperspaceSceneSelect : MonoBehaviour
{
    public void LoadSmokeDemo01()
    {
        SceneManager.LoadScene("Hyperspace01");
    }

    public void LoadSmokeDemo02()
    {
        SceneManager.LoadScene("Hyperspace02");
    }
    
    public void LoadSmokeDemo03()
    {
        SceneManager.LoadScene("Hyperspace03");
    }
}
