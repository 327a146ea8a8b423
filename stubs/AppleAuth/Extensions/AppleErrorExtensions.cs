// Stand-in for the Sign in with Apple plugin's AppleErrorExtensions (AppleAuth.Extensions): reads an error's
// code as an AuthorizationErrorCode.
using AppleAuth.Enums;
using AppleAuth.Interfaces;

namespace AppleAuth.Extensions
{
    public static class AppleErrorExtensions
    {
        public static AuthorizationErrorCode GetAuthorizationErrorCode(this IAppleError error)
        {
            return (AuthorizationErrorCode)error.Code;
        }
    }
}
