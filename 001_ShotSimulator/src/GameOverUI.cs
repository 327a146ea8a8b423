/*
 * On start, shows in each of four object groups only the entry whose array position equals the
 * current language's enum value and hides the rest. It reads the language once and does not follow
 * later changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameOverUI : MonoBehaviour
{
    public GameObject[] ScoreObj;
    public GameObject[] ShotObj;
    public GameObject[] HitObj;
    public GameObject[] HitRateObj;
    
    // Start is called before the first frame update
    void Start()
    {
        int index = (int)TextAutoLanguage2.GetLanguage();
        
        SetLanguageObjects(ScoreObj, index);
        SetLanguageObjects(ShotObj, index);
        SetLanguageObjects(HitObj, index);
        SetLanguageObjects(HitRateObj, index);
    }

    private void SetLanguageObjects(GameObject[] objects, int index)
    {
        if (objects == null) return;
        
        for (int i = 0; i < objects.Length; i++)
        {
            objects[i].SetActive(index == i);
        }
    }
}
