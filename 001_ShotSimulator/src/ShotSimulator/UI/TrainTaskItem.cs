/*
 * One clickable entry in the task list. It shows a task's localized name and its icon, and opens
 * the detail view for that task when clicked. The list view instantiates it and must call
 * InitTrainTaskItem to give it the info it shows.
 */
using UnityEngine;
using UnityEngine.Localization.Components;
using UnityEngine.UI;
using ShotSimulator.Train.Info;
using ShotSimulator.Train;
using ProjectBase.UI;


namespace ShotSimulator.UI
{
    public class TrainTaskItem : MonoBehaviour
    {
        [SerializeField]
        private Button m_ItemButton;
        [SerializeField]
        private Image iconImage;
        public LocalizeStringEvent m_Localize;
        private BaseTrainInfo m_TrainInfo;

        private void Awake()
        {
            m_ItemButton.onClick.AddListener(OnItemButtonClick);

            m_Localize.SetTable("LanguagesTable");
        }

        private void OnDestroy()
        {
            // Removes the click listener added in Awake when the item is destroyed during a list
            // rebuild.
            m_ItemButton.onClick.RemoveAllListeners();
        }

        public void InitTrainTaskItem(BaseTrainInfo info)
        {
            m_TrainInfo = info;
            UpdateView();
        }

        private void UpdateView()
        {
            m_Localize.SetEntry(m_TrainInfo.detail.nameID);
            // When the icon fails to load, the image keeps its current sprite. When it loads, the
            // image is resized to the sprite's pixel size.
            var iconSprite = Resources.Load<Sprite>(m_TrainInfo.detail.iconAssetPath);
            if (iconSprite != null)
            {
                iconImage.sprite = iconSprite;
                iconImage.rectTransform.sizeDelta = new Vector2(iconSprite.rect.width, iconSprite.rect.height);
            }
        }

        /// <summary>
        /// Passes this item's info as the single view argument, which the detail view reads as
        /// args[0].
        /// </summary>
        private void OnItemButtonClick()
        {
            //生成UI
            UIManager.GetInstance().ShowUIView(nameof(TrainTaskDetailUIView), m_TrainInfo);
        }
    }
}
