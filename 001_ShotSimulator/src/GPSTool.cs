/*
 * Holds an address lookup that does nothing and never calls its callback, plus a helper that shows
 * the no-location-permission modal.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class GPSTool
{
    public static void GetAddress(System.Action<string[]> callback)
    {
    }

    static void AlertNoPermission()
    {
        ModalManager.ShowConfirmModal_NoLocationPermission();
    }
}
