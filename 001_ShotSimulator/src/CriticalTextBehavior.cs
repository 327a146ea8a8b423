using UnityEngine;

/**
 * @brief Defines the behaviours of the critical hit text
 */
public class CriticalTextBehavior : MonoBehaviour
{
    /*
 * there are two key point in the whole process of Critical Text, which is "fadein" and "fadeout"
 * I give them a constant lifetime. FaeIN is 100ms and Fadeout is 900ms
 * Moreover, I also make the size of the text to be changed
 * When the text spawning, the size ratio is 0.8 to 1. At the 0.1 second, 
 * the size ratio is scale to 1 to 1.
 */
    // some infos about the lifetime
    private const float Lifetime = 1f;
    /// <summary>
    /// Fade-in takes 0.1 s and fade-out the remaining 0.9 s of the 1 s lifetime.
    /// </summary>
    private const float FadeinThreshold = .1f;
    private float Age;

    // Start is called before the first frame update
    void Start()
    {
        // we first strip the object of its color and pivot point
        this.gameObject.GetComponent<TMPro.TextMeshProUGUI>().color = new Color(1, 1, 1, 0);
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
            // Reversed bounds give 1 at 0.1 s falling to 0 at 1 s.
            ActiveRatio = Mathf.InverseLerp(Lifetime, FadeinThreshold, Age);
        }


        this.gameObject.GetComponent<TMPro.TextMeshProUGUI>().color = new Color(1, 1, 1, ActiveRatio);

        // The text grows from 0.8 to full size while fading in and shrinks back as it fades out;
        // position is left untouched.
        float scale = Mathf.Lerp(.8f, 1f, ActiveRatio);
        this.gameObject.transform.localScale = new Vector3(scale, scale, scale);

    }
}
