/*
 * Localizes UI labels. A static layer loads a JSON table of key-to-string pairs from Resources for
 * the chosen language and saves that choice in PlayerPrefs. When the language changes, it
 * re-applies every live registered component and then raises OnLanguageChanged. Each
 * TextAutoLanguage2 component registers itself in Start and writes the text for its serialized key
 * into a legacy Text, or else into a TMP target, optionally formatted and with per-language font
 * size and line spacing. The file also holds three classes of per-language string fields, with
 * Chinese as the base and English and Japanese as subclasses, plus an extension that trims a Text
 * value with an ellipsis so it fits its rect.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;

/// <summary>
/// Chinese strings held as public instance fields named by a numeric suffix; the numbers are
/// neither contiguous nor in order, and several values are composite format strings whose {0} and
/// {1} must be filled through string.Format before display.
/// </summary>
class LanguageDefault
{
    /// <summary>
    /// An empty entry; LanguageEnglish does not redeclare it, so English instances inherit this
    /// same empty value.
    /// </summary>
    public string text0 = "";
    public string text1 = "昵 称 :";
    public string text2 = "手 机 号 :";
    public string text3 = "性 别 :";
    public string text4 = "出生日期 :";
    public string text5 = "国 籍 :";
    public string text6 = "所在地区 :";
    public string text7 = "保存";
    public string text8 = "男";
    public string text9 = "女";
    public string text10 = "未填写";
    public string text11 = "昵称不能为空";
    public string text12 = "保存成功";
    public string text13 = "我的";
    public string text14 = "   连接   ";
    public string text15 = "正在连接";
    public string text16 = "连接成功";
    public string text17 = "断开连接";
    public string text18 = "神弓";
    public string text19 = "神箭";
    public string text20 = "设置";
    public string text21 = "教程";
    public string text22 = "商城";
    public string text23 = "设备";
    public string text24 = "账 号 :";
    public string text25 = "密 码 :";
    public string text26 = "找回密码";
    public string text27 = "新用户注册";
    public string text28 = "账 号 :";
    public string text29 = "密 码 :";
    public string text30 = "确认密码 :";
    public string text31 = "昵 称 :";
    public string text32 = "性 别 :";
    public string text33 = "登录";
    public string text34 = "手 机 号 :";
    public string text35 = "验 证 码 :";
    public string text36 = "新 密 码 :";
    public string text37 = "确认密码 :";
    public string text38 = "获取";
    public string text39 = "账 号";
    public string text40 = "手机号";
    public string text41 = "请输入账号";
    public string text42 = "请输入密码";
    public string text43 = "登录成功";
    public string text44 = "密码错误";
    public string text45 = "该用户尚未注册";
    public string text46 = "账号长度至少6位";
    public string text47 = "密码长度至少6位";
    public string text48 = "两次输入的密码不一致";
    public string text49 = "请输入游戏昵称";
    public string text50 = "该用户无法重复注册";
    public string text51 = "注册成功";
    public string text61 = "请连接设备";
    public string text62 = "关闭";
    public string text63 = "商品";
    public string text64 = "背包";
    public string text65 = "已装备";
    public string text66 = "购买";
    public string text67 = "属性";
    public string text68 = "操作难度 : ";
    public string text69 = "设备教程";
    public string text70 = "游戏教程";
    public string text71 = "角色选择";
    public string text72 = "玩家1";
    public string text73 = "玩家2";
    public string text74 = "开始游戏";
    public string text87 = "本轮玩家";
    public string text88 = "继续";
    public string text89 = "主页";
    public string text90 = "分享";
    public string text91 = "再来";
    public string text92 = "友谊赛";
    public string text93 = "当前玩家";
    public string text94 = "选择距离";
    public string text95 = "得分:";
    public string text96 = "新手教程";
    public string text97 = "返回主页";
    public string text98 = "完成";
    public string text99 = "闯关";
    public string text100 = "限时";
    public string text101 = "排行榜";
    public string text102 = "游戏";
    public string text103 = "绑定";
    public string text104 = "结束";
    public string text105 = "胜利";
    public string text106 = "失败";
    public string text107 = "已售罄";
    public string text108 = "使用";
    public string text109 = "使用中";
    public string text110 = "取消";
    public string text111 = "需要装备倍镜";
    public string text112 = "需要装备射速卡";
    public string text113 = "弓";
    public string text114 = "箭";
    /// <summary>
    /// Needs one format argument; with argument 2 it reads 第 2 局.
    /// </summary>
    public string text115 = "第 {0} 局";
    public string text117 = "长度{0}~{1}位,限英文和数字";
    /// <summary>
    /// Takes two format arguments, {0} and {1}, as the lower and upper length bounds; the same
    /// holds for text119.
    /// </summary>
    public string text118 = "靶子已超出当前射程，请加大拉距或去商城装备射速卡！";
    public string text119 = "长度{0}~{1}位,可使用中文";
    public string text500 = "陀螺仪初始化";
    public string text501 = "地磁计初始化";
    public string text502 = "视角回正";
    public string text503 = "16G加速计";
    public string text504 = "64G加速计";
    public string text122 = "排行榜";
    public string text123 = "好友";
    public string text124 = "开始游戏";
    public string text125 = "联机游戏";
    public string text126 = "编 号 :";
    public string text133 = "开始游戏";
    public string text127 = "闯关游戏";
    public string text128 = "限时游戏";
    public string text129 = "PK游戏";
    public string text132 = "PK模式";
    public string text130 = "静止靶PK";
    public string text131 = "闯关PK";
    public string text401 = "选择关卡";
    public string text134 = "游戏模式";
    public string text135 = "野兔关卡";
    public string text136 = "野鸡关卡";
    public string text137 = "野狼关卡";
    public string text302 = "背景音乐";
    public string text303 = "音效";
    public string text304 = "语言";
    public string text305 = "简体中文";
    public string text306 = "十字准心";
    public string text307 = "开";
    public string text308 = "关";
    public string text309 = "射箭难度";
    public string text310 = "简单";
    public string text311 = "普通";
    public string text312 = "困难";
    public string text313 = "实际箭重";
    public string text314 = "{0}克";
    public string text315 = "游戏设置";
    public string text318 = "新手引导";
    public string text301 = "关于我们";
    public string text316 = "用户协议";
    public string text317 = "隐私政策";
    public string text300 = "退出登录";
    public string text400 = "退出游戏";
    public string text76 = "视角归位";
    public string text77 = "上一步";
    public string text78 = "下一步";
    public string text79 = "完成";
    public string text80 = "视角回正";
    public string text81 = "实体弓指向正前方，然后点击视角回正。";
    public string text82 = "开始初始化";
    public string text83 = "停止初始化";
    public string text84 = "尽量尝试多角度旋转模块，直到XYZ三个象限中多点形成圆形为止。";
    public string text85 = "开始初始化";
    public string text86 = "校准时需要将瞄准模块静止放在桌面上。";
    public string text116 = "重新初始化";
    public string text120 = "校准效果不理想，请重新校准！";
    public string text121 = "取消初始化";
    public string text200 = "引导";
    public string text201 = "开镜";
    public string text202 = "加速";
    public string text203 = "视角归位";
    public string text204 = "查看靶子";
    public string text205 = "关闭";
    public string text1000 = "在固定的时间内尽量射更多的箭。";
    public string text1001 = "总环数逐渐增加，挑战自己的纪录。";
    public string text2000 = "两个人轮流射箭，使用奥运会的规则进行PK。";
    public string text2001 = "比赛最多为5局，每局3支箭，交替射箭。";
    public string text2002 = "获胜者获得积分2分，打平各1分，输者不得积分。";
    public string text2003 = "先得6分者胜利，如5局打完是平局，则加赛一箭定胜负。";
    public string text101000 = "{0}倍镜";
    public string text101001 = "{0}倍射速卡";
    public string text111000 = "射箭瞄准时，视距放大{0}倍。";
    public string text111001 = "射箭时，射速增加{0}倍。";
    public string text200000 = "反曲弓";
    public string text201000 = "18磅反曲弓";
    public string text201001 = "25磅反曲弓";
    public string text201002 = "碳纤维箭";
    public string text211000 = "奥运比赛专用比赛弓";
    public string text211001 = "奥运比赛专用比赛弓";
    public string text211002 = "奥运比赛专用比赛箭";
	public string text1234560 = "基础设置";
	public string text1234561 = "退出应用";
	public string text1234562 = "开始";
	public string text1234563 = "联机";
}
/// <summary>
/// Every field here reuses a base field name, so it hides the base field rather than overriding it.
/// Reading text1 through a LanguageDefault-typed reference gives the Chinese value, while reading
/// it through a LanguageEnglish-typed reference gives the value below. Fields not redeclared, such
/// as text0, come from the base.
/// </summary>
class LanguageEnglish : LanguageDefault
{
    public string text1 = "Name :";
    public string text2 = "Phone :";
    public string text3 = "Gender :";
    public string text4 = "Birthday :";
    public string text5 = "Country :";
    public string text6 = "Region :";
    public string text7 = "Save";
    public string text8 = "Male";
    public string text9 = "Female";
    public string text10 = "Not Filled In";
    public string text11 = "Name Cannot Be Empty";
    public string text12 = "Saved Successfully";
    public string text13 = "My";
    public string text14 = "Connect";
    public string text15 = "Connecting";
    public string text16 = "Connected";
    public string text17 = " Break ";
    public string text18 = "Bow";
    public string text19 = "Arrow";
    public string text20 = "SetUp";
    public string text21 = "Course";
    public string text22 = "Shop";
    public string text23 = "Device";
    public string text24 = "Account:";
    public string text25 = "Password:";
    public string text26 = "Retrieve Password";
    public string text27 = "New User Register";
    public string text28 = "Account :";
    public string text29 = "Password :";
    public string text30 = "Confirm    Password :";
    public string text31 = "Nickname :";
    public string text32 = "Gender :";
    public string text33 = "Login";
    public string text34 = "Phone :";
    public string text35 = "Code :";
    public string text36 = "Password :";
    public string text37 = "Confirm  Password :";
    public string text38 = "Get";
    public string text39 = "Account";
    public string text40 = "Phone Number";
    public string text41 = "Please Enter Account";
    public string text42 = "Please Enter Password";
    public string text43 = "Login Successful";
    public string text44 = "Wrong Password";
    public string text45 = "User Not Register";
    public string text46 = "Account At Least 6 Digits";
    public string text47 = "Password At Least 6 Digits";
    public string text48 = "Two Passwords Are Inconsistent";
    public string text49 = "Please Enter Nickname";
    public string text50 = "Unable To Re Register";
    public string text51 = "Register Successful";
    public string text61 = "Please Connect Device";
    public string text62 = "Close";
    public string text63 = "Products";
    public string text64 = "Bag";
    public string text65 = "Equipped";
    public string text66 = "Buy";
    public string text67 = "Property";
    public string text68 = "Difficulty : ";
    public string text69 = "Device Course";
    public string text70 = "Game Course";
    public string text71 = "Select PFP";
    public string text72 = "Player1";
    public string text73 = "Player2";
    public string text74 = "Start";
    public string text87 = "Current Round Player";
    public string text88 = "Continue";
    public string text89 = "Home";
    public string text90 = "Share";
    public string text91 = "Again";
    public string text92 = "PvP";
    public string text93 = "Player";
    public string text94 = "Select Range";
    public string text95 = "Score:";
    public string text96 = "New Player Guide";
    public string text97 = "Back";
    public string text98 = "Complete";
    public string text99 = "Challenge";
    public string text100 = "Limit";
    public string text101 = "Rank";
    public string text102 = "Game";
    public string text103 = "Bind";
    public string text104 = "Over";
    public string text105 = "Win";
    public string text106 = "Lose";
    public string text107 = "SoldOut";
    public string text108 = "Use";
    public string text109 = "Inuse";
    public string text110 = "Cancel";
    public string text111 = "Multiple Mirrors Is Required";
    public string text112 = "Shoot Card Is Required";
    public string text113 = "Bow";
    public string text114 = "Arrow";
    /// <summary>
    /// With format argument 3 this becomes Round 3; without string.Format the braces stay in the
    /// shown text.
    /// </summary>
    public string text115 = "Round {0}";
    public string text117 = "Limit {0}~{1} Bit, English And Figures";
    public string text118 = "The target has exceeded the current range, please increase the pull distance or go to the shop to equip the shoot card!";
    public string text119 = "Limit {0}~{1} Bit, Can Use Chinese";
    public string text500 = "Gyr Init";
    public string text501 = "Mag Init";
    public string text502 = "ResetView";
    public string text503 = "16G Acc";
    public string text504 = "64G Acc";
    public string text122 = "Rank";
    public string text123 = "Friend";
    public string text124 = "Start";
    public string text125 = "Online";
    public string text126 = "ID :";
    public string text133 = "Stand Alone";
    public string text127 = "Hunting";
    public string text128 = "Target";
    public string text129 = "1 v 1";
    public string text132 = "Dart Game";
    public string text130 = "TARGET";
    public string text131 = "HUNTING";
    public string text401 = "Select Level";
    public string text134 = "Hunting";
    public string text135 = "Hare";
    public string text136 = "Pheasant";
    public string text137 = "Wild Wolf";
    public string text302 = "BGM";
    public string text303 = "Sound";
    public string text304 = "Language";
    public string text305 = "English";
    public string text306 = "CrossHair";
    public string text307 = "ON";
    public string text308 = "OFF";
    public string text309 = "ShootLevel";
    public string text310 = "Easy";
    public string text311 = "Normal";
    public string text312 = "Hard";
    public string text313 = "ArrowWeight";
    public string text314 = "{0}Gram";
    public string text315 = "Game Settings";
    public string text318 = "Novice Guidance";
    public string text301 = "About Us";
    public string text316 = "User Agreement";
    public string text317 = "Privacy Policy";
    public string text300 = "Quit Login";
    public string text400 = "Quit Game";
    public string text76 = "ResetView";
    public string text77 = "Back";
    public string text78 = "Next";
    public string text79 = "Complete";
    public string text80 = "ResetView";
    public string text81 = "Point the solid bow to the front, and then click \nthe angle of view to return to the front.";
    public string text82 = "Calibrate";
    public string text83 = "Stop";
    public string text84 = "Try to rotate the module at multiple angles until \nmultiple points in the three quadrants of XYZ form a circle.";
    public string text85 = "Calibrate";
    public string text86 = "During calibration, the aiming module needs to be placed on the desktop.";
    public string text116 = "Redo";
    public string text120 = "The calibration effect is not ideal, please recalibrate!";
    public string text121 = "Cancel";
    public string text200 = "Tips";
    public string text201 = "Scope";
    public string text202 = "Acc";
    public string text203 = "Aim Reset";
    public string text204 = "Target";
    public string text205 = "Close";
    public string text1000 = "Shoot as many arrows as you can at a fixed time.";
    public string text1001 = "The total number of rings gradually increased, \nchallenging their own records.";
    public string text2000 = "Two people arched in turn, using the rules of the Olympic Games PK.";
    public string text2001 = "The maximum number of games is 5, 3 arrows in each game, \nshooting arrows alternately.";
    public string text2002 = "The winner will get 2 points and 1 draw each. \nThe loser will not get points.";
    public string text2003 = "If the first 6 points win, \nif it is a draw at the end of the 5 innings, \nthe game will be decided by one arrow.";
    public string text101000 = "{0}X Mirrors";
    public string text101001 = "{0}X Shoot";
    public string text111000 = "When shooting, the sight distance is enlarged by {0} times.";
    public string text111001 = "In archery, the speed increases by {0} times.";
    public string text200000 = "Recurve Bow";
    public string text201000 = "18 Pound Bow";
    public string text201001 = "25 Pound Bow";
    public string text201002 = "Carbon Giber Arrow";
    public string text211000 = "Special bow for Olympic Games.";
    public string text211001 = "Special bow for Olympic Games.";
    public string text211002 = "Special competition arrow for Olympic Games.";
	public string text1234560 = "Base Settings";
	public string text1234561 = "Quit App";
	public string text1234562 = "Start";
	public string text1234563 = "Online";
}
/// <summary>
/// Like LanguageEnglish, this class hides the base fields by reusing their names, so which string
/// is read depends on the static type of the reference. The order of the declarations here differs
/// from the base, which has no effect on access by name.
/// </summary>
class LanguageJapan : LanguageDefault
{
    // 以下不需要翻译，留空
    public string text0 = "";

    // 第三页
    public string text1 = "ニックネーム :";
    public string text2 = "携帯番号 :";
    public string text3 = "性別 :";
    public string text4 = "生年月日 :";
    public string text5 = "国籍 :";
    public string text6 = "地域 :";
    public string text7 = "保存";
    public string text8 = "男性";
    public string text9 = "女性";
    public string text10 = "未入力";
    public string text11 = "ニックネームは必須です";
    public string text12 = "保存に成功しました";

    // 底部导航栏
    public string text13 = "マイページ";
    public string text14 = "接続";
    public string text15 = "接続中";
    public string text16 = "接続成功";
    public string text17 = "接続解除";
    public string text18 = "神弓";
    public string text19 = "神箭";
    public string text20 = "設定";
    public string text21 = "チュートリアル";
    public string text22 = "ショップ";
    public string text23 = "デバイス";

    // 登录页面
    public string text24 = "アカウント :";
    public string text25 = "パスワード :";
    public string text26 = "パスワードを忘れた";
    public string text27 = "新規登録";

    // 注册页面
    public string text28 = "アカウント :";
    public string text29 = "パスワード :";
    public string text30 = "パスワード確認 :";
    public string text31 = "ニックネーム :";
    public string text32 = "性別 :";
    public string text33 = "ログイン";

    // 忘记密码页面
    public string text34 = "携帯番号 :";
    public string text35 = "認証コード :";
    public string text36 = "新しいパスワード :";
    public string text37 = "確認パスワード :";
    public string text38 = "取得";

    // 通用输入占位符
    public string text39 = "アカウント";
    public string text40 = "携帯番号";
    public string text41 = "アカウントを入力してください";
    public string text42 = "パスワードを入力してください";

    // 登录/注册逻辑提示
    public string text43 = "ログイン成功";
    public string text44 = "パスワードが間違っています";
    public string text45 = "ユーザーが登録されていません";
    public string text46 = "アカウントは6文字以上必要です";
    public string text47 = "パスワードは6文字以上必要です";
    public string text48 = "2回のパスワードが一致しません";
    public string text49 = "ゲームのニックネームを入力してください";
    public string text50 = "このユーザーはすでに登録されています";
    public string text51 = "登録成功";

    // 商店页面文本
    public string text61 = "デバイスを接続してください";
    public string text62 = "閉じる";
    public string text63 = "商品";
    public string text64 = "バッグ";
    public string text65 = "装備中";
    public string text66 = "購入";
    public string text67 = "属性";
    public string text68 = "操作難易度 : ";

    // 教程页面
    public string text69 = "デバイスチュートリアル";
    public string text70 = "ゲームチュートリアル";

    // 游戏设置区
    public string text71 = "キャラクター選択";
    public string text72 = "プレイヤー1";
    public string text73 = "プレイヤー2";
    public string text74 = "ゲーム開始";

    // 结算区
    public string text87 = "今回のプレイヤー";
    public string text88 = "続ける";
    public string text89 = "ホーム";
    public string text90 = "共有";
    public string text91 = "もう一度";
    public string text92 = "フレンド戦";

    // 游戏过程
    public string text93 = "現在のプレイヤー";
    public string text94 = "距離を選択";
    public string text95 = "得点:";
    public string text96 = "初心者チュートリアル";
    public string text97 = "ホームへ戻る";
    public string text98 = "完了";
    public string text99 = "ステージモード";
    public string text100 = "タイムアタック";
    public string text101 = "ランキング";
    public string text102 = "ゲーム";
    public string text103 = "連携";
    public string text104 = "終了";
    public string text105 = "勝利";
    public string text106 = "失敗";
    public string text107 = "売り切れ";
    public string text108 = "使用";
    public string text109 = "使用中";
    public string text110 = "キャンセル";
    public string text111 = "スコープを装備してください";
    public string text112 = "射速カードを装備してください";
    public string text113 = "弓";
    public string text114 = "矢";

    // 主页区
    public string text122 = "ランキング";
    public string text123 = "フレンド";
    public string text124 = "ゲーム開始";
    public string text125 = "オンライン対戦";
    public string text126 = "ID :";
    public string text133 = "ゲーム開始";

    // 模式区
    public string text127 = "ステージモード";
    public string text128 = "タイムアタック";
    public string text129 = "PKゲーム";
    public string text132 = "PKモード";
    public string text130 = "静止ターゲットPK";
    public string text131 = "ステージPK";
    public string text401 = "ステージ選択";

    // 游戏模式
    public string text134 = "ゲームモード";
    public string text135 = "ウサギステージ";
    public string text136 = "ニワトリステージ";
    public string text137 = "オオカミステージ";

    // 设置页
    public string text302 = "BGM";
    public string text303 = "効果音";
    public string text304 = "言語";
    public string text305 = "簡体字中国語";
    public string text306 = "クロスヘア";
    public string text307 = "オン";
    public string text308 = "オフ";
    public string text309 = "射撃難易度";
    public string text310 = "簡単";
    public string text311 = "普通";
    public string text312 = "難しい";
    public string text313 = "実際の矢の重さ";
    public string text314 = "{0}グラム";  // 格式占位符

    // 完成页
    public string text315 = "ゲーム設定";
    public string text318 = "初心者ガイド";

    // 关于页
    public string text301 = "私たちについて";
    public string text316 = "利用規約";
    public string text317 = "プライバシーポリシー";
    public string text300 = "ログアウト";

    // 退出页
    public string text400 = "ゲーム終了";

    // 视角重置区
    public string text76 = "視点リセット";
    public string text77 = "前へ";
    public string text78 = "次へ";
    public string text79 = "完了";
    public string text80 = "視点回正";
    public string text81 = "実際の弓を正面に向け、「視点回正」を押してください。";

    // 磁场初始化区
    public string text82 = "初期化開始";
    public string text83 = "初期化停止";
    public string text84 = "XYZ三軸の円形ができるまで多角度で回転させてください。";

    // 地磁计初始化区
    public string text85 = "初期化開始";
    public string text86 = "キャリブレーション中はデバイスを静止させてください。";
    public string text116 = "再初期化";
    public string text120 = "キャリブレーションがうまくいきません。再試行してください！";
    public string text121 = "初期化をキャンセル";

    // 小提示
    public string text200 = "ガイド";
    public string text201 = "スコープON";
    public string text202 = "加速";
    public string text203 = "視点リセット";
    public string text204 = "的を確認";
    public string text205 = "閉じる";

    // 游戏模式提示
    public string text1000 = "制限時間内にできるだけ多くの矢を射ちましょう。";
    public string text1001 = "総得点が徐々に増え、自分の記録に挑戦します。";
    public string text2000 = "2人で交互に矢を放ち、オリンピックルールで対戦します。";
    public string text2001 = "最大5ラウンド、各ラウンド3本の矢を交互に射ちます。";
    public string text2002 = "勝者に2点、引き分けは各1点、敗者は0点です。";
    public string text2003 = "先に6点を取った方が勝利。5ラウンド終了で同点の場合、1本勝負で決着します。";

    // Buffs说明
    public string text101000 = "{0}倍スコープ";
    public string text101001 = "{0}倍射速カード";
    public string text111000 = "照準時、視野が{0}倍に拡大されます。";
    public string text111001 = "矢を射つ速度が{0}倍に上がります。";

    // 商品说明
    public string text200000 = "リカーブボウ";
    public string text201000 = "18ポンド リカーブボウ";
    public string text201001 = "25ポンド リカーブボウ";
    public string text201002 = "カーボンアロー";
    public string text211000 = "オリンピック競技用のリカーブボウ";
    public string text211001 = "オリンピック競技用のリカーブボウ";
    public string text211002 = "オリンピック競技用の矢";

    public string text115 = "第 {0} ラウンド";
    public string text117 = "{0}～{1}文字、英数字のみ使用可能";
    public string text118 = "的が射程外です。引きを強くするか、ショップで射速カードを購入してください！";
    public string text119 = "{0}～{1}文字、中国語も使用可能";
    public string text500 = "ジャイロ初期化";
    public string text501 = "地磁気センサー初期化";
    public string text502 = "視点リセット";
    public string text503 = "16G加速度計";
    public string text504 = "64G加速度計";
	public string text1234560 = "基本設定";
	public string text1234561 = "アプリ終了";
	public string text1234562 = "開始";
	public string text1234563 = "オンライン";
}
/// <summary>
/// 根据配置的key，自动设置多语言文本的内容
/// </summary>
public class TextAutoLanguage2 : MonoBehaviour
{
    /// <summary>
    /// Key into the loaded language dictionary. It must exist in every language's JSON, because
    /// SetTextKey reads it with the throwing indexer.
    /// </summary>
    [SerializeField]
    private string textKey; // 多语言文本的key
    /// <summary>
    /// Checked in array order; the first entry whose language matches the current one is the only
    /// one applied.
    /// </summary>
    [SerializeField]
    private LanguageFontSize[] languageFontSizes = new LanguageFontSize[0]; // 字号自适配
    /// <summary>
    /// -1 means not yet recorded. The first apply stores the component's authored size, and every
    /// later apply resets to it before any per-language override is applied.
    /// </summary>
    private int defaultFontSize = -1;
    /// <summary>
    /// Only used on the legacy Text path; the TMP path does not rebuild layout.
    /// </summary>
    [SerializeField]
    private RectTransform layoutRebuildObject; // 字号自适配后需要重建布局的对象
    /// <summary>
    /// Raised by ApplyToText after the text is set, and only when a legacy Text component is
    /// present, so TMP-only objects never invoke it.
    /// </summary>
    public System.Action<Text> onApplyToNext; // 设置字符后的回调

    /// <summary>
    /// 当语言库发生改变时，会触发此事件
    /// </summary>
    public static event System.Action<LanguageEnum> OnLanguageChanged;

    /// <summary>
    /// 多语言文本的格式化参数
    /// </summary>
    public object[] textFormatArgs = new object[0];
    /// <summary>
    /// Language currently loaded into languageDictionary. ChangeLanguage sets it only after the new
    /// dictionary has deserialized.
    /// </summary>
    static LanguageEnum currentLanguageEnum = LanguageEnum.Chinese;
    /// <summary>
    /// Null until the first ChangeLanguage; every instance and static lookup reads this one shared
    /// table.
    /// </summary>
    static Dictionary<string, string> languageDictionary = null;
    /// <summary>
    /// Live components that have run Start. ChangeLanguage walks this set to refresh them, and
    /// OnDestroy removes each one.
    /// </summary>
    static HashSet<TextAutoLanguage2> textAutoLanguages = new HashSet<TextAutoLanguage2>();
    /// <summary>
    /// Guards Init so the saved language is loaded from Resources only once per run.
    /// </summary>
    static bool inited = false;
    #region 直接使用

    /// <summary>
    /// 开始使用多语言系统
    /// </summary>
    public static void Init()
    {
        // Awake on every component and each static getter calls Init, so this check makes all
        // calls after the first cheap no-ops.
        if (inited)
            return;
        // Set before ChangeLanguage runs, so an OnLanguageChanged handler or an apply that calls a
        // static getter does not re-enter Init and reload the table.
        inited = true;
        // With no saved value, 0 is cast to LanguageEnum; ChangeLanguage maps any value other than
        // English or Japan to the cn asset.
        ChangeLanguage((LanguageEnum)PlayerPrefs.GetInt("Language", 0));
    }

    /// <summary>
    /// 改变语言
    /// </summary>
    /// <param name="languageEnum"></param>
    public static void ChangeLanguage(LanguageEnum languageEnum)
    {
        // Picks the Resources file name: English loads TextAutoLanguage2/en, Japan loads
        // TextAutoLanguage2/Japan, and every other enum value, Chinese included, loads
        // TextAutoLanguage2/cn.
        string languageKey = "cn";
        if (languageEnum == LanguageEnum.English)
            languageKey = "en";
        else if (languageEnum == LanguageEnum.Japan)
            languageKey = "Japan";
        // The TextAsset must contain one flat JSON object of string values. If Resources.Load
        // finds no asset it returns null and reading .text throws here, before the current
        // language or the saved preference is touched.
        languageDictionary = JsonConvert.DeserializeObject<Dictionary<string, string>>(Resources.Load<TextAsset>("TextAutoLanguage2/" + languageKey).text);
        // Updated after the dictionary so that per-language font sizes applied below match the
        // table just loaded.
        currentLanguageEnum = languageEnum;
        // Saves the choice so the next Init starts in this language.
        PlayerPrefs.SetInt("Language", (int)languageEnum);
        // Refreshes every registered component in place; components that have not run Start yet
        // pick up the new table when their own Start applies.
        foreach (var taL in textAutoLanguages)
        {
            // One component whose key is missing throws KeyNotFoundException; catching each one
            // separately lets the rest of the set still update, and only the message is logged.
            try
            {
                taL.ApplyToText();
            }
            catch (System.Exception e)
            {
                Debug.LogError(e.Message);
            }
        }
        // Raised after every registered component has been refreshed, so handlers see the UI
        // already in the new language.
        OnLanguageChanged?.Invoke(languageEnum);
    }

    /// <summary>
    /// 获取当前语言
    /// </summary>
    /// <returns></returns>
    public static LanguageEnum GetLanguage()
    {
        // Ensures the saved language has been loaded even if no component has woken yet.
        Init();
        return currentLanguageEnum;
    }

    /// <summary>
    /// 通过key获取翻译文本
    /// </summary>
    /// <param name="textKey"></param>
    /// <returns></returns>
    public static string GetTextByKey(string textKey)
    {
        // Loads the table on first use so this works before any component exists.
        Init();
        // Uses the indexer, so an absent key throws KeyNotFoundException and a null key throws
        // ArgumentNullException; callers get no fallback text here.
        return languageDictionary[textKey];
    }

    /// <summary>
    /// 通过中文key获取翻译文本
    /// </summary>
    /// <param name="textKey"></param>
    /// <returns></returns>
    public static string GetTextByCNKey(string textKey)
    {
        Init();
        // In this lookup the Chinese text itself is the key. In Chinese mode it is returned
        // without a lookup, so no "cn" entry is needed for it; so is a missing key, such as the
        // message of a failed request's default result.
        if (currentLanguageEnum == LanguageEnum.Chinese || textKey == null)
            return textKey;
        // TryGetValue sets result to null when the key is absent, so the check below falls back to
        // the Chinese input. For example, a Chinese key with no entry in the en table comes back
        // unchanged.
        string result = null;
        languageDictionary.TryGetValue(textKey, out result);
        if (result == null)
            return textKey;
        return result;
    }

    #endregion
    /// <summary>
    /// Loads the table before this component's Start, so the first ApplyToText has a dictionary to
    /// read.
    /// </summary>
    private void Awake()
    {
        Init();
    }

    /// <summary>
    /// Registration waits until Start, so a component on an object that never becomes active is
    /// never refreshed by ChangeLanguage.
    /// </summary>
    private void Start()
    {
        // The set ignores a duplicate add, so each component is refreshed once per language
        // change.
        textAutoLanguages.Add(this);
        ApplyToText();
    }

    /// <summary>
    /// Removing a component that never ran Start is a no-op on the HashSet.
    /// </summary>
    private void OnDestroy()
    {
        textAutoLanguages.Remove(this);
    }

    /// <summary>
    /// 设置多语言文本的key
    /// </summary>
    /// <param name="textKey"></param>
    public void SetTextKey(string textKey)
    {
        // Stores the key first, so later language changes reapply this new key even if the lookup
        // below throws.
        this.textKey = textKey;
        // Throws KeyNotFoundException for a key missing from the current language's table;
        // ChangeLanguage catches that, but Start and direct callers do not.
        var text = languageDictionary[textKey];
        // Formats only when arguments were supplied. With an empty array, a value such as Round
        // {0} is shown with its braces intact.
        if (textFormatArgs.Length > 0)
            text = string.Format(text, textFormatArgs);
        // A legacy Text on the same object takes priority; the TMP path is used only when there is
        // none.
        var comp = GetComponent<Text>();
        if (comp != null)
        {
            comp.text = text;
            // 记录的字体大小
            if (defaultFontSize == -1)
            {
                // The first apply records the authored size. On a later language switch the else
                // branch restores it, so a size set for one language does not carry over to a
                // language that has no override. For example, with an authored size of 24 and a
                // Japan entry of 20, switching to Japan shows 20, and switching back to English
                // resets it to 24.
                defaultFontSize = comp.fontSize;
            }
            else
            {
                comp.fontSize = defaultFontSize;
            }
            // 调整特殊多语言的字体大小
            if (languageFontSizes.Length > 0)
            {
                // Stops at the first entry for the current language; duplicate entries for the
                // same language after it are ignored.
                foreach (var data in languageFontSizes)
                {
                    if(data.language == currentLanguageEnum)
                    {
                        // Values of zero or below, including the -1 noted on the fields, leave the
                        // size as restored above; the line spacing check treats zero and below the
                        // same way.
                        if (data.fontSize > 0)
                            comp.fontSize = data.fontSize;
                        if (data.lineSpacing > 0)
                            comp.lineSpacing = data.lineSpacing;
                        break;
                    }
                }
            }
            // Rebuilds layout right away so parents sized by content fit the new text length in
            // the same frame.
            if (layoutRebuildObject)
            {
                LayoutRebuilder.ForceRebuildLayoutImmediate(layoutRebuildObject);
            }
        }
        else
        {
            // No legacy Text was found, so the text goes to a TMP target. The TMP path records and
            // restores the same defaultFontSize field.
            ApplyLocalizationToTmpText(text);
        }
    }

    /// <summary>
    /// 项目内各多语言节点并非统一使用 TextMeshProUGUI：部分为 TMP_InputField（无 TextMeshProUGUI 组件，但有 TMP_InputField）。
    /// InputField：占位符文案通常对应「账 号」「密 码」等引导短句。
    /// </summary>
    private static TMP_Text ResolveTmpTextTarget(TMP_InputField inputField, TextMeshProUGUI tmpOnSameObject)
    {
        // Order of preference for an input field: a placeholder that is a TMP_Text, then the
        // field's text component, then a TextMeshProUGUI on the same object.
        if (inputField != null)
        {
            // A placeholder that is a Graphic but not a TMP_Text fails this type test and falls
            // through to the text component.
            if (inputField.placeholder != null && inputField.placeholder is TMP_Text placeholderTmp)
                return placeholderTmp;
            // Reached only without a usable TMP placeholder; this then writes the field's
            // displayed text component.
            if (inputField.textComponent != null)
                return inputField.textComponent;
            return tmpOnSameObject;
        }

        // Without an input field only the same-object TextMeshProUGUI is used, and it may be null.
        return tmpOnSameObject;
    }

    /// <summary>
    /// 设置文本（TextMeshProUGUI 或 TMP_InputField 等 TMP_Text）。
    /// </summary>
    private void ApplyLocalizationToTmpText(string text)
    {
        // Both lookups cover objects that carry an input field but no TextMeshProUGUI of their
        // own.
        var inputField = GetComponent<TMP_InputField>();
        var tmpOnSameObject = GetComponent<TextMeshProUGUI>();
        var target = ResolveTmpTextTarget(inputField, tmpOnSameObject);
        // With no TMP target at all, the text is silently dropped and no font adjustment happens.
        if (target == null)
            return;

        target.text = text;

        if (defaultFontSize == -1)
        {
            // TMP sizes are floats but the stored default is an int, so an authored 36.5 is
            // recorded as 36 and is restored as 36 on later applies.
            defaultFontSize = (int)target.fontSize;
        }
        else
        {
            target.fontSize = defaultFontSize;
        }

        // Same first-match override rule as the legacy Text path, applied to the TMP target.
        if (languageFontSizes.Length > 0)
        {
            foreach (var data in languageFontSizes)
            {
                if (data.language == currentLanguageEnum)
                {
                    if (data.fontSize > 0)
                        target.fontSize = data.fontSize;
                    if (data.lineSpacing > 0)
                        target.lineSpacing = data.lineSpacing;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// 获取多语言文本的key
    /// </summary>
    /// <returns></returns>
    public string GetTextKey()
    {
        return textKey;
    }

    /// <summary>
    /// 应用到文本组件上
    /// </summary>
    public void ApplyToText()
    {
        // Re-reads the stored key against the current dictionary and current format arguments, so
        // changing textFormatArgs and then calling this refreshes the shown values.
        SetTextKey(textKey);
        // The callback gets the legacy Text only; after the TMP path this lookup is null and the
        // callback is skipped.
        var text = GetComponent<Text>();
        if (text)
        {
            onApplyToNext?.Invoke(text);
        }
    }
}

/// <summary>
/// 字号自适配
/// </summary>
[System.Serializable]
public class LanguageFontSize
{
    /// <summary>
    /// Compared with the static current language; only the first matching entry in the array
    /// applies.
    /// </summary>
    public LanguageEnum language;
    public int fontSize; // 设为-1时不会改变字号
    public float lineSpacing; // 设为-1时不会改变行距
}

/// <summary>
/// Extension for legacy Text that fits a string into the component's current rect by trimming it
/// and appending an ellipsis character.
/// </summary>
public static class TextEllipsis
{
    /// <summary>
    /// Expects the Text to sit under a Canvas, since the canvas scale factor is read during
    /// measurement.
    /// </summary>
    public static void SetTextWithEllipsis(this Text textComponent, string value)
    {
        // Measures against the rect's current size, so layout must already have sized the rect for
        // the cut to match what is shown.
        Rect rect = textComponent.rectTransform.rect;

        TextGenerator textGenerator = new TextGenerator();
        // Starts from the component's own settings for this size, then copies font, size, style
        // and canvas scale explicitly so the measurement uses the same glyph metrics as on-screen
        // rendering.
        TextGenerationSettings generationSettings = textComponent.GetGenerationSettings(rect.size);
        generationSettings.font = textComponent.font;
        generationSettings.fontSize = textComponent.fontSize;
        generationSettings.fontStyle = textComponent.fontStyle;
        generationSettings.scaleFactor = textComponent.canvas.scaleFactor;

        // Best fit is turned off so the generator reports overflow at the fixed font size instead
        // of shrinking the text to fit.
        generationSettings.resizeTextForBestFit = false;

        // After population, characterCountVisible holds how many characters fit inside the rect
        // with these settings.
        textGenerator.Populate(value, generationSettings);

        string dots = "…";
        string resultText = value;
        int visibleCharCount = textGenerator.characterCountVisible;
        // Trims only when some characters fit but not all. If nothing fits, a count of 0, the full
        // string is assigned unchanged.
        if (value.Length > visibleCharCount && visibleCharCount > 0)
        {
            // Keeps one fewer character than fit, to leave room for the ellipsis. For example, a
            // 20-character value with 12 visible keeps 11 characters plus the ellipsis, 12 in
            // total. The Max and Min calls keep the cut within 0 and the string length.
            int cutPos = System.Math.Max(0, visibleCharCount - 1);
            cutPos = System.Math.Min(value.Length, cutPos);
            resultText = value.Substring(0, cutPos) + dots;
        }

        // The full value is assigned when it already fits.
        textComponent.text = resultText;
    }
}
