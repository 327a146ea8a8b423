// The account screens: the Login scene with the login form, the register form and its agreement popup; the views it
// opens (retrieve password, bind a phone or an email), the puzzle that guards sending a code, the confirm dialog,
// and the profile page's delete-account modal.
using UnityEngine;
using UnityEngine.UI;
using VelnoVel.UI;

namespace Player
{
    public static partial class Scenes
    {
        static partial void RegisterAccount()
        {
            EngineHost.RegisterScene("Login", () =>
            {
                GameObject canvas = Root("Canvas", typeof(LoginMgr));
                LoginMgr mgr = canvas.GetComponent<LoginMgr>();
                LoginView login = Set(mgr, "loginView", Child(canvas, "LoginView").AddComponent<LoginView>());
                Button(login, "Login", login.OnClick_Login);
                Button(login, "Register", login.OnClick_Register);
                Button(login, "RetrievePassword", login.OnClick_RetrievePassword);
                // The register form and its agreement popup start hidden: opening the form opens the popup.
                Set(mgr, "registerView", RegisterView(Child(canvas, "RegisterView", false)));
                AgreementPopup popup = Child(canvas, "AgreementPopup", false).AddComponent<AgreementPopup>();
                Button(popup, "Agree", popup.OnClick_Agree);
                Button(popup, "Disagree", popup.OnClick_Disagree);
            });
            // The confirm dialog: ModalConfirmView.Show adds the class itself, so the prefab holds only the frame.
            EngineHost.RegisterPrefab("ModalConfirmView", go =>
            {
                UnityEngine.Object.DestroyImmediate(go.GetComponent<ModalConfirmView>());
                Child(go, "Frame/Text").AddComponent<Text>();
                Child(go, "Frame/BtnConfirm").AddComponent<Button>();
                Set(Child(go, "Frame/BtnConfirm/Text").AddComponent<Text>().gameObject.AddComponent<TextAutoLanguage2>(), "textKey", "common_confirm");
            });
            EngineHost.RegisterPrefab("ValidateJigsawView", ValidateJigsawView);
            EngineHost.RegisterPrefab("RetrievePasswordView", RetrievePasswordView);
            EngineHost.RegisterPrefab("RelateValidateView", RelateValidateView);
        }

        // The register form as RegisterView finds its parts: the account page's fields (a label "Text" and an input
        // "GameObject/InputField" with a "Placeholder", or an input "InputField"), the code's send button and picture,
        // the profile page's fields and gender toggles, the agreement box, the buttons and the puzzle that guards
        // sending a code. The second password's input tells the form to check that both match.
        static RegisterView RegisterView(GameObject go)
        {
            RegisterView view = go.AddComponent<RegisterView>();
            GameObject account = Set(view, "registerContainer", Child(go, "registerContainer"));
            GameObject profile = Set(view, "improveContainer", Child(go, "improveContainer"));
            foreach (string part in new[] { "registerInUser", "registerInPhone", "registerInCaptcha" })
            {
                GameObject field = Set(view, part, Child(account, part));
                Child(field, "Text").AddComponent<Text>();
                Child(field, "GameObject/InputField").AddComponent<InputField>();
                Child(field, "GameObject/InputField/Placeholder").AddComponent<Text>();
            }
            foreach ((GameObject page, string part) in new[] { (account, "registerInPWD1"), (account, "registerInPWD2"), (account, "registerInEmail"),
                (profile, "registerInNickname"), (profile, "registerInBirthday"), (profile, "registerInLocation") })
            {
                Child(Set(view, part, Child(page, part)), "InputField").AddComponent<InputField>();
            }
            go.transform.Find("registerContainer/registerInPWD2/InputField").GetComponent<InputField>().onValueChanged.AddListener(_ => view.onDetectPassword());
            Set(view, "passwordTip", Child(go, "passwordTip", false));
            Button send = Set(view, "SendBtn", Child(account, "registerInPhone/GameObject/Send").AddComponent<Button>());
            send.onClick.AddListener(view.OnClick_SendCode);
            Set(view, "SendBtnText", Child(send.gameObject, "Text").AddComponent<Text>());
            Child(account, "registerInCaptcha/GameObject/Mask/CodeImage").AddComponent<Image>();
            Child(Set(view, "registerInGender", Child(profile, "registerInGender")), "ToggleGroup/Male").AddComponent<Toggle>();
            Child(profile, "registerInGender/ToggleGroup/Female").AddComponent<Toggle>();
            Set(view, "agreenment", Child(go, "agreenment")).AddComponent<AgreenmentOption>();
            Set(view, "btnNext", Child(go, "btnNext")).AddComponent<Button>().onClick.AddListener(view.RegisterNext);
            Set(view, "btnSave", Child(go, "btnSave")).AddComponent<Button>().onClick.AddListener(view.RegisterSave);
            Set(view, "_prefabValidateJigsawView", Resources.Load<GameObject>("ValidateJigsawView"));
            return view;
        }

        // The puzzle that guards sending a code, on a canvas of its own: labels, the success mask, the close button, the
        // picture with the piece and its drag bar. The picture is as wide as the bar and the piece as the bar's handle,
        // so the piece moves as far as the handle is dragged.
        static void ValidateJigsawView(GameObject go)
        {
            ValidateJigsawView view = go.GetComponent<ValidateJigsawView>();
            ViewCanvas(go);
            Child(go, "Frame/Label").AddComponent<Text>();
            Child(go, "Frame/Tip").AddComponent<Text>();
            Child(go, "Frame/MaskValidateOK/Text").AddComponent<Text>();
            Child(go, "Frame/MaskValidateOK", false);
            Button(view, "Frame/BtnClose", view.OnClick_Close);
            ValidateJigsaw piece = Child(go, "Frame/Jigsaw").AddComponent<Image>().gameObject.AddComponent<ValidateJigsaw>();
            ((RectTransform)piece.transform).sizeDelta = new Vector2(300, 150);
            ((RectTransform)Child(go, "Frame/DragBar").transform).sizeDelta = new Vector2(300, piece.gapSize);
            ((RectTransform)Child(go, "Frame/DragBar/Handle").AddComponent<ValidateJigsawDragBar>().transform).sizeDelta = new Vector2(piece.gapSize, piece.gapSize);
        }

        // Retrieve password, opened from Login on a canvas of its own: the email or the phone field in its box (the
        // server decides which one shows), the code, the new password twice with the mismatch tip, and the send, submit
        // and back buttons.
        static void RetrievePasswordView(GameObject go)
        {
            RetrievePasswordView view = go.GetComponent<RetrievePasswordView>();
            ViewCanvas(go);
            Set(view, "emailField", Child(Set(view, "emailObj", Child(go, "emailObj")), "emailField").AddComponent<InputField>());
            Set(view, "phoneField", Child(Set(view, "phoneObj", Child(go, "phoneObj")), "phoneField").AddComponent<InputField>());
            Set(view, "tipObj", Child(go, "tipObj", false));
            Set(view, "conPwdField", Child(go, "conPwdField").AddComponent<InputField>()).onValueChanged.AddListener(_ => view.onDetectPassword());
            Button(view, "BtnSend", view.OnClick_SendCode);
            Button(view, "BtnSubmit", view.OnResetPassword);
            Button(view, "BtnBack", view.OnClickBack);
            Set(view, "_prefabValidateJigsawView", Resources.Load<GameObject>("ValidateJigsawView"));
        }

        // Binding a phone or an email (the profile's bind rows open it), on a canvas of its own, as its Awake finds the
        // parts: title, close button, the account and code inputs with their placeholders, the send and submit buttons
        // with their labels; its Start wires the buttons.
        static void RelateValidateView(GameObject go)
        {
            ViewCanvas(go);
            Child(go, "Frame/Title").AddComponent<Text>();
            Child(go, "Frame/BtnClose").AddComponent<Button>();
            foreach (string input in new[] { "InputRelateAccount", "InputValidateCode" })
            {
                Child(go, "Frame/Layout/" + input).AddComponent<InputField>();
                Child(go, "Frame/Layout/" + input + "/Placeholder").AddComponent<Text>();
            }
            foreach (string button in new[] { "InputValidateCode/BtnSend", "GameObject/BtmSubmit" })
            {
                Child(go, "Frame/Layout/" + button).AddComponent<Button>();
                Child(go, "Frame/Layout/" + button + "/Text").AddComponent<Text>();
            }
            Set(go.GetComponent<RelateValidateView>(), "_prefabValidateJigsawView", Resources.Load<GameObject>("ValidateJigsawView"));
        }

        // The profile page's (PersonalView's) delete-account modal, hidden until its delete button opens it: the
        // confirmation with the nickname, yes and no, and the puzzle that guards the deletion; beside it the status
        // that the deletion shows. PersonalView's builder adds them.
        static void ModalDeleteAccount(GameObject personalView)
        {
            GameObject go = Child(personalView, "ModalDeleteAccount", false);
            ModalDeleteAccount modal = go.AddComponent<ModalDeleteAccount>();
            Set(Set(modal, "content", Child(go, "content")).AddComponent<Text>().gameObject.AddComponent<TextAutoLanguage2>(), "textKey", "me_delete-account-c0");
            Button(modal, "BtnYes", modal.OnCLick_Yes);
            Button(modal, "BtnNo", modal.OnCLick_No);
            Set(modal, "prefabValidateJigsaw", Resources.Load<GameObject>("ValidateJigsawView"));
            Child(personalView, "AccountDeleting/Text").AddComponent<Text>().gameObject.AddComponent<TextAutoLanguage2>();
            Child(personalView, "AccountDeleting", false);
        }

        // A view that opens over the others has a canvas of its own, which takes clicks.
        static void ViewCanvas(GameObject go)
        {
            go.AddComponent<Canvas>();
            go.AddComponent<GraphicRaycaster>();
        }
    }
}
