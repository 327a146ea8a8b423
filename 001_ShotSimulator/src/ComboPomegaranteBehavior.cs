using UnityEngine;

/// <summary>
/// The combo fruit grows on its first hit and pulses on each later hit.
/// </summary>
public class ComboPomegaranteBehavior : MonoBehaviour
{
    private GamingManager _manager;

    // some variables for the bulging event
    private const float BuldgePeakTime = 0.2f;
    private const float BuldgePeakScale = 4f;
    private const float BuldgeFinishTime = 0.3f;
    private const float BuldgeFinishScale = 3f;
    private float TimeSinceBuldge;


    // some variables for the hitting event
    private const float HitPeakTime = 0.1f;
    private const float HitFinishTime = 0.15f;
    private const float HitPeakScale = 4f;
    private float TimeSinceHit;

    // flags for the bulging or hitting event
    private bool PlayingBuldgeAnim;
    private bool PlayingHitAnim;
    private bool bPlayBuldgeAnim;
    private bool bPlayHitAnim;


    private int HitCount;
    private AudioSource hitAudio;

    public void Init(GamingManager manager)
    {
        this._manager = manager;
    }


    // Start is called before the first frame update
    void Start()
    {
        // Created in Start, so Hit must not come before this object's first Start or hitAudio is
        // still null.
        this.hitAudio = this.gameObject.AddComponent<AudioSource>();
    }

    // Update is called once per frame
    void Update()
    {
        //  Checking the Game is started and The Game is not paused, otherwise the process finished in the frame 
        if (this._manager.IsGameStarted() == false || this._manager.IsGamePaused() == true)
        {
            return;
        }

        // specified for the first hit event
        if (bPlayBuldgeAnim)
        {
            // setting the flags
            this.bPlayBuldgeAnim = false;
            // The request flag is turned into a playing state on the next unpaused frame, so hits
            // during a pause still take effect afterwards.
            this.PlayingBuldgeAnim = true;
        }

        
        // handeling the bulging event
        if (PlayingBuldgeAnim)
        {
            // counting the timediff, true time not the detailed timer
            TimeSinceBuldge += Time.deltaTime;
            if (this.TimeSinceBuldge > BuldgeFinishTime)
            {
                // both toggle the flag out and cleared the playing time
                PlayingBuldgeAnim = false;
                this.gameObject.transform.localScale = new Vector3(BuldgeFinishScale, BuldgeFinishScale, BuldgeFinishScale);
                TimeSinceBuldge = 0f;
            }
            else if (TimeSinceBuldge < BuldgePeakTime)
            {
                // The first hit grows the fruit from 1 to 4 in 0.2 s, then eases to 3 by 0.3 s; at
                // 0.25 s the scale is 3.5.
                float scale = Mathf.Lerp(1f, BuldgePeakScale, TimeSinceBuldge / BuldgePeakTime);
                this.gameObject.transform.localScale = new Vector3(scale, scale, scale);
            }
            else
            {
                float scale = Mathf.Lerp(BuldgePeakScale, BuldgeFinishScale, (TimeSinceBuldge - BuldgePeakTime) / (BuldgeFinishTime - BuldgePeakTime));
                this.gameObject.transform.localScale = new Vector3(scale, scale, scale);
            }
        }
        // other hit event
        else if (bPlayHitAnim)
        {
            // similar to upper block
            this.bPlayHitAnim = false;
            this.PlayingHitAnim = true;
        }

        // other hit
        if (PlayingHitAnim)
        {
            // counting the timediff, true time not the timer which access the detailed time
            TimeSinceHit += Time.deltaTime;
            if (TimeSinceHit > HitFinishTime)
            {
                // puttign off the flags
                PlayingHitAnim = false;
                // After any hit pulse the fruit rests at the bulge finish scale of 3.
                this.gameObject.transform.localScale = new Vector3(BuldgeFinishScale, BuldgeFinishScale, BuldgeFinishScale);
                TimeSinceHit = 0f;
            }
            else if (TimeSinceHit < HitPeakTime)
            {
                // Each later hit pulses from 3 up to 4 in 0.1 s and back to 3 by 0.15 s.
                float scale = Mathf.Lerp(BuldgeFinishScale, HitPeakScale, TimeSinceHit / HitPeakTime);
                this.gameObject.transform.localScale = new Vector3(scale, scale, scale);
            }
            else
            {
                float scale = Mathf.Lerp(HitPeakScale, BuldgeFinishScale, (TimeSinceHit - HitPeakTime) / (HitFinishTime - HitPeakTime));
                this.gameObject.transform.localScale = new Vector3(scale, scale, scale);
            }
        }

    }

    /** Triggering a bulge or hit */
    public void Hit()
    {
        if (HitCount == 0)
        {
            this.bPlayBuldgeAnim = true;
        }
        else
        {
            this.bPlayHitAnim = true;
        }
        // HitCount counts every call, including the first bulge.
        HitCount++;
        // triggering the sounds 
        this.hitAudio.clip = this._manager.GetAudioManager().GetRandomSound(SoundCategory.FruitSmash);     // selecting the target sound 

        //play the sounds only when the userSetting says YES
        if (UserSettings.ins.openEffect)
        {
            this.hitAudio.Play();    // playing the sound
        }
    }

    /** Getting the current hitcount for the fruit */
    public int GetHitCount()
    {
        return HitCount;
    }

}
