// Stand-in for the Sign in with Apple plugin's ICredential (AppleAuth.Interfaces): a successful login's user id.
namespace AppleAuth.Interfaces
{
    public interface ICredential
    {
        string User { get; }
    }
}
