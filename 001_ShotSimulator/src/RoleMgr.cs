using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using VelnoVel;

/// <summary>
/// Avatars and the roles of local matches. Preset avatar ids 0 to 6 are the sprites
/// "Textures/Avatar/Player0" to "Player6", ids from 7 on are "Textures/Avatar/&lt;id - 7&gt;"; ids 1 to
/// roleCount are the roles two players pick from. A negative id is an uploaded avatar: its url.
/// </summary>
public static class RoleMgr
{
    public const int roleCount = 6;

    /// <summary>
    /// The number of preset avatars: the sprites in Resources "Textures/Avatar".
    /// </summary>
    public static int GetAvatarListLen()
    {
        return Resources.LoadAll<Sprite>("Textures/Avatar").Length;
    }

    public static bool IsRoleAvatar(int avatarID)
    {
        return avatarID >= 1 && avatarID <= roleCount;
    }

    public static void SetAvatarToImage(Image image, int avatarID, string avatarUrl)
    {
        SetAvatarToImage(image, null, avatarID, avatarUrl);
    }

    /// <summary>
    /// Shows the avatar in image; an uploaded one is downloaded on owner (or on a shared host when
    /// owner is null) and shown when it arrives.
    /// </summary>
    public static void SetAvatarToImage(Image image, MonoBehaviour owner, int avatarID, string avatarUrl)
    {
        if (avatarID >= 0)
        {
            string path = avatarID < 7 ? "Textures/Avatar/Player" + avatarID : "Textures/Avatar/" + (avatarID - 7);
            image.sprite = Resources.Load<Sprite>(path);
        }
        else if (!string.IsNullOrEmpty(avatarUrl))
        {
            if (owner)
            {
                owner.StartCoroutine(LoadAvatar(image, avatarUrl));
            }
            else
            {
                CoroutineStarter.Start(LoadAvatar(image, avatarUrl));
            }
        }
    }

    /// <summary>
    /// Shows the role's avatar and returns its name. An id that is no role is the player's own
    /// avatar (player 1 of a local match starts with it): the user's nickname is returned then.
    /// </summary>
    public static string GetRoleInfo(int roleId, Image image, MonoBehaviour owner = null)
    {
        if (!IsRoleAvatar(roleId))
        {
            SetAvatarToImage(image, owner, roleId, LoginMgr.myUserInfo.avatarUrl);
            return LoginMgr.myUserInfo.nickname;
        }
        SetAvatarToImage(image, owner, roleId, null);
        return TextAutoLanguage2.GetTextByCNKey("角色") + roleId;
    }

    private static IEnumerator LoadAvatar(Image image, string url)
    {
        using (UnityWebRequest request = UnityWebRequestTexture.GetTexture(url))
        {
            yield return request.SendWebRequest();
            if (request.result != UnityWebRequest.Result.Success)
            {
                Debug.LogWarning("avatar download failed: " + url);
                yield break;
            }
            Texture2D texture = DownloadHandlerTexture.GetContent(request);
            if (image)
            {
                image.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            }
        }
    }
}
