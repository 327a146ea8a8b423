using System;
using System.Runtime.InteropServices;
using UnityEngine;

namespace VELVARO
{
    /// <summary>
    /// 供C调用的数据结构，必须与C中的结构定义一致
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct UVCCtrlInfo
    {
        /// <summary>
        /// Field order and types must match the native struct, since Sequential layout with Pack =
        /// 4 fixes the offsets used across the interop boundary.
        /// </summary>
        public string name;      //名称
        public int    current;   //当前值
        public int    min;       //最小值
        public int    max;       //最大值
        public int    def;       //默认值
        /// <summary>
        /// current is printed last although it is declared first, so log output does not follow
        /// field order.
        /// </summary>
        public override string ToString()
        {
            // base.ToString() on a struct yields the type name, so each line is prefixed with
            // UVCCtrlInfo.
            return string.Format("{0}(name={1},min={2},max={3},def={4},current={5})",
                base.ToString(), name, min, max, def, current);
        }
    }

    /// <summary>
    /// 是否支持相机控制
    /// </summary>
    [Serializable]
    public class UVCCtrl
    {
        /// <summary>
        /// 控制枚举
        /// </summary>
        public string name;
        /// <summary>
        /// 是否为自动控制
        /// </summary>
        public bool isAuto;
        /// <summary>
        /// 是否启用
        /// </summary>
        public bool isEnable;
        /// <summary>
        /// 取值范围
        /// </summary>
        public int[] limit;
        /// <summary>
        /// 当前值
        /// </summary>
        public int value;

        /// <summary>
        /// Throws ArgumentNullException if limit is null, because string.Join rejects a null array;
        /// an empty array prints limit=[].
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0}(name={1},isAuto={2},isEnable={3},limit=[{4}],value={5})",
                base.ToString(),
                name,
                isAuto,
                isEnable,
                string.Join(",", limit),
                value
            );
        }
    }

    /// <summary>
    /// Wrapper exists because Unity's JsonUtility cannot parse a top-level array, so the control
    /// list is wrapped in an object with a uvcCtrls field.
    /// </summary>
    [Serializable]
    public class UVCCtrlWrapper {
        public UVCCtrl[] uvcCtrls;
    }

    /// <summary>
    /// Base for camera components; callers subscribe to the events and implementations raise them
    /// through OnCameraPermissionGranted and OnCameraTextureUpdated.
    /// </summary>
    public abstract class UVCInterface : MonoBehaviour {

        /// <summary>
        /// Raised with no arguments; subscribers must query state themselves once permission
        /// arrives.
        /// </summary>
        public event Action systemCameraPermissionHandle;
        public event Action cameraTextureHandle;

        /// <summary>
        /// 初始化相机
        /// </summary>
        public abstract void InitCamera(int width, int height);

        /// <summary>
        /// Overload that also sets the initial mirror mode.
        /// </summary>
        public abstract void InitCamera(int width, int height, CameraMirror cameraMirror);
        

        /// <summary>
        /// 打开相机
        /// </summary>
        public abstract void OpenCamera();


        /// <summary>
        /// 关闭相机
        /// </summary>
        public abstract void CloseCamera();


        /// <summary>
        /// 改变相机参数
        /// 至少需要先调用过一次initucm、openusbcm
        /// </summary>
        public abstract void ChangeCameraInfo(int width, int height);

        /// <summary>
        /// 用于修改相机回传图层的宽高，必须要在分辨率正确的情况才能修改成功，否则会捕获到分辨率无效的异常
        /// </summary>
        public abstract void ChangeCameraInfoCallback(int width, int height);

        /// <summary>
        /// 系统相机权限回调给unity
        /// </summary>
        public void OnCameraPermissionGranted() {
            // Null-conditional invoke makes the call a no-op when nothing is subscribed.
            systemCameraPermissionHandle?.Invoke();
        }

        /// <summary>
        /// 相机帧纹理刷新
        /// </summary>
        public void OnCameraTextureUpdated() {
            // Raised after each frame update; handlers should read CameraTexture rather than cache
            // it, as a resize may replace it.
            cameraTextureHandle?.Invoke();
        }



        // 获取此设备下可能的分辨率
        public abstract  string[] GetSupportedResolutions();

        /// <summary>
        /// 序列化 Dictionary<S,T>
        /// </summary>
        /// <returns>Json</returns>
        public abstract string GetUvcCtrlList();

        /// <summary>
        /// 设置亮度
        /// </summary>
        public abstract void SetBrightness(int value);

        /// <summary>
        /// 设置对比度
        /// </summary>
        public abstract void SetContrast(int value);

        /// <summary>
        /// 设置参数，如果是枚举类型则要传枚举的序数
        /// 这个序数从 0 开始
        /// </summary>
        public abstract  int SetCtrlValue(string type, int value);

        /// <summary>
        /// 镜像 Horizontally（水平镜像）
        /// </summary>
        public abstract void FlipHorizontally();

        /// <summary>
        /// 镜像 Vertically（垂直镜像）
        /// </summary>
        public abstract void FlipVertically();

        /// <summary>
        /// ox = x;
		/// oy = height - 1 - y;
		/// ox = width - 1 - ox;
		/// oy = height - 1 - oy;
        /// </summary>
        public abstract void DoubleFlip();

        /// <summary>
        /// 无镜像
        /// </summary>
        public abstract void FlipDefault();

        /// <summary>
        /// 重置相机参数
        /// </summary>
        public abstract void resetControlParams();


        /// <summary>
        /// 相机是否已经进行预览
        /// </summary>
        public abstract bool GetIsPreviewing();

        /// <summary>
        /// 保证每帧的anchored都调用一次
        /// </summary>
        public abstract void OnTextureUpdate(int width, int height,bool bUpdate);

        /// <summary>
        /// Frame target texture; may be replaced when the resolution changes.
        /// </summary>
        public abstract Texture2D CameraTexture { get; }

        /// <summary>
        /// Controls as last reported by the implementation; values follow SetCtrlValue ordinals for
        /// enum types.
        /// </summary>
        public abstract UVCCtrl[] UVCCtrls { get;}

        /// <summary>
        /// 获取当前相机的目标宽高
        /// </summary>
        public abstract int[] tempCameraSize { get ; }

    }

}
