// Stand-in for Best HTTP's HTTPRequest (BestHTTP): the request behind a WebSocket, holding the server's answer
// to the upgrade request (null until one came).
namespace BestHTTP
{
    public sealed class HTTPRequest
    {
        public HTTPResponse Response { get; internal set; }
    }
}
