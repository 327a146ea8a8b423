// Stand-in for Best HTTP's HTTPResponse (BestHTTP): the status code and reason phrase the server answered with.
namespace BestHTTP
{
    public sealed class HTTPResponse
    {
        public int StatusCode { get; }
        public string Message { get; }

        internal HTTPResponse(int statusCode, string message)
        {
            StatusCode = statusCode;
            Message = message;
        }
    }
}
