using UnityEngine;

/// <summary>
/// Sits on the animated cannon so animation events can reach the CannonController.
/// </summary>
public class CannonFireBehavior : MonoBehaviour
{
    // describe the CannonConroller class, which controls the cannon firing behviours
    [SerializeField]
    public CannonController CannonParent;

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        
    }



    /** For the animation of firing :
     */
    public void CannonFire()
    {
        // Called by the firing animation event; spawns the effect, plays the sound and raises
        // OnCannonFire.
        CannonParent.CannonFireAtPosition();
    }
    public void ExitCannonFire()
    {
        // Called at the end of the animation to clear the Shot flag.
        CannonParent.ExitShot();
    }



}
