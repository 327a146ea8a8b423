using UnityEngine;
using UnityEngine.AI;
/**
 * @brief Defines the behaviour of the Cannon Game object
 */
public class CannonController : MonoBehaviour
{
    [SerializeField]
    private GamingManager _gamingManager;

    // for the cannon moving part
    [SerializeField]
    private const float Cannon_pos_z = 137;
    [SerializeField]
    private const float Cannon_pos_y = 15;
    private const float Cannon_move_time = 7.0f;
    /// <summary>
    /// The cannon sweeps from -30 to +30 in x, then back, with each leg lasting 7 s.
    /// </summary>
    private const float Cannon_x_limit = 30.0f;
    private const float Cannon_y_limit = 20.0f;
    private bool bMove_positive = true;
    private float CurrentMoveTime;
    private float LastYTarget;
    private float CurrentYTarget;

    // For the fire effect part 
    [SerializeField]
    private GameObject FireParticle;

    [SerializeField]
    private GameObject _GOCannon;
    private Animator _animator;


    // flags
    private bool bFireAnimating;
    // delegates
    public event CannonFireDelegate OnCannonFire;

    private void Awake()
    {

        
    }
    // Start is called before the first frame update
    void Start()
    {
        _animator = this._GOCannon.GetComponent<Animator>();
    }

    public void ResetPos()
    {
        this.gameObject.transform.position = new Vector3(0f, Cannon_pos_y, Cannon_pos_z);
    }

    /**
     * @brief Retriever routine
     */
    public Vector3 GetFiringPoint()
    {
        return this.gameObject.transform.Find("FiringPoint").position;
    }



    // Update is called once per frame
    void Update()
    {
        if (this._gamingManager.IsGameStarted() == false ||
        this._gamingManager.IsGamePaused() == true)
        {
            return;
        }
        this.CurrentMoveTime += Time.deltaTime;

        float limit_unit = bMove_positive ? Cannon_x_limit : -Cannon_x_limit;
        // At 3.5 s into a positive leg the cannon is at x = 0; Lerp clamps, so overshooting the 7
        // s mark holds it at the end.
        float new_xpos = Mathf.Lerp(-limit_unit, limit_unit, CurrentMoveTime / Cannon_move_time);


        float new_ypos = Mathf.Lerp(LastYTarget, CurrentYTarget, CurrentMoveTime / Cannon_move_time);


        this.gameObject.transform.position = new Vector3(new_xpos, new_ypos, Cannon_pos_z);
        // if time pass the move_time, invert the moving direction
        if (this.CurrentMoveTime > Cannon_move_time)
        {
            this.bMove_positive = !this.bMove_positive;               // assign the inverse flag
            // The old target becomes the new start so the height path stays continuous between
            // legs.
            this.LastYTarget = this.CurrentYTarget;
            // The next height is drawn between -5 and 35, 20 either side of the base height of 15,
            // and is eased toward over the next leg.
            this.CurrentYTarget = UnityEngine.Random.Range(Cannon_pos_y - Cannon_y_limit, Cannon_pos_y + Cannon_y_limit);  // randomly set y target
            this.CurrentMoveTime = 0;    // reset the timer of the Cannon
            
        }
    }

    // Methodes about Firing firecrackers :
    public void TriggerShot()
    {
        // The animator is only driven while the cannon model is active; otherwise the shot request
        // is ignored.
        if (this._GOCannon.activeSelf)
        {
            this._animator.SetBool("Shot", true);
            this.bFireAnimating = true;
        }
    }

    public void ExitShot()
    {
        if (this._GOCannon.activeSelf) 
        {
            this._animator.SetBool("Shot", false);
            this.bFireAnimating = false;
        }
    }

    // Behaviours while Cannon Firing :
    public void CannonFireAtPosition()
    {
        GameObject FireEffects = GameObject.Instantiate(this.FireParticle, this.gameObject.transform.Find("FiringPoint"));
        GamingManager.DelayDestroy(this, FireEffects, 3f);

        // dpending on the sound settings, firing sounds are played or not
        AudioSource audioSource = this.gameObject.GetComponent<AudioSource>();
        audioSource.clip = this._gamingManager.GetAudioManager().GetRandomSound(SoundCategory.CannonFire);     // selecting the target sound

        //play the sounds only when the userSetting says YES
        if (UserSettings.ins.openEffect)
        {
            audioSource.Play();    // playing the sound
        }
        // Nothing is subscribed once the game has ended, while the firing animation plays on.
        this.OnCannonFire?.Invoke();
    }

    public bool IsFireAnimating()
    {
        return this.bFireAnimating;
    }

    /** Raised when the cannon fires */
    public delegate void CannonFireDelegate();
}
