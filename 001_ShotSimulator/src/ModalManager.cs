/*
 * Opens a confirm modal and sets its text key to the location-permission tip; the static method
 * needs no ModalManager instance.
 */
using VelnoVel.UI;
using UnityEngine;
using UnityEngine.Events;

// 弹框管理者
public class ModalManager : MonoBehaviour
{
    // 对应 TextKey: gps_nopermission-tip
    public static void ShowConfirmModal_NoLocationPermission()
    {
        ModalConfirmView modalConfirmView = ModalConfirmView.Show();
        // 显示文本key
        modalConfirmView.textKey = "gps_nopermission-tip";
    }
    
    
}
