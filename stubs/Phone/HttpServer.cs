// Stand-in for the small HTTP server library FileServerHost streams files with (HttpServer). It
// holds state only: the server listens on nothing, and a response sends nothing.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace HttpServer
{
    public sealed class HttpRequest
    {
        public string Version { get; set; }

        public Dictionary<string, string> Headers { get; } = new Dictionary<string, string>();
    }

    public sealed class HttpResponse
    {
        public HttpResponse(Socket socket, HttpStatusCode status, string contentType, Stream content, string version)
        {
            Socket = socket;
            Status = status;
            ContentType = contentType;
            Content = content;
            Version = version;
        }

        public Socket Socket { get; }

        public HttpStatusCode Status { get; set; }

        public string ContentType { get; set; }

        public Stream Content { get; set; }

        public string Version { get; set; }

        public Dictionary<string, string> Headers { get; } = new Dictionary<string, string>();

        /// <summary>Would write the status line and headers to the socket.</summary>
        public void SendHeaders(long contentLength)
        {
            throw new NotSupportedException("The HTTP server is not available here.");
        }
    }

    /// <summary>Would listen on the port and hand each request, with its socket, to the handler.</summary>
    public sealed class WebServer
    {
        public WebServer(ushort port, Func<HttpRequest, Socket, CancellationToken, Task> requestHandler)
        {
            Port = port;
            RequestHandler = requestHandler;
        }

        public ushort Port { get; }

        public Func<HttpRequest, Socket, CancellationToken, Task> RequestHandler { get; }

        public void Close()
        {
        }
    }
}
