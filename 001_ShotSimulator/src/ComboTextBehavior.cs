using UnityEngine;

/*
 * Describes the behaviour of the "Combo * xx" text are showing in the screen
 */
public class ComboTextBehavior : MonoBehaviour
{
    /*
     * Script implementation:
     * there are two key point in the whole process of Combo Text, which is "spawning" and "fadeout"
     * I create two properties as the "spawning" and "fadeout" position of the text.
     * With the current image, the spawning location is (0, -160) and the fadeout location is (0, -60)
     */
    private static Vector2 SpawningRelativePosition
    {
        // Positions are relative to the upper-center anchor set in Start; the text rises from y =
        // -160 to y = -60.
        get => new Vector2(0f, -160f);
    }
    private static Vector2 FadeoutRelativePosition
    {
        get => new Vector2(0f, -60f);
    }
    /*
     * there are two other key point in the whole process of Combo Text, which is "fadein" and "fadeout"
     * I give them a constant lifetime. FaeIN is 100ms and Fadeout is 700ms
     * Moreover, I also make the size of the text to be changed
     * In the current image, when the text spawning, the size ratio is 1 to 1. At the 0.1 second, 
     * the size ratio is scale to 1.5 to 1.
     */
    // some infos about the lifetime
    private const float Lifetime = .8f;
    /// <summary>
    /// Fade-in takes 0.1 s and fade-out the remaining 0.7 s of the 0.8 s lifetime.
    /// </summary>
    private const float FadeinThreshold = .1f;
    private float Age;

    // Start is called before the first frame update
    void Start()
    {
        // we first strip the object of its color and pivot point
        this.gameObject.GetComponent <TMPro.TextMeshProUGUI>().color = new Color(1, 1, 1, 0);
        // the text is anchored to the upper center
        this.gameObject.GetComponent<RectTransform>().anchorMin = new Vector2(.5f, 1);
        this.gameObject.GetComponent<RectTransform>().anchorMax = new Vector2(.5f, 1);
    }

    // Update is called once per frame
    void Update()
    {
        Age += Time.deltaTime;

        // after the text fadeout, the text will be destroyed
        if (Age > Lifetime)
        {
            Destroy(this.gameObject);
            // Returning after Destroy skips the updates on a removed object.
            return;
        }

        /*
         * When the Age of the object is not in the 0.1 second, the text will smoothly scale to a bigger size
         * I simply use the Lerp function to implement the effect
         */
        float ActiveRatio;
        if (Age < FadeinThreshold)
        {
            ActiveRatio = Mathf.InverseLerp(0, FadeinThreshold, Age);
        }
        else
        {
            // Reversed bounds make the ratio fall from 1 at 0.1 s to 0 at 0.8 s; at Age = 0.45 s
            // it is 0.5, giving scale 1.25.
            ActiveRatio = Mathf.InverseLerp(Lifetime, FadeinThreshold, Age);
        }


        this.gameObject.GetComponent<TMPro.TextMeshProUGUI>().color = new Color(1, 1, 1, ActiveRatio);

        float scale = Mathf.Lerp(1f, 1.5f, ActiveRatio);
        this.gameObject.transform.localScale = new Vector3(scale, scale, scale);

        float MovePosition_Ratio = Mathf.InverseLerp(0, Lifetime, Age);
        // The rise runs over the full lifetime; at Age = 0.4 s the text is at y = -110.
        float MovePosition = Mathf.Lerp(SpawningRelativePosition.y, FadeoutRelativePosition.y, MovePosition_Ratio);
        this.gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(SpawningRelativePosition.x, MovePosition);

    }

    /** Setting the text to "Combo" X X */
    public void SetComboNumber(int num)
    {
        this.gameObject.GetComponent<TMPro.TextMeshProUGUI>().text = "Combo × " + num.ToString();
    }
}
