/*
 * Confirmation dialog for deleting a friend: both buttons hide it through SocialView, and Yes then
 * runs whatever OnConfirm the opener assigned.
 */
using UnityEngine;
namespace ValsaNia
{
    public class ModalConfirmDeleteFriend : MonoBehaviour
    {

        /// <summary>
        /// Set by the caller after it opens the dialog; it is not cleared after use, so it stays
        /// until reassigned.
        /// </summary>
        public System.Action OnConfirm;
        public void OnCLick_Yes()
        {
            AudioMgr.ins.PlayBtn();
            GetComponentInParent<SocialView>().ShowModalConfirmDeleteFriend(false);
            // Invoked after hiding, so the handler runs with the dialog already closed; with no
            // handler, Yes behaves like No.
            OnConfirm?.Invoke();
        }
        public void OnCLick_No()
        {
            AudioMgr.ins.PlayBtn();
            GetComponentInParent<SocialView>().ShowModalConfirmDeleteFriend(false);
        }
    }
}
