/*
 * Shows a user's avatar, name and numeric id; setProfileUserInfo fills all three serialized UI
 * fields at once, writing the id as decimal text.
 */
using UnityEngine;
using UnityEngine.UI;


public class BoxPersonalProfile : MonoBehaviour
{ 
    [SerializeField] private Image Avatar;
    [SerializeField] private Text Name;
    [SerializeField] private Text UserId;

    // Start is called before the first frame update
    void Start()
    {
        
    }
    public void setProfileUserInfo(Sprite sprite,string name, int userId)
    {
        Avatar.sprite = sprite;
        Name.text =name;
        UserId.text = userId.ToString();
    }
}
