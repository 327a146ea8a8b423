using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace WildAttack
{
    /// <summary>
    /// Touch-mode input: each Update reads the touches of the frame and reports each moving touch
    /// to onMoved and each lifted one to onEnded, with whether the touch is over the UI.
    /// </summary>
    public class TouchChecker
    {
        public event Action<Touch, bool> onMoved;
        public event Action<Touch, bool> onEnded;

        public void Update()
        {
            for (int i = 0; i < Input.touchCount; i++)
            {
                Touch touch = Input.GetTouch(i);
                bool isOnUI = EventSystem.current != null && EventSystem.current.IsPointerOverGameObject(touch.fingerId);
                if (touch.phase == TouchPhase.Moved)
                {
                    onMoved?.Invoke(touch, isOnUI);
                }
                else if (touch.phase == TouchPhase.Ended)
                {
                    onEnded?.Invoke(touch, isOnUI);
                }
            }
        }
    }
}
