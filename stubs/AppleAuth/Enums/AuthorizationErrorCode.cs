// Stand-in for the Sign in with Apple plugin's AuthorizationErrorCode (AppleAuth.Enums): the codes of Apple's
// ASAuthorizationError.
namespace AppleAuth.Enums
{
    public enum AuthorizationErrorCode
    {
        Unknown = 1000,
        Canceled = 1001,
    }
}
