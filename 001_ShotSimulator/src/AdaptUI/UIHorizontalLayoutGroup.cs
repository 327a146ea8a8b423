/*
 * Lets a HorizontalLayoutGroup on the same object carry three sets of settings (default, iPhone
 * and iPad) and copies the set for the detected device onto the group. Reset seeds all three sets
 * from the group's current values, so Inspector edits start from what the group already has. Awake
 * caches the group and applies the matching set at once, and ApplyLayout can be called again later
 * to refresh. UILayoutData is the serializable holder for each set; its copy constructor clones
 * the default set.
 */
using UnityEngine;
using UnityEngine.UI;

namespace AdaptUI
{
    [ExecuteAlways]
    [RequireComponent(typeof(RectTransform))] // 需要挂在 RectTransform 组件上
    public class UIHorizontalLayoutGroup : MonoBehaviour
    {
        [Header("Default Layout")]
        public UILayoutData defaultLayout = new UILayoutData();

        [Header("iPhone Layout")]
        public UILayoutData iPhoneLayout = new UILayoutData();

        [Header("iPad Layout")]
        public UILayoutData iPadLayout = new UILayoutData();

        private HorizontalLayoutGroup layoutGroup;

        private bool isInitialized = false;
        /// <summary>
        /// Unity calls Reset when the component is added or reset from the Inspector; it reads the
        /// layout group directly, so it expects a HorizontalLayoutGroup on this object.
        /// </summary>
        private void Reset()
        {
            // 获取 Layout 组件
            layoutGroup = GetComponent<HorizontalLayoutGroup>();

            // 只在第一次挂载 / 第一次使用时初始化（保证 Inspector 可以被修改）
            if (!isInitialized)
            {
                // Each field mirrors one group property, so the first Inspector values match the
                // group as it stood when the component was added.
                defaultLayout = new UILayoutData
                {
                    paddingLeft = Mathf.RoundToInt(layoutGroup.padding.left),
                    paddingRight = Mathf.RoundToInt(layoutGroup.padding.right),
                    paddingTop = Mathf.RoundToInt(layoutGroup.padding.top),
                    paddingBottom = Mathf.RoundToInt(layoutGroup.padding.bottom),

                    spacing = layoutGroup.spacing,
                    childAlignment = layoutGroup.childAlignment,
                    reverseArrangement = layoutGroup.reverseArrangement,
                    controlChildWidth = layoutGroup.childControlWidth,
                    controlChildHeight = layoutGroup.childControlHeight,
                    useChildScaleWidth = layoutGroup.childScaleWidth,
                    useChildScaleHeight = layoutGroup.childScaleHeight,
                    childForceExpandWidth = layoutGroup.childForceExpandWidth,
                    childForceExpandHeight = layoutGroup.childForceExpandHeight
                };

                // 默认情况下，iPhone/iPad 与 default 一致（方便快速调）
                iPhoneLayout = new UILayoutData(defaultLayout);
                iPadLayout = new UILayoutData(defaultLayout);
              
                isInitialized = true;
            }
        }

        /// <summary>
        /// Because of ExecuteAlways this also runs in edit mode, so loading the scene reapplies the
        /// device's set over the group's own stored values.
        /// </summary>
        private void Awake()
        {
            layoutGroup = GetComponent<HorizontalLayoutGroup>();
            ApplyLayout();
        }

        // 手动刷新 Layout
        public void ApplyLayout()
        {
            // With no HorizontalLayoutGroup found in Awake, nothing is written.
            if (layoutGroup == null) return;

            // The returned object is the stored set itself, not a copy; it is only read here.
            UILayoutData layoutData = GetCurrentLayout();

            layoutGroup.padding.left = layoutData.paddingLeft;
            layoutGroup.padding.right = layoutData.paddingRight;
            layoutGroup.padding.top = layoutData.paddingTop;
            layoutGroup.padding.bottom = layoutData.paddingBottom;

            layoutGroup.spacing = layoutData.spacing;
            layoutGroup.childAlignment = layoutData.childAlignment;
            layoutGroup.childControlWidth = layoutData.controlChildWidth;
            layoutGroup.childControlHeight = layoutData.controlChildHeight;
            layoutGroup.childScaleWidth = layoutData.useChildScaleWidth;
            layoutGroup.childScaleHeight = layoutData.useChildScaleHeight;
            layoutGroup.childForceExpandWidth = layoutData.childForceExpandWidth;
            layoutGroup.childForceExpandHeight = layoutData.childForceExpandHeight;

            // Recomputes this RectTransform's layout now instead of at the next layout pass, so
            // sizes read right after this call already reflect the new settings.
            LayoutRebuilder.ForceRebuildLayoutImmediate(layoutGroup.GetComponent<RectTransform>());
        }

        /// <summary>
        /// 获取当前设备的 Layout 数据
        /// </summary>
        private UILayoutData GetCurrentLayout()
        {
            // Device types other than iPhone and iPad fall through to the default set.
            var deviceType = DeviceTypeHelper.DetectDeviceType();

            switch (deviceType)
            {
                case DeviceTypeHelper.DeviceType.iPhone:
                    return iPhoneLayout;
                case DeviceTypeHelper.DeviceType.iPad:
                    return iPadLayout;
                default:
                    return defaultLayout;
            }
        }
    }

    // 自定义数据类
    [System.Serializable]
    public class UILayoutData
    {
        /// <summary>
        /// Field names follow the group's properties, except that controlChild and useChildScale
        /// map to the group's childControl and childScale properties.
        /// </summary>
        public int paddingLeft;
        public int paddingRight;
        public int paddingTop;
        public int paddingBottom;
        public float spacing;
        public TextAnchor childAlignment;
        public bool reverseArrangement;
        public bool controlChildWidth;
        public bool controlChildHeight;
        public bool useChildScaleWidth;
        public bool useChildScaleHeight;
        public bool childForceExpandWidth;
        public bool childForceExpandHeight;

        // 无参构造函数，方便序列化
        public UILayoutData() { }

        // 拷贝构造函数，方便快速复制 default
        public UILayoutData(UILayoutData layout)
        {
            // Copies every field by value, so later Inspector edits to one set leave the others
            // unchanged.
            paddingLeft = layout.paddingLeft;
            paddingRight = layout.paddingRight;
            paddingTop = layout.paddingTop;
            paddingBottom = layout.paddingBottom;
            spacing = layout.spacing;
            childAlignment = layout.childAlignment;
            reverseArrangement = layout.reverseArrangement;
            controlChildWidth = layout.controlChildWidth;
            controlChildHeight = layout.controlChildHeight;
            useChildScaleWidth = layout.useChildScaleWidth;
            useChildScaleHeight = layout.useChildScaleHeight;
            childForceExpandWidth = layout.childForceExpandWidth;
            childForceExpandHeight = layout.childForceExpandHeight;
        }
    }
}
