/*
 * Keeps default, iPhone and iPad UILayoutData sets for a VerticalLayoutGroup on the same object
 * and copies the set for the detected device onto the group. Reset seeds all three sets from the
 * group. Awake, or a later ApplyLayout call, applies the matching set. Unlike the horizontal
 * counterpart, ApplyLayout also forces every canvas to update after the layout rebuild.
 */
using UnityEngine;
using UnityEngine.UI;

namespace AdaptUI
{
    [ExecuteAlways]
    [RequireComponent(typeof(RectTransform))] // 需要挂在 RectTransform 组件上
    public class UIVerticalLayoutGroup : MonoBehaviour
    {      
        [Header("Default Layout")]
        public UILayoutData defaultLayout;

        [Header("iPhone Layout")]
        public UILayoutData iPhoneLayout;

        [Header("iPad Layout")]
        public UILayoutData iPadLayout;

        private VerticalLayoutGroup layoutGroup;

        private bool isInitialized = false;
        /// <summary>
        /// Editor callback run when the component is added or reset; it needs a VerticalLayoutGroup
        /// on this object to read from.
        /// </summary>
        void Reset()
        {
            // 获取 Layout 组件
            layoutGroup = GetComponent<VerticalLayoutGroup>();

            // 只在第一次挂载 / 第一次使用时初始化（保证 Inspector 可以被修改）
            if (!isInitialized)
            {
                // The group's current padding, spacing, alignment and child flags become the
                // default set, and the copy constructor then gives the iPhone and iPad sets their
                // own independent copies.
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
        /// Because of ExecuteAlways this also runs in edit mode, so the device's set is applied
        /// whenever the object loads.
        /// </summary>
        void Awake()
        {
            layoutGroup = GetComponent<VerticalLayoutGroup>();
            ApplyLayout();
        }

        // 手动刷新 Layout
        public void ApplyLayout()
        {
            // Does nothing when Awake found no VerticalLayoutGroup.
            if (layoutGroup == null) return;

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

            // Rebuilds this RectTransform's layout at once, so the new padding and spacing apply
            // before the next frame.
            LayoutRebuilder.ForceRebuildLayoutImmediate(layoutGroup.GetComponent<RectTransform>());
            // Then updates all canvases, so positions read from UI elements straight after this
            // call already reflect the rebuilt layout.
            Canvas.ForceUpdateCanvases();
        }

        /// <summary>
        /// 获取当前设备的 Layout 数据
        /// </summary>
        private UILayoutData GetCurrentLayout()
        {
            // Device types other than iPhone and iPad use defaultLayout.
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
}
