/*
 * Places one of three cursor GameObjects on a UI canvas at the virtual mouse's screen position.
 * The starting cursor type arrives as the first show argument and is applied when the view
 * updates. While a training task runs and is not paused, Update switches to the UI cursor when the
 * virtual mouse is over a UI object, and to the task's configured cursor otherwise. LateUpdate
 * then moves whichever cursor is current into canvas-local coordinates.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace ShotSimulator.UI
{
    public class CursorUIView : ProjectBase.UI.BaseUIView
    {
        public RectTransform canvasRT;

        private CursorType current_CursorType;
        private GameObject current_Cursor;
        public GameObject m_UICursor;
        public GameObject m_DefaultCursor;
        public GameObject m_SnipeCursor;

        protected override void InitUIObjects()
        {
            base.InitUIObjects();
            canvasRT = this.transform.GetComponent<RectTransform>();
        }
        protected override void UpdateArguments(params object[] args)
        {
            base.UpdateArguments(args);
            // args[0] may be a CursorType or its underlying integer; Enum.ToObject turns either
            // one into the enum.
            current_CursorType = (CursorType)Enum.ToObject(typeof(CursorType), args[0]);
        }
        protected override void UpdateViewCallBack()
        {
            base.UpdateViewCallBack();
            SetCurrentCursor(current_CursorType);
        }

        protected override void OnShowCallBack()
        {
            base.OnShowCallBack();
        }

        void Update()
        {
            // Outside a running, unpaused task the cursor keeps the last type it was given.
            if (Train.TrainTaskLoader.GetInstance().CurTrainHandle != null 
                && Train.TrainTaskLoader.GetInstance().CurTrainHandle.IsRunning 
                && !Train.TrainTaskLoader.GetInstance().CurTrainHandle.IsPause)
            {
                if(VirtualMouse.GetInstance().IsSelectUIObject())
                {
                    SetCurrentCursor(CursorType.UICursor);
                }
                else
                {
                    SetCurrentCursor(Train.TrainTaskLoader.GetInstance().CurTrainHandle.TrainInfo.cursorType);
                }
            }
        }

        void LateUpdate()
        {
            Vector2 pos;
            // Maps the screen point through the UI camera into the canvas rect's local space. If
            // the mapping fails, the cursor stays where it was.
            if (RectTransformUtility.ScreenPointToLocalPointInRectangle(canvasRT,
                VirtualMouse.GetInstance().screenPos, ProjectBase.UI.UIManager.GetInstance().m_UICamera, out pos))
            {
                if(current_Cursor != null)
                {
                    current_Cursor.GetComponent<RectTransform>().localPosition = pos;
                }
            }
        }

        private void SetCurrentCursor(CursorType type)
        {
            // The previous cursor is hidden first, so only the newly chosen one can be visible.
            if (current_Cursor != null)
            {
                current_Cursor.gameObject.SetActive(false);
            }
            switch (type)
            {
                case CursorType.UICursor:
                    current_Cursor = m_UICursor;
                    break;
                case CursorType.DefaultCursor:
                    current_Cursor = m_DefaultCursor;
                    break;
                case CursorType.SnipeCursor:
                    current_Cursor = m_SnipeCursor;
                    break;
            }
            // In tactical mode the default cursor stays hidden; the UI and snipe cursors are still
            // shown.
            if (!VirtualMouse.GetInstance().TacticalMode || type != CursorType.DefaultCursor)
            {
                current_Cursor.gameObject.SetActive(true);
            }
        }
    }
}
