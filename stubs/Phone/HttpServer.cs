// Stand-in for the small HTTP server library FileServerHost streams files with (HttpServer), which
// can't be had here. It is a small working replacement over the framework's sockets: the server
// listens on its port on this machine (loopback), reads each request's line and headers and hands
// the request with its socket to the handler, one request a connection; a response writes its
// status line and headers, and the handler writes the body itself.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace HttpServer
{
    public sealed class HttpRequest
    {
        /// <summary>The request line's version, for example "HTTP/1.1".</summary>
        public string Version { get; set; }

        public Dictionary<string, string> Headers { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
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

        /// <summary>Writes the status line and the headers, with the content length, to the
        /// socket.</summary>
        public void SendHeaders(long contentLength)
        {
            var text = new StringBuilder();
            text.Append(Version ?? "HTTP/1.1").Append(' ').Append((int)Status).Append(' ')
                .Append(new HttpResponseMessage(Status).ReasonPhrase).Append("\r\n");
            if (ContentType != null)
            {
                text.Append("Content-Type: ").Append(ContentType).Append("\r\n");
            }
            text.Append("Content-Length: ").Append(contentLength).Append("\r\n");
            foreach (var header in Headers)
            {
                text.Append(header.Key).Append(": ").Append(header.Value).Append("\r\n");
            }
            text.Append("Connection: close\r\n\r\n");
            Socket.Send(Encoding.ASCII.GetBytes(text.ToString()));
        }
    }

    /// <summary>Listens on the port from construction until Close and hands each request, with
    /// its socket, to the handler.</summary>
    public sealed class WebServer
    {
        private readonly Socket listener = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
        private readonly CancellationTokenSource closing = new CancellationTokenSource();

        public WebServer(ushort port, Func<HttpRequest, Socket, CancellationToken, Task> requestHandler)
        {
            Port = port;
            RequestHandler = requestHandler;
            listener.Bind(new IPEndPoint(IPAddress.Loopback, port));
            listener.Listen();
            _ = AcceptAsync();
        }

        public ushort Port { get; }

        public Func<HttpRequest, Socket, CancellationToken, Task> RequestHandler { get; }

        /// <summary>Stops listening; handlers still running see their token cancelled.</summary>
        public void Close()
        {
            closing.Cancel();
            listener.Close();
        }

        private async Task AcceptAsync()
        {
            while (!closing.IsCancellationRequested)
            {
                Socket socket;
                try
                {
                    socket = await listener.AcceptAsync(closing.Token);
                }
                catch (Exception) when (closing.IsCancellationRequested)
                {
                    return;
                }
                _ = ServeAsync(socket);
            }
        }

        private async Task ServeAsync(Socket socket)
        {
            try
            {
                var request = await ReadRequestAsync(socket);
                if (request != null)
                {
                    await RequestHandler(request, socket, closing.Token);
                }
                socket.Shutdown(SocketShutdown.Both);
            }
            catch (Exception)
            {
                // The client went away or the handler failed: the connection is dropped.
            }
            finally
            {
                socket.Close();
            }
        }

        /// <summary>Reads up to the blank line that ends the headers; null if the connection
        /// closes first.</summary>
        private async Task<HttpRequest> ReadRequestAsync(Socket socket)
        {
            var head = new StringBuilder();
            var buffer = new byte[1];
            while (head.Length < 4 || head.ToString(head.Length - 4, 4) != "\r\n\r\n")
            {
                if (await socket.ReceiveAsync(buffer, SocketFlags.None, closing.Token) == 0)
                {
                    return null;
                }
                head.Append((char)buffer[0]);
            }

            var lines = head.ToString().Split("\r\n");
            var request = new HttpRequest();
            var requestLine = lines[0].Split(' ');
            request.Version = requestLine[requestLine.Length - 1];
            for (var i = 1; i < lines.Length && lines[i].Length > 0; i++)
            {
                var colon = lines[i].IndexOf(':');
                if (colon > 0)
                {
                    request.Headers[lines[i].Substring(0, colon).Trim()] = lines[i].Substring(colon + 1).Trim();
                }
            }
            return request;
        }
    }
}
