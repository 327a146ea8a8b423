/*
 * Shows rule texts picked by GameMgr.gameType, one per click, while holding a game-pause lock
 * except in online PK. When the rules run out, it reports the end of the rule guide to GameMgr.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameRuleView : MonoBehaviour
{
    public int[] rule1;
    public int[] rule2;
    
    int ruleLookIndex = 0;
    
    public static void Create()
    {
        // The static lock allows one instance until OnDestroy clears it; game type 0 gets no
        // rules.
        if (createLock || GameMgr.gameType == 0)
        {
            return;
        }
        createLock = true;
        GameObject.Instantiate(Resources.Load<GameObject>("Prefabs/Views/GameRuleView"));
    }
    
    static bool createLock = false;
    void Start()
    {
        if (GlobalData.pkMatchType != PKMatchType.OnlinePK)
        {
            GameMgr.ins.addLockerForGamePause(this);
        }
        Click();
    }

    void OnDestroy()
    {
        createLock = false;
        if (GlobalData.pkMatchType != PKMatchType.OnlinePK && GameMgr.ins)
        {
            GameMgr.ins.removeLockerForGamePause(this);
        }
    }

    public void Click()
    {
        if (Time.time == 0) return;
        // Clicks within one real-time second of the last accepted one are ignored.
        if (Time.realtimeSinceStartup - _lastShootTime < 1) return;
        _lastShootTime = Time.realtimeSinceStartup;
        
        int[] rule = null;
        if (GameMgr.gameType == 1)
        {
            rule = rule1;
        }
        else if(GameMgr.gameType == 2 || GameMgr.gameType == 9)
        {
            rule = rule2;
        }
        Debug.Log("rule[ruleLookIndex]: = " + ruleLookIndex);
        // The index points at the next rule. With two entries, the first two clicks show entries 0
        // and 1, and the third click destroys the view and finishes the guide.
        if (ruleLookIndex >= rule.Length)
        {
            Destroy(gameObject);
            GameMgr.ins.FinishGameRuleGuide();
            Debug.Log("rule[ruleLookIndex] end: = " + ruleLookIndex);
            return;
        }

        this.transform.Find("BG/Panel/Content").GetComponent<TextAutoLanguage>().SetText(rule[ruleLookIndex]);

        ruleLookIndex += 1;

        StartCoroutine(switchBgRaycastTarget());
    }

    System.Collections.IEnumerator switchBgRaycastTarget()
    {
        this.transform.Find("BG").GetComponent<Image>().raycastTarget = false;
        yield return new WaitForEndOfFrame();
        this.transform.Find("BG").GetComponent<Image>().raycastTarget = true;
    }

    private float _lastShootTime;
}
