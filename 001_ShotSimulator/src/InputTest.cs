/*
 * Shows a persistent tuning panel for target scale, existence time and time between events, and
 * applies edited values by reloading the active scene and writing them into the new
 * GeneratingTarget. The panel survives scene loads, so the reload callback can still run after the
 * old scene is replaced.
 */
using AimTool;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class InputTest : MonoBehaviour
{
    /// <summary>
    /// Made lazily from the "Test" resource prefab on first access; later calls return the same
    /// component.
    /// </summary>
    public static InputTest Ins {
        get
        {
            if (ins == null)
            {
                var go =Instantiate(Resources.Load<GameObject>("Test"));
                ins = go.GetComponent<InputTest>();
            }
            return ins;
        }
    }

    static InputTest ins;

    Button ReloadBtn;
    TMP_InputField scaleMaxInput;
    TMP_InputField scaleMinInput;
    TMP_InputField stayMinInput;
    TMP_InputField stayMaxInput;

    TMP_InputField showMinInput;
    TMP_InputField showMaxInput;
    void Awake()
    {
        // Kept across scene loads so the reload callback in OnReload stays alive when the scene it
        // started from is unloaded.
        DontDestroyOnLoad(this);

        // These child paths must exist in the prefab, because Awake looks each one up by path.
        scaleMaxInput = transform.Find("Canvas/Root/ScaleMax").GetComponent<TMP_InputField>();
        scaleMinInput = transform.Find("Canvas/Root/ScaleMin").GetComponent<TMP_InputField>();
        stayMinInput = transform.Find("Canvas/Root/TimeMin").GetComponent<TMP_InputField>();
        stayMaxInput = transform.Find("Canvas/Root/TimeMax").GetComponent<TMP_InputField>();
        showMinInput = transform.Find("Canvas/Root/ShowMin").GetComponent<TMP_InputField>();
        showMaxInput = transform.Find("Canvas/Root/ShowMax").GetComponent<TMP_InputField>();
        ReloadBtn = transform.Find("Canvas/Root/Button").GetComponent<Button>();
        ReloadBtn.onClick.AddListener(OnReload);
    }


    public void SetText(GeneratingTarget generatingTarget)
    {
        scaleMinInput.text = generatingTarget.ScaleMin.ToString();
        scaleMaxInput.text = generatingTarget.ScaleMax.ToString();
        stayMinInput.text = generatingTarget.TargetExistenceTimeMin.ToString();
        stayMaxInput.text = generatingTarget.TargetExistenceTimeMax.ToString();
        showMinInput.text = generatingTarget.minTimeBetweenEvents.ToString();
        showMaxInput.text = generatingTarget.maxTimeBetweenEvents.ToString();
    }

    void OnReload()
    {
        // Every field must parse as a float, which uses the current culture; the first bad field
        // ends the method silently with nothing applied.
        if (!float.TryParse(scaleMinInput.text, out var scaleMin))
        {
            return;
        }
        if (!float.TryParse(scaleMaxInput.text, out var scaleMax))
        {
            return;
        }
        if (!float.TryParse(stayMinInput.text, out var timeMin))
        {
            return;
        }
        if (!float.TryParse(stayMaxInput.text, out var timeMax))
        {
            return;
        }
        if (!float.TryParse(showMaxInput.text, out var showMax))
        {
            return;
        }
        if (!float.TryParse(showMinInput.text, out var showMin))
        {
            return;
        }

        var generatingTarget = FindObjectOfType<GeneratingTarget>();

        // The values go to the GeneratingTarget found in the reloaded scene, because the reload
        // replaces the instance that was there before, and the panel text is then refreshed from
        // it.
        SceneManager.LoadSceneAsync(SceneManager.GetActiveScene().name).completed += (opera) =>
        {
            GeneratingTarget target = FindObjectOfType<GeneratingTarget>();
            target.ScaleMin = scaleMin;
            target.ScaleMax = scaleMax;
            target.TargetExistenceTimeMin = timeMin;
            target.TargetExistenceTimeMax = timeMax;
            target.minTimeBetweenEvents = showMin;
            target.maxTimeBetweenEvents = showMax;
            SetText(target);
        };
    }
}
