/*
 * Runs the social screen: a left menu under panelLeftContent switches among four friend boxes
 * under PanelContent, and the view owns the delete-friend confirm dialog. Start opens the
 * friend-request tab through the normal menu path when UserPlayer reports a pending request;
 * otherwise it only activates the friend list box. It adds itself to PersistenHandler's
 * back-button list on Start and removes itself on destroy.
 */
using JCEngineCore;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
namespace ValsaNia
{
    public class SocialView : MonoBehaviour, MenuBackInterface
    {
        [SerializeField] Transform panelLeftContent;
        [SerializeField] Transform friendRequestTran;

        void Start()
        {
            PersistenHandler.ins?.menuBackCtr.views.Add(this);
            if (UserPlayer.ins.tempData.hasFriendRequest)
            {
                OnClick_FriendRequest();
            }
            else
            {
                // This shows the list box without lighting any menu entry, so if no LightMask
                // starts lit, a later click on BtnFriendList still counts as a new selection.
                ShowBoxFriendList(true);
            }
        }

        public void OnClick_FriendRequest()
        {
            OnClick_PanelLeftItem(friendRequestTran);
        }

        void OnDestroy()
        {
            PersistenHandler.ins?.menuBackCtr.views.Remove(this);
        }


        /// <summary>
        /// Same path as OnClick_Back, but plays no button sound.
        /// </summary>
        public bool OnMenuBack()
        {
            ViewManager2.HideView("Home/SocialView");
            return true;
        }

        // ------------------------------------------------------------------------
        public void OnClick_PanelLeftItem(Transform target)
        {
            // Same selection rule as the settings menu, with no entry skipped: the target is
            // bolded and lit, the others are dimmed, and ShowBox runs only when the target's
            // LightMask was off.
            foreach (Transform child in panelLeftContent)
            {
                Text uiText = child.Find("Text").GetComponent<Text>();
                if (child == target)
                {
                    uiText.fontStyle = FontStyle.Bold;
                    uiText.color = Color.white;
                    var boxLightMask = child.Find("LightMask");
                    bool b = boxLightMask.gameObject.activeSelf;
                    boxLightMask.gameObject.SetActive(true);
                    if (!b)
                    {
                        AudioMgr.ins.PlayBtn();
                        ShowBox(child.name);
                    }
                }
                else
                {
                    uiText.fontStyle = FontStyle.Normal;
                    uiText.color = Color.gray;
                    child.Find("LightMask").gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Each box is active exactly when its entry name matches, so an unknown name hides all
        /// four.
        /// </summary>
        void ShowBox(string itemName)
        {
            ShowBoxFriendList(itemName == "BtnFriendList");
            ShowBoxFriendRequest(itemName == "BtnFriendRequest");
            ShowBoxFriendRecommand(itemName == "BtnFriendRecommand");
            ShowBoxSearchPlayer(itemName == "BtnSearchPlayer");
        }
        void ShowBoxFriendList(bool show)
        {
            transform.Find("PanelContent/BoxFriendList").gameObject.SetActive(show);
        }
        void ShowBoxFriendRequest(bool show)
        {
            transform.Find("PanelContent/BoxFriendRequest").gameObject.SetActive(show);
        }
        void ShowBoxFriendRecommand(bool show)
        {
            transform.Find("PanelContent/BoxFriendRecommand").gameObject.SetActive(show);
        }
        void ShowBoxSearchPlayer(bool show)
        {
            transform.Find("PanelContent/BoxSearchPlayer").gameObject.SetActive(show);
        }
        /// <summary>
        /// Returns the dialog component whether showing or hiding, so callers can set OnConfirm
        /// right after opening it; the dialog's buttons call back here with false to close it.
        /// </summary>
        public ModalConfirmDeleteFriend ShowModalConfirmDeleteFriend(bool show)
        {
            var obj = transform.Find("ModalConfirmDeleteFriend").gameObject;
            obj.SetActive(show);
            return obj.GetComponent<ModalConfirmDeleteFriend>();
        }

        public void OnClick_Back()
        {
            AudioMgr.ins.PlayBtn();
            ViewManager2.HideView("Home/SocialView");
        }
    }
}
