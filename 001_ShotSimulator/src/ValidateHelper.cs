using System.Text.RegularExpressions;

/// <summary>
/// Checks the form of an account before a code is sent to it.
/// </summary>
public static class ValidateHelper
{
    public static bool IsEmail(string text)
    {
        return text != null && Regex.IsMatch(text, @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
    }

    /// <summary>
    /// A mainland China mobile number: 11 digits starting with 1.
    /// </summary>
    public static bool IsMobilePhone(string text)
    {
        return text != null && Regex.IsMatch(text, @"^1\d{10}$");
    }
}
