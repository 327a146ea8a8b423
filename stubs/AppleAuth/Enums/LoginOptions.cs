// Stand-in for the Sign in with Apple plugin's LoginOptions (AppleAuth.Enums): what a login asks to share.
using System;

namespace AppleAuth.Enums
{
    [Flags]
    public enum LoginOptions
    {
        None = 0,
        IncludeFullName = 1 << 0,
        IncludeEmail = 1 << 1,
    }
}
