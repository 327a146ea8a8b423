/*
 * Defines enums for camera status, capture format and mirroring; CameraMirror is the type taken by
 * the three-argument InitCamera overload.
 */
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.Android;
using UnityEngine.UI;

namespace VELVARO
{
    /// <summary>
    /// 相机状态
    /// </summary>
    public enum CameraStatus
    {
        Stopped,
        Started,
        Connecting,
        Active,
        Idle,
        NoDevice,
        ResolutionChanged,
        RenderUpdate
    }


    public enum CameraFormat {
        MJPEG,
        YUV,
    }

    /// <summary>
    /// Passed to InitCamera to pick the mirroring applied to the camera image.
    /// </summary>
    public enum CameraMirror
    {
        NONE,
        HORIZONTAL,
        VERTICAL,
        DOUBLE_FLIP
    }
}
