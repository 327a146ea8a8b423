using UnityEngine;
using UnityEngine.UI;

public class AddLifeTextScript : MonoBehaviour
{
    /*
     * Script implementation:
     * there are two key point in the whole process of Life-Add Text, which is "spawning" and "fadeout"
     * I create two properties as the "spawning" and "fadeout" position of the text.
     * With the current image, the spawning location is (300, -310) and the fadeout location is (300, -210)
     */
    private static Vector2 SpawningRelativePosition {
        // Anchored positions are relative to the upper-left anchor set in Start, so x = 300 is
        // measured from the left edge and negative y goes down from the top.
        get => new Vector2(300, -310);
    }
    private static Vector2 FadeoutRelativePosition {
        get => new Vector2(300, -210);
    }
    /*
     * there are two other key point in the whole process of Life-Add Text, which is "fadein" and "fadeout"
     * I give them a constant lifetime. FaeIN is 100ms and Fadeout is 1900ms
     * Moreover, I also make the size of the text to be changed
     * In the current image, when the text spawning, the size ratio is 1 to 1. When the life does not drop at the 0.1 second, 
     * the size ratio is scale to 1.5 to 1.
     */
    private const float Lifetime = 2.0f;
    /// <summary>
    /// Alpha and scale rise over the first 0.1 s and fall back over the remaining 1.9 s of the 2 s
    /// lifetime.
    /// </summary>
    private const float FadeinThreshold = 0.1f;
    private float Age;

    public Image HeartImage;


    // Start is called before the first frame update
    void Start()
    {
        // we first strip the object of its color and pivot point
        this.gameObject.GetComponent<TMPro.TextMeshProUGUI>().color = new Color(1, 1, 1, 0);
        // the text is anchored to the upper left
        this.gameObject.GetComponent<RectTransform>().anchorMin = new Vector2(0, 1);
        this.gameObject.GetComponent<RectTransform>().anchorMax = new Vector2(0, 1);
    }

    // Update is called once per frame
    void Update()
    {
        Age += Time.deltaTime;

        // after the text fadeout, the text will be destroyed
        if (Age > Lifetime)
        {
            // Returning right after Destroy keeps this frame from writing to an object that is
            // already being removed.
            Destroy(this.gameObject);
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
            // Reversed bounds make the ratio fall from 1 at 0.1 s to 0 at 2 s; at Age = 1.05 s the
            // ratio is 0.5, giving scale 1.25.
            ActiveRatio = Mathf.InverseLerp(Lifetime, FadeinThreshold, Age);
        }


        this.gameObject.GetComponent<TMPro.TextMeshProUGUI>().color = new Color(1, 1, 1, ActiveRatio);
        // HeartImage must be assigned in the inspector; a null reference throws here every frame.
        HeartImage.color = new Color(1, 1, 1, ActiveRatio);

        float scale = Mathf.Lerp(1f, 1.5f, ActiveRatio);
        this.gameObject.transform.localScale = new Vector3(scale, scale, scale);

        float MovePosition_Ratio = Mathf.InverseLerp(0, Lifetime, Age);
        // The text rises 100 units over its whole life, independent of the fade; at Age = 1 s it
        // sits at y = -260.
        float MovePosition = Mathf.Lerp(SpawningRelativePosition.y, FadeoutRelativePosition.y, MovePosition_Ratio);
        this.gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(SpawningRelativePosition.x, MovePosition);

    }

    public void SetComboNumber(int num)
    {
        this.gameObject.GetComponent<TMPro.TextMeshProUGUI>().text = "Combo × " + num.ToString();
    }
}
