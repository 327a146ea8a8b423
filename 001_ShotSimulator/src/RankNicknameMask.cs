/*
 * Masks email-like nicknames for ranking display and returns all other input unchanged. Examples:
 * the local part "abcdef" becomes "abc***", and "ab" becomes "**". The domain is always kept as
 * written.
 */
using System;

/// <summary>
/// 排行榜昵称脱敏（仅展示层使用）。
/// 规则：邮箱本地部分长于 3 位时尾 3 位 -> ***；否则本地部分全部用 * 填满长度。
/// </summary>
public static class RankNicknameMask
{
    public static string ForRankDisplay(string nickname)
    {
        if (string.IsNullOrEmpty(nickname))
        {
            return nickname;
        }

        int atIdx = nickname.IndexOf('@');
        // Returned unchanged when there is no '@', when it comes first or last, or when there is
        // more than one.
        if (atIdx <= 0 || atIdx != nickname.LastIndexOf('@') || atIdx >= nickname.Length - 1)
        {
            return nickname;
        }

        string local = nickname.Substring(0, atIdx);
        string domain = nickname.Substring(atIdx + 1);
        // A domain without a dot is returned unchanged.
        if (local.Length == 0 || domain.Length == 0 || domain.IndexOf('.') < 0)
        {
            return nickname;
        }

        if (local.Length > 3)
        {
            // A four-character local part such as "abcd" becomes "a***".
            return local.Substring(0, local.Length - 3) + "***@" + domain;
        }

        return new string('*', local.Length) + "@" + domain;
    }
}
