/*
 * Shows exactly one tip panel by index. Index 0 also moves connectObj onto the scene object named
 * "IconConnect", with z forced to 0. OnClick_Back hides the whole view through ViewManager2.
 */
using System.Collections.Generic;
using UnityEngine;

public class HomeView_Tip : MonoBehaviour
{

    [SerializeField] List<GameObject> tipObjList;
    [SerializeField] GameObject connectObj;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    public void setHomeTip(int index)
    {
        if(index == 0)
        {
            var homeCon = GameObject.Find("IconConnect");
            connectObj.transform.position = new Vector3(homeCon.transform.position.x, homeCon.transform.position.y, 0);
        }
        for (int i =0; i < tipObjList.Count; i++)
        {
            // An index outside the list's range hides every tip.
            tipObjList[i].SetActive(index == i);
        }
    }

    public void OnClick_Back()
    {
        ViewManager2.HideView("Home/HomeView_Tip");
    }
}
