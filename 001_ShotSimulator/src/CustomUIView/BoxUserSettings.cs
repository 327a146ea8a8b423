/*
 * Lets the user pick one aim device from a fixed three-name list, and keeps the highlighted
 * choice, the saved setting and the active device in step. Start labels and wires each device
 * button, then renders the index it reads from UserSettings. A click turns the name back into an
 * index, saves it, re-renders, and switches DevicesHolder to the matching AimDeviceType.
 * OnUpdateClickInfoByName re-reads the saved name and re-renders without saving or switching.
 */
using VelnoVel;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace CustomUIView
{
    public class BoxUserSettings : MonoBehaviour
    {
        /// <summary>
        /// RenderSelectDevicesIndex recolors the children of this parent by index, so it needs at
        /// least SelectDevicesStrs.Length children.
        /// </summary>
        [SerializeField] Transform boxSelectDevices;
        /// <summary>
        /// Entry i is labelled and bound to SelectDevicesStrs[i], so this array must not be longer
        /// than that one.
        /// </summary>
        [SerializeField] GameObject[] boxDevices;
        readonly string[] SelectDevicesStrs = { "ARTEMIS Pro", "Pistol M9", "HOUYI Pro" };
        /// <summary>
        /// Index into SelectDevicesStrs of the highlighted device; it also lets a repeat click on
        /// the same device do nothing.
        /// </summary>
        int selectDevicesIndex;

        
        void Start()
        {
            // ✅ 动态打标签
            for (int i = 0; i < boxDevices.Length; i++)
            {
                boxDevices[i].GetComponentInChildren<Text>().text = SelectDevicesStrs[i];
                // ✅ 手动绑定按钮
                var btn = boxDevices[i].GetComponent<Button>();
                // Copied into a per-iteration local so each listener captures its own name rather
                // than the loop variable that all iterations share.
                string deviceName = SelectDevicesStrs[i]; // 闭包捕获
                btn.onClick.AddListener(() =>
                {
                    OnClick_SelectDevice(deviceName); // ✅ 统一调用业务逻辑
                });
            }
            

            // ✅ 读取当前选中索引并渲染
            string selectDevicesName = UserSettings.ins.selectDevicesName;
            selectDevicesIndex = System.Array.IndexOf(SelectDevicesStrs, selectDevicesName);
            // An unknown or empty saved name gives -1 from IndexOf; the first entry is used for
            // display only and is not written back to UserSettings.
            if (selectDevicesIndex < 0)
            {
                selectDevicesIndex = 0;
            }

            RenderSelectDevicesIndex(selectDevicesIndex);
        }

        // ✅ 统一渲染函数
        public void RenderSelectDevicesIndex(int value)
        {
            // Loops over the name list, not over the children, so name i always goes to child i;
            // with value 1, child 1 gets the first color and children 0 and 2 get the second.
            for (int i = 0; i < SelectDevicesStrs.Length; i++)
            {
                var box = boxSelectDevices.GetChild(i);
                var text = box.GetComponentInChildren<Text>();
                if (i == value)
                {
                    box.GetComponent<Image>().color = new Color(0.0627451f, 0.7607843f, 0.7764706f, 1f);
                }
                else
                {
                    box.GetComponent<Image>().color = new Color(0.3764706f, 0.3764706f, 0.3764706f, 1f);
                }

                text.text = SelectDevicesStrs[i];
            }
        }
        private void OnClick_SelectDevice(string name)
        {
            // ✅ 从字符串反查索引
            int index = System.Array.IndexOf(SelectDevicesStrs, name);
            // Clicking the device that is already highlighted returns before the sound, the save
            // and the device switch.
            if (selectDevicesIndex == index)
            {
                return;
            }

            // ✅ 只改索引 + 赋值给全局单例   
            AudioMgr.ins.PlayBtn();
            selectDevicesIndex = index;
            // Saved before the switch below, which reads the name back from UserSettings rather
            // than from the local.
            UserSettings.ins.selectDevicesName = SelectDevicesStrs[selectDevicesIndex];
            UserSettings.ins.Save();

            // ✅ 重新渲染
            RenderSelectDevicesIndex(selectDevicesIndex);

            // ✅ 实际业务逻辑（走到这里就完全确定选什么）
            switch (UserSettings.ins.selectDevicesName)
            {
                case "ARTEMIS Pro":
                    DevicesHolder.ins.SwitchDeviceByType(AimDeviceType.ARTEMISPRO);
                    break;
                case "Pistol M9":
                    DevicesHolder.ins.SwitchDeviceByType(AimDeviceType.Gun);
                    break;
                case "HOUYI Pro":
                    DevicesHolder.ins.SwitchDeviceByType(AimDeviceType.HOUYIPRO);
                    break;
                case "Pistol M17":
                    DevicesHolder.ins.SwitchDeviceByType(AimDeviceType.PistolM17);
                    break;
                case "Rifle M416":
                    DevicesHolder.ins.SwitchDeviceByType(AimDeviceType.RifleM416);
                    break;
            }
        }


        public void OnClick_EnterDebuggingInfrared()
        {
            if (InfraredDemo._ins != null)
                InfraredDemo._ins.OnClick_See();
        }
        public void OnClick_EnterDeviceConnect()
        {
            AudioMgr.ins.PlayBtn();
            ViewManager<ViewMgr>.Instance.ShowView<DeviceViewInfrared>();
        }
        public void OnClick_EnterInfraredCenterCalibration()
        {
            AutoResetView.onInfraredGuiderAutoResetViewOrBg();
        }
        public void OnClick_ScreenCalibration()
        {
            ViewManager2.ShowView("Home/InfraredView");
        }

        /// <summary>
        /// Same lookup and fallback as Start, used to resync the highlight from the stored name; it
        /// saves nothing and does not switch devices.
        /// </summary>
        public void OnUpdateClickInfoByName()
        {
            string selectDevicesName = UserSettings.ins.selectDevicesName;
            selectDevicesIndex = System.Array.IndexOf(SelectDevicesStrs, selectDevicesName);
            if (selectDevicesIndex < 0)
            {
                selectDevicesIndex = 0;
            }
            RenderSelectDevicesIndex(selectDevicesIndex);
        }
    }
}
