// Home: the scene with its top bar, Home's page, and the screens its buttons open (settings, friends, rankings, the
// profile, the shop, the new-user guide and its tip), as their code finds them.
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using ValsaNia;

namespace Player
{
    public static partial class Scenes
    {
        const string Views = "ValsaNia/Prefabs/Views/Home/";

        static partial void RegisterHome()
        {
            // The top bar over Home's views: the settings, shop and guide icons that the guide points at, each with the
            // bar's handlers (the bottom bar has no shop icon: the shop is opened from here).
            EngineHost.RegisterScene("Home", () =>
            {
                Root("HomeMgr", typeof(HomeMgr));
                GameObject bar = Child(Canvas("TopBarView"), "TopBar");
                bar.transform.parent.gameObject.AddComponent<TopBarView>();
                foreach ((string icon, Func<HomeView_BottomBarView, UnityAction> onClick) in new (string, Func<HomeView_BottomBarView, UnityAction>)[] {
                    ("IconSetUp", b => b.GoToSetup), ("IconShop", b => b.GoToShop), ("IconGuider", b => b.GoToGuider) })
                {
                    HomeView_BottomBarView handlers = Child(bar, icon).AddComponent<HomeView_BottomBarView>();
                    Press(handlers.gameObject, "", onClick(handlers));
                }
            });
            EngineHost.RegisterPrefab("HomeView", HomeView);
            EngineHost.RegisterPrefab(Views + "HomeView_Tip", HomeViewTip);
            EngineHost.RegisterPrefab(Views + "SettingsView", SettingsView);
            EngineHost.RegisterPrefab(Views + "SocialView", SocialView);
            EngineHost.RegisterPrefab(Views + "RankingView", RankingView);
            EngineHost.RegisterPrefab(Views + "PersonalView", PersonalView);
            EngineHost.RegisterPrefab("Prefabs/Views/FriendView", FriendView);
            EngineHost.RegisterPrefab("Prefabs/Views/RankView", RankView);
            EngineHost.RegisterPrefab("Prefabs/Views/ShopView", ShopView);
            EngineHost.RegisterPrefab("Prefabs/Views/DatePicker", go => DatePicker(Child(go.AddComponent<Canvas>().gameObject, "Group").AddComponent<DatePickerGroupNew>()));
            EngineHost.RegisterPrefab("Prefabs/Views/NewUserGuiderManager", go =>
            {
                Set(go.GetComponent<NewUserGuiderManager>(), "prefab_NewUserGuider", Resources.Load<GameObject>("Prefabs/Views/NewUserGuider"));
                Set(go.GetComponent<NewUserGuiderManager>(), "prefab_InfraredGuider", Resources.Load<GameObject>("Prefabs/Views/InfraredGuider"));
            });
            EngineHost.RegisterPrefab("Prefabs/Views/NewUserGuider", NewUserGuider);
            // An avatar of the profile's picker: its picture and the check of the chosen one.
            EngineHost.RegisterPrefab("Prefabs/Views/AvatarItem", go =>
            {
                Press(go, "", null);
                Child(go, "Mask/Sprite").AddComponent<Image>();
                Child(go, "Check");
            });
        }

        // Home's page: the gender icons, the avatar that opens the profile, the bow panel (connect, device details), the
        // top bar's device-mode tabs, the bottom bar's buttons, the friend bar, the start and online buttons, the battery
        // bars, and the game carousel: a level for each game it offers (the Shot Simulator's is added by HomeView) and
        // the product panel's scroll view.
        static void HomeView(GameObject go)
        {
            HomeView view = go.GetComponent<HomeView>();
            Set(view, "genders", new[] { Child(go, "Gender1"), Child(go, "Gender2") });
            Set(view, "myAvatarSprite", Press(go, "myAvatarSprite", () => view.GoTo("我的")).GetComponent<Image>());
            Set(view, "btnConnectBow", Press(go, "RenderBow/BtnConnectBLE", view.OnClick_ConnectBLE).gameObject);
            Press(go, "RenderBow/BtnShowDetail", view.OnClick_ShowDeviceView);
            // A tab for each device mode, in the order of their values: its icon, label, button, and the container that
            // the battery icons move into.
            HomeView_TopBarView top = Set(view, "topBarView", Child(go, "topBarView").AddComponent<HomeView_TopBarView>());
            top.topBarButtonInfos = new List<TopBarButtonInfo>();
            foreach (DeviceMode mode in new[] { DeviceMode.BaShou505, DeviceMode.Gun })
            {
                GameObject tab = Child(top.gameObject, mode.ToString());
                Text label = Child(tab, "Text").AddComponent<Text>();
                label.text = mode.ToString();
                top.topBarButtonInfos.Add(new TopBarButtonInfo { Name = mode.ToString(), Icon = Child(tab, "Icon").AddComponent<Image>(), text = label, deviceMode = mode, container = Child(tab, "Container") });
                tab.AddComponent<Image>().gameObject.AddComponent<Button>().onClick.AddListener(() => top.onChangeType((int)mode));
            }
            HomeView_BottomBarView bottom = Child(go, "BottomBarView").AddComponent<HomeView_BottomBarView>();
            foreach ((string icon, UnityAction onClick) in new (string, UnityAction)[] { ("IconConnect", bottom.GoToConnect),
                ("IconGuider", bottom.GoToGuider), ("IconFriend", bottom.GoToFriends), ("IconRank", bottom.GoToRanking), ("IconSetUp", bottom.GoToSetup) })
            {
                Press(bottom.gameObject, icon, onClick);
            }
            // The friend bar: its title swaps friends and ranking, its foot opens the list in full; its rows are made
            // from a hidden template. The tip dots show once a friend request comes.
            Set(Child(Press(go, "FriendBar/FrameBtnTop", view.OnClick_SwapFriendAndRank).gameObject, "Text").AddComponent<Text>().gameObject.AddComponent<TextAutoLanguage2>(), "textKey", "friend_title");
            Press(go, "FriendBar/FrameBtnBottom", view.OnClick_ShowDetail);
            GameObject friend = Child(go, "FriendBar/Scroll View/Viewport/Content/Item", false);
            friend.AddComponent<Image>();
            Child(friend, "Avatar").AddComponent<Image>();
            Set(Child(friend, "Avatar/Line/Text").AddComponent<Text>().gameObject.AddComponent<TextAutoLanguage2>(), "textKey", "friend_offline-time_1");
            Child(friend, "Nickname").AddComponent<Text>();
            Set(view, "friendBarTipTop", Child(go, "FriendBar/FrameBtnTop/friendBarTipTop", false));
            Set(view, "friendBarTipBottom", Child(go, "FriendBar/FrameBtnBottom/friendBarTipBottom", false));
            Press(go, "RightPanel/Item", () => view.GoTo("开始游戏"));
            Press(go, "RightPanel/Item (1)", () => view.GoTo("联机游戏"));
            Set(view, "betteryBar", Child(go, "betteryBar")).AddComponent<Image>();
            Set(view, "betteryBar2", Child(go, "betteryBar2")).AddComponent<Image>();
            HomeView_ChallengeOption options = Set(view, "challengeOption", Child(go, "challengeOption").AddComponent<HomeView_ChallengeOption>());
            options.levelInfos = new List<LevelInfo>();
            foreach ((string textId, int gameType) in new[] { ("OlynpicArchery", 1), ("OlynpicArcheryGun", 1), ("HareHunt", 3), ("PheasuntHunt", 4), ("WolfHunt", 5),
                ("LevelDuckHunter", 13), ("LevelWildAttack", 14), ("FruitExpert", 15), ("MovingTarget", 16) })
            {
                options.levelInfos.Add(new LevelInfo(textId, textId, Resources.Load<Sprite>("Textures/GameIcon/" + textId + "_level"), 2, gameType));
            }
            ScrollRect products = Child(options.gameObject, "productsPanel").AddComponent<ScrollRect>();
            products.content = (RectTransform)Child(products.gameObject, "Content").transform;
            Set(options, "productsPanel", products.gameObject.AddComponent<ScrollPanel>());
        }

        // The tip Home opens on a first login: the connect tip (its marker goes onto the connect icon) and the language
        // tip; a click closes it.
        static void HomeViewTip(GameObject go)
        {
            HomeView_Tip tip = go.GetComponent<HomeView_Tip>();
            go.AddComponent<RectTransform>();
            GameObject connect = Child(go, "Tip0", false);
            Set(tip, "tipObjList", new List<GameObject> { connect, Child(go, "Tip1", false) });
            Set(tip, "connectObj", Child(connect, "connectObj"));
            Press(go, "", tip.OnClick_Back);
        }

        // Settings: the left menu (the items of this platform, the new-user box's item that the guide icon opens, and sign
        // out), a box for each item, the sign-out confirm and the back button.
        static void SettingsView(GameObject go)
        {
            ValsaNia.SettingsView view = go.GetComponent<ValsaNia.SettingsView>();
            GameObject menu = Set(view, "panelLeftContent", Child(go, "PanelLeft").transform).gameObject;
            Tabs(menu, view.OnClick_PanelLeftItem, null, "BtnSound", "BtnLanguage", "BtnScreenDistance", "BtnLevel", "BtnUserAgreement", "BtnPrivacyPolicy", "BtnAboutUs", "BtnNewUser");
            Set(view, "BtnNewUserObj", menu.transform.Find("BtnNewUser"));
            Press(menu, "BtnSignOut", view.OnClick_SignOut);
            GameObject boxes = Child(go, "PanelContent");
            BoxSound sound = Child(boxes, "BoxSound", false).AddComponent<BoxSound>();
            Set(sound, "spriteSwitchOn", Resources.Load<Sprite>("Textures/Settings/SwitchOn"));
            Set(sound, "spriteSwitchOff", Resources.Load<Sprite>("Textures/Settings/SwitchOff"));
            foreach (string item in new[] { "ItemBGM", "ItemEffect" })
            {
                Transform switcher = Child(sound.gameObject, "Layout/" + item + "/Switcher").transform;
                Press(switcher.gameObject, "", item == "ItemBGM" ? () => sound.OnClick_SwitchBGM(switcher) : () => sound.OnClick_SwitchEffect(switcher));
            }
            BoxLanguage language = Child(boxes, "BoxLanguage", false).AddComponent<BoxLanguage>();
            Set(language, "spriteItemOn", Resources.Load<Sprite>("Textures/Settings/ItemOn"));
            Set(language, "spriteItemOff", Resources.Load<Sprite>("Textures/Settings/ItemOff"));
            Transform rows = Set(language, "layoutContent", Child(language.gameObject, "Content").transform);
            foreach (string name in new[] { "English", "Japan", "Chinese" })
            {
                Transform row = Press(rows.gameObject, name, null).transform;
                row.GetComponent<Button>().onClick.AddListener(() => language.OnClick_LanguageItem(row));
                Child(row.gameObject, "IconCheck");
                Child(row.gameObject, "TextB");
            }
            BoxLevel level = Child(boxes, "BoxLevel", false).AddComponent<BoxLevel>();
            foreach ((string field, Action<Transform> onClick, string[] options) in new (string, Action<Transform>, string[])[] {
                ("boxLevelArrowWeightSelects", level.OnClick_SelectArrowWeight, new[] { "20", "27", "30.5" }),
                ("boxLevelShootLevelSelects", level.OnClick_SelectShootLevel, new[] { "Easy", "Normal", "Hard" }),
                ("boxLevelCrossHairSelects", level.OnClick_CrossHairs, new[] { "Yes", "No" }), ("boxLevelBowCameraFixed", level.OnClick_BowCameraFixed, new[] { "Yes", "No" }),
                ("boxLevelTrainMode", level.OnClick_TrainMode, new[] { "Yes", "No" }), ("boxLevelBowAndArrow", level.OnClick_BowAndArrow, new[] { "Yes", "No" }) })
            {
                GameObject select = Child(level.gameObject, field.Substring(8) + "/" + field);
                Set(level, field, select.transform);
                foreach (string option in options)
                {
                    Transform choice = Press(select, option, null).transform;
                    choice.GetComponent<Button>().onClick.AddListener(() => onClick(choice));
                    Child(choice.gameObject, "Text").AddComponent<Text>();
                }
            }
            Child(boxes, "BoxScreenDistance", false).AddComponent<BoxScreenDistance>();
            Child(boxes, "BoxUserAgreement", false).AddComponent<BoxUserAgreement>();
            Child(boxes, "BoxPrivacyPolicy", false).AddComponent<BoxPrivacyPolicy>();
            Set(view, "GameVersionText", Child(Child(boxes, "BoxAboutUs", false), "GameVersionText").AddComponent<Text>());
            BoxNewUser courses = Child(boxes, "BoxNewUser", false).AddComponent<BoxNewUser>();
            GameObject content = Set(courses, "scrollViewContent", Child(courses.gameObject, "ScrollView/Viewport/Content"));
            GameObject course = Set(courses, "scrollViewContentItem", Child(content, "Item"));
            Child(course, "Text").AddComponent<Text>();
            Press(course, "Btn", null);
            // The boxes of the other platform's items, which this one only hides.
            Child(boxes, "BoxUserSettings", false);
            Child(boxes, "BoxBackStageManagement", false);
            ModalConfirmSignOut signOut = Child(go, "ModalConfirmSignOut", false).AddComponent<ModalConfirmSignOut>();
            Press(signOut.gameObject, "BtnYes", signOut.OnCLick_Yes);
            Press(signOut.gameObject, "BtnNo", signOut.OnCLick_No);
            Press(go, "BtnBack", view.OnClick_Back);
        }

        // Friends: the left menu and its four boxes (friends with a delete that asks first, requests, recommended
        // players, search by id), the delete confirm and the back button.
        static void SocialView(GameObject go)
        {
            SocialView view = go.GetComponent<SocialView>();
            go.AddComponent<RectTransform>();
            GameObject menu = Set(view, "panelLeftContent", Child(go, "PanelLeft").transform).gameObject;
            Tabs(menu, view.OnClick_PanelLeftItem, null, "BtnFriendList", "BtnFriendRequest", "BtnFriendRecommand", "BtnSearchPlayer");
            Set(view, "friendRequestTran", menu.transform.Find("BtnFriendRequest"));
            GameObject boxes = Child(go, "PanelContent");
            ListBox(Child(boxes, "BoxFriendList", false).AddComponent<BoxFriendList>().gameObject, "Name OnlineTip", "BtnDelete");
            Child(boxes, "BoxFriendList/ScrollView/Viewport/Content/Item/OnlineTip/PointOnline");
            ListBox(Child(boxes, "BoxFriendRequest", false).AddComponent<BoxFriendRequest>().gameObject, "Name", "BtnIgnore BtnAgree");
            ListBox(Child(boxes, "BoxFriendRecommand", false).AddComponent<BoxFriendRecommand>().gameObject, "Name PlayTogether", "BtnAdd");
            BoxSearchPlayer search = Child(boxes, "BoxSearchPlayer", false).AddComponent<BoxSearchPlayer>();
            ListBox(search.gameObject, "Name", "BtnAdd");
            Child(search.gameObject, "SearchBox/InputField").AddComponent<InputField>();
            Press(search.gameObject, "SearchBox/BtnSearch", search.OnClick_SearchPlayer);
            ModalConfirmDeleteFriend delete = Child(go, "ModalConfirmDeleteFriend", false).AddComponent<ModalConfirmDeleteFriend>();
            Press(delete.gameObject, "BtnYes", delete.OnCLick_Yes);
            Press(delete.gameObject, "BtnNo", delete.OnCLick_No);
            Press(go, "BtnBack", view.OnClick_Back);
        }

        // The friend list from Home's friend bar: four tabs over four boxes, as SocialView's, with the tab's sprites.
        static void FriendView(GameObject go)
        {
            FriendView view = go.GetComponent<FriendView>();
            go.AddComponent<RectTransform>();
            Sprite off = TabSprites(view, "btnTabTextures");
            for (int i = 0; i < 4; i++)
            {
                Press(go, "LineV/BtnTab" + i, null).GetComponent<Image>().sprite = off;
            }
            Child(go, "LineV/BtnTab1/FriendTip", false);
            ListBox(Set(view, "myFriendBox", Child(go, "myFriendBox")), "Name OnlineTip", "BtnDelete", "BG0 BG1");
            ListBox(Set(view, "friendRequestBox", Child(go, "friendRequestBox")), "Name OnlineTip", "BtnNo BtnYes", "BG0 BG1");
            ListBox(Set(view, "friendRecommendBox", Child(go, "friendRecommendBox")), "Name PlayCount OnlineTip", "BtnAdd", "BG0 BG1");
            GameObject search = Set(view, "searchPlayerBox", Child(go, "searchPlayerBox"));
            ListBox(search, "Name OnlineTip", "BtnAdd", "BG0 BG1");
            Child(search, "SearchBox/InputField").AddComponent<InputField>();
            Press(search, "SearchBox/BtnSearch", view.btnEvent_SearchPlayer);
            Press(go, "BtnBack", view.Back);
        }

        // The season ranking: world and country tabs, the games (the first shown is the duck hunt, type 13), the list
        // with the player's own row, and the back button.
        static void RankingView(GameObject go)
        {
            RankingView view = go.GetComponent<RankingView>();
            go.AddComponent<RectTransform>();
            GameObject menu = Set(view, "panelLeftContent", Child(go, "PanelLeft").transform).gameObject;
            Tabs(menu, view.OnClick_PanelLeftItem, "BtnGlobalRanking", "BtnGlobalRanking", "BtnCountryRanking");
            BoxRankGames games = Child(go, "Games").AddComponent<BoxRankGames>();
            foreach (int gameType in new[] { 13, 14, 15, 16, 9, 10, 11, 12 })
            {
                Transform game = Press(games.gameObject, "Game" + gameType, null).transform;
                game.GetComponent<Button>().onClick.AddListener(() => games.OnClick_Item(game));
                Child(game.gameObject, "Select", gameType == 13);
            }
            RankList(Child(go, "BoxRankList").AddComponent<BoxRankList>().gameObject);
            Press(go, "BtnBack", view.OnClick_Back);
        }

        // The ranking from Home's friend bar: area tabs, game tabs, the list with the player's own row.
        static void RankView(GameObject go)
        {
            RankView view = go.GetComponent<RankView>();
            go.AddComponent<RectTransform>();
            Sprite off = TabSprites(view, "btnTabTextures");
            TabSprites(view, "btnTabTextures1");
            for (int i = 0; i < 4; i++)
            {
                Press(go, "LineH/BtnTab" + i, null).GetComponent<Image>().sprite = off;
                if (i < 3) Press(go, "LineV/BtnTab" + i, null).GetComponent<Image>().sprite = off;
            }
            RankList(Set(view, "rankListBox", Child(go, "rankListBox")));
            Press(go, "BtnBack", view.Back);
        }

        static void RankList(GameObject box)
        {
            string[] parts = { "Name Score Country RankNum", "", "Rank1 Rank2 Rank3" };
            ListBox(box, parts[0], parts[1], parts[2]);
            Row(Child(box, "MyRankItem", false), parts[0], parts[1], parts[2]);
        }

        // The profile: the name and avatar at the left, its two tabs, the profile box with the play time per game, the
        // settings box where the avatar, nickname, gender, region and birthday are changed and saved, the phone and email
        // bound and the account deleted.
        static void PersonalView(GameObject go)
        {
            PersonalView view = go.GetComponent<PersonalView>();
            go.AddComponent<RectTransform>();
            Child(go, "PanelLeft/UserTitle/Avatar/Sprite").AddComponent<Image>();
            Child(go, "PanelLeft/UserTitle/Text").AddComponent<Text>();
            GameObject menu = Set(view, "panelLeftContent", Child(go, "PanelLeft/Items").transform).gameObject;
            Tabs(menu, view.OnClick_PanelLeftItem, "BtnPersonalProfile", "BtnPersonalProfile", "BtnUserSettings");
            foreach (Transform tab in menu.transform)
            {
                Child(tab.gameObject, "IconOn").AddComponent<Image>();
                Child(tab.gameObject, "IconOn/IconOff").AddComponent<Image>();
            }
            GameObject profile = Child(go, "PanelContent/BoxPersonalProfile");
            profile.AddComponent<BoxPersonalProfile>();
            GameObject record = Set(view, "gameRecordItem", Child(profile, "gameRecordItem", false));
            Child(record, "time/Text").AddComponent<Text>().gameObject.AddComponent<TextAutoLanguage2>();
            Child(record, "name/Label").AddComponent<Text>();
            Child(record, "Icon/Sprite").AddComponent<Image>();
            Set(view, "gameRecordContent", Child(profile, "gameRecordContent"));
            UserSettings(Child(go, "PanelContent/BoxUserSettings", false).AddComponent<BoxUserSettings>());
            Press(go, "PanelContent/BoxUserSettings/inputs/Delete/BtnDeleteAccount", view.OnClick_DeleteAccount);
            ModalDeleteAccount(go);
            Press(go, "BtnBack", view.OnClick_Back);
        }

        static void UserSettings(BoxUserSettings box)
        {
            GameObject inputs = Set(box, "inputs", Child(box.gameObject, "inputs"));
            foreach (string field in new[] { "Nickname", "Mobile", "Email", "Birthday", "ItemBox/Region" })
            {
                Child(inputs, field + "/InputField").AddComponent<InputField>();
            }
            Child(inputs, "ItemBox/Gender/Text0");
            Child(inputs, "ItemBox/Gender/Text1");
            Child(inputs, "FixBox/Nickname").AddComponent<Text>();
            Child(inputs, "FixBox/ID").AddComponent<Text>();
            Child(inputs, "FixBox/Avatar/Mask/Sprite").AddComponent<Image>();
            Press(inputs, "Mobile/BtnBind", box.OnClick_BindPhone);
            Press(inputs, "Email/BtnBind", box.OnClick_BindEmail);
            Press(inputs, "ItemBox/Gender", box.OnClick_ChangeGender);
            Press(inputs, "ItemBox/Region/BtnPick", box.OpenLocationPicker);
            Press(inputs, "Birthday/BtnPick", box.OpenDatePicker);
            Press(inputs, "FixBox/Avatar", box.ShowAvatarSelectView);
            Set(box, "bgArray", new[] { "Mobile", "Nickname", "Email", "ItemBox/Region", "ItemBox/Gender", "Birthday", "Delete" }
                .Select(row => Child(inputs, row + "/Bg").AddComponent<Image>()).ToArray());
            Set(box, "datePickerPrefab", Resources.Load<GameObject>("Prefabs/Views/DatePicker"));
            // The avatar picker: a grid with the add button (a picture from the gallery) and an item per avatar.
            GameObject picker = Set(box, "avatarSelectView", Child(box.gameObject, "avatarSelectView", false).transform).gameObject;
            Press(picker, "FrameBox/BtnClose", null);
            Press(Child(picker, "FrameBox/Grid").AddComponent<GridLayoutGroup>().gameObject, "AddBtn", null);
            Set(box, "avatarPrefab", Resources.Load<GameObject>("Prefabs/Views/AvatarItem"));
        }

        // A birthday picker on its own canvas: the date, a step each way for year, month and day, close and enter.
        static void DatePicker(DatePickerGroupNew picker)
        {
            foreach ((string part, Action<int> change) in new (string, Action<int>)[] { ("year", picker.ChangeYear), ("month", picker.ChangeMonth), ("day", picker.ChangeDay) })
            {
                Child(picker.gameObject, part + "Text").AddComponent<Text>();
                Press(picker.gameObject, part + "Up", () => change(1));
                Press(picker.gameObject, part + "Down", () => change(-1));
            }
            Set(picker, "btnClose", Press(picker.gameObject, "btnClose", null));
            Set(picker, "btnEnter", Press(picker.gameObject, "btnEnter", null));
        }

        // The shop: three option tabs (products, bag, equipped) and a card carousel for each, the card in the middle
        // described below them, and the arrows and back button.
        static void ShopView(GameObject go)
        {
            ShopView view = go.GetComponent<ShopView>();
            go.AddComponent<RectTransform>();
            TabSprites(view, "optionSprites");
            GameObject options = Set(view, "options", Child(go, "options"));
            foreach (string option in new[] { "Products", "Bag", "Equipped" })
            {
                Child(options, option).AddComponent<Image>();
            }
            foreach ((string panel, string button) in new[] { ("productsPanel", "BtnBuy"), ("bagPanel", "BtnUse"), ("equippedPanel", "BtnCancel") })
            {
                ScrollRect scroll = Child(go, panel).AddComponent<ScrollRect>();
                scroll.content = (RectTransform)Child(scroll.gameObject, "Content").transform;
                ScrollPanel cards = Set(view, panel, scroll.gameObject.AddComponent<ScrollPanel>());
                cards.initType = ScrollPanel.InitType.Dynamic;
                GameObject card = Child(scroll.content.gameObject, "Card");
                cards.prefabs = new List<GameObject> { card };
                Child(card, "Box/Image").AddComponent<Image>();
                Child(card, "TextFrame/Text").AddComponent<Text>().gameObject.AddComponent<TextAutoLanguage>();
                Set(Child(Press(card, button, null).gameObject, "Text").AddComponent<Text>().gameObject.AddComponent<TextAutoLanguage>(), "textID", button == "BtnBuy" ? 66 : 0);
                if (button == "BtnBuy")
                {
                    Child(card, "Cost/Icon").AddComponent<Image>();
                    Child(card, "Cost/Text").AddComponent<Text>();
                }
            }
            GameObject about = Set(view, "introduceItem", Child(go, "introduceItem"));
            Child(about, "Box/Image").AddComponent<Image>();
            Child(about, "TextFrame/Text").AddComponent<Text>().gameObject.AddComponent<TextAutoLanguage>();
            Child(about, "Detail").AddComponent<Text>().gameObject.AddComponent<TextAutoLanguage>();
            Press(go, "BtnLeft", view.PointerLeft);
            Press(go, "BtnRight", view.PointerRight);
            Press(go, "BtnBack", view.Back);
        }

        // A step of the new-user guide on its own canvas: the mask with its hole over the target, the hit and pointer
        // icons, the tip frame, OK and skip, and the pictures that some steps show.
        static void NewUserGuider(GameObject go)
        {
            NewUserGuider guider = go.GetComponent<NewUserGuider>();
            go.AddComponent<Canvas>();
            Press(Set(guider, "hollowOutMask", Child(go, "hollowOutMask").AddComponent<HollowOutMask>()).gameObject, "", null);
            Set(guider, "iconPointerHit", (RectTransform)Child(go, "iconPointerHit").AddComponent<Image>().transform);
            Set(guider, "iconPointer", (RectTransform)Child(go, "iconPointer").transform);
            RectTransform tip = Set(guider, "frameTip", (RectTransform)Child(go, "frameTip").AddComponent<ContentSizeFitter>().transform);
            Child(tip.gameObject, "Text").AddComponent<Text>();
            Press(go, "BtnOK", null).gameObject.SetActive(false);
            Press(go, "BtnSkip", guider.OnClick_Skip);
            foreach (string picture in new[] { "IconModule", "IconModule_artemis", "IconHumanShoot", "IconRect", "CrossHair-Light", "ImageRenderModule/Plane",
                "ImageRenderModule/Module2", "ImageRenderModule/Module" })
            {
                Child(go, picture, false);
            }
            Child(go, "ImageRenderModule", false);
        }

        // An image with a button at that path ("" for the object itself), wired to the handler when there is one.
        static Button Press(GameObject parent, string path, UnityAction onClick)
        {
            GameObject go = path.Length == 0 ? parent : Child(parent, path);
            Button button = (go.GetComponent<Image>() ?? go.AddComponent<Image>()).gameObject.AddComponent<Button>();
            if (onClick != null) button.onClick.AddListener(onClick);
            return button;
        }

        // The items of a left menu: each with its label, the light of the selected one (on for the one given), and a
        // click that selects it.
        static void Tabs(GameObject menu, Action<Transform> onClick, string selected, params string[] names)
        {
            foreach (string name in names)
            {
                Transform tab = Press(menu, name, null).transform;
                tab.GetComponent<Button>().onClick.AddListener(() => onClick(tab));
                Child(tab.gameObject, "Text").AddComponent<Text>();
                Child(tab.gameObject, "LightMask", name == selected);
            }
        }

        // A tab sprite off and on, told apart by name; gives the one off, which the tabs show first.
        static Sprite TabSprites(Component view, string field)
        {
            return Set(view, field, new[] { Resources.Load<Sprite>("Textures/Common/TabOff"), Resources.Load<Sprite>("Textures/Common/TabOn") })[0];
        }

        // A list box: ScrollView/Viewport/Content with the template row "Item" (see Row).
        static void ListBox(GameObject box, string texts, string buttons, string others = "")
        {
            Row(Child(box, "ScrollView/Viewport/Content/Item"), texts, buttons, others);
        }

        // A row: its avatar, its labels, its buttons and other parts, each list split by spaces.
        static void Row(GameObject row, string texts, string buttons, string others)
        {
            Child(row, "Avatar/Sprite").AddComponent<Image>();
            Func<string, string[]> parts = list => list.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            foreach (string text in parts(texts)) Child(row, text).AddComponent<Text>();
            foreach (string button in parts(buttons)) Press(row, button, null);
            foreach (string other in parts(others)) Child(row, other);
        }
    }
}
