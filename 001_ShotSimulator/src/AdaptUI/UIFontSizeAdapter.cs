/*
 * Chooses a Text component's font size from one of three Inspector-set values, based on the device
 * type that DeviceTypeHelper reports, and writes it to the Text when the component wakes. Because
 * of ExecuteAlways, this also happens in the editor. SetFontSize and GetFontSize only change or
 * read the stored iPhone and iPad values. A change reaches the screen only after ApplyFontSize
 * runs again.
 */
using UnityEngine;
using UnityEngine.UI;

namespace AdaptUI
{

    [ExecuteAlways]
    [RequireComponent(typeof(Text))] // 需要挂在 UI Text 组件上
    public class UIFontSizeAdapter : MonoBehaviour
    {
        // ========= 字体大小参数 =========
        [Header("默认字体大小")]
        public FontSizeData defaultFontSize;

        [Header("iPhone 字体大小")]
        public FontSizeData iPhoneFontSize;

        [Header("iPad 字体大小")]
        public FontSizeData iPadFontSize;

        private Text text;

        private bool isInitialized = false;


        private void Awake()
        {
            text = GetComponent<Text>();
            ApplyFontSize();
        }


        /// <summary>
        /// 根据当前设备类型，设置字体大小
        /// </summary>
        public void ApplyFontSize()
        {
            if (text == null)
            {
                return;
            }
                
            var deviceType = DeviceTypeHelper.DetectDeviceType();

            // Any device type other than iPhone or iPad keeps this default value.
            int fontSize = defaultFontSize.fontSize;

            switch (deviceType)
            {
                case DeviceTypeHelper.DeviceType.iPhone:
                    fontSize = iPhoneFontSize.fontSize;
                    break;
                case DeviceTypeHelper.DeviceType.iPad:
                    fontSize = iPadFontSize.fontSize;
                    break;
            }
        

            text.fontSize = fontSize;

            Debug.Log($"📌 应用字体大小: {fontSize} (设备: {deviceType})");
        }

        /// <summary>
        /// 动态设置对应设备的字体大小
        /// </summary>
        public void SetFontSize(bool isIpad, int size)
        {
            // false selects the iPhone entry, so neither this method nor GetFontSize ever touches
            // defaultFontSize.
            if (isIpad)
                iPadFontSize = new FontSizeData(size);
            else
                iPhoneFontSize = new FontSizeData(size);
        }

        /// <summary>
        /// 获取对应设备的字体大小数据
        /// </summary>
        public FontSizeData GetFontSize(bool isIpad)
        {
            return isIpad ? iPadFontSize : iPhoneFontSize;
        }
    }
}
