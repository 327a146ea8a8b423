using System.Runtime.CompilerServices;
using UnityEngine;

namespace VELVARO
{
    /// <summary>
    /// Values follow declaration order from 0; reordering changes the integer passed for each
    /// format.
    /// </summary>
    public enum UVCCameraPixelFormat
    {
        PIXEL_FORMAT_RAW, /** RAW IMAGE, re-quires conversion as per libuvc */
        PIXEL_FORMAT_YUV, /** YUV420 SP (NV21) */
        PIXEL_FORMAT_NV12, /** NV12*/
        PIXEL_FORMAT_NV21, /** NV21*/
        PIXEL_FORMAT_RGB, /** RGB */
        PIXEL_FORMAT_RGB565, /** RGB565 */
        PIXEL_FORMAT_RGBX /** RGBX */
    }
   
}
