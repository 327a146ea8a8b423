/*
 * Public handlers for UI buttons: two set a passed GameObject active or inactive, and one maps a
 * level number to a scene name and loads it through SceneManager.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ButtonEvent : MonoBehaviour
{
    /// <summary>
    /// 打开物体
    /// </summary>
    /// <param name="gameObject"></param>
    public void OpenScene(GameObject gameObject)
    {
        gameObject.SetActive(true);
    }

    /// <summary>
    /// 选择关卡
    /// </summary>
    /// <param name="index"></param>
    public void SelectScene(int index)
    {
        switch (index)
        {
            case 1:
                SceneManager.LoadScene("Hyperspace01");
                break;
            case 2:
                SceneManager.LoadScene("Hyperspace02");
                break;
            case 3:
                SceneManager.LoadScene("Hyperspace03");
                break;
            // Any index other than 1, 2 or 3, including 0 or negative values, loads the first
            // level's scene.
            default:
                SceneManager.LoadScene("Hyperspace01");
                break;
        }
    }

    /// <summary>
    /// 关闭物体
    /// </summary>
    /// <param name="gameObject"></param>
    public void Close(GameObject gameObject)
    {
        gameObject.SetActive(false);
    }
    
}
