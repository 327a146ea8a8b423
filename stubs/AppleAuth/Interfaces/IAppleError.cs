// Stand-in for the Sign in with Apple plugin's IAppleError (AppleAuth.Interfaces): a failed request's error.
namespace AppleAuth.Interfaces
{
    public interface IAppleError
    {
        int Code { get; }
        string Domain { get; }
        string LocalizedDescription { get; }
    }
}
