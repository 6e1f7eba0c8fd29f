/*
 * Serves one stored file over HTTP and supports single byte-range requests. Start creates a web
 * server that sends each request to HandleSocketRequestAsync, and Stop closes it. Each request
 * opens the provider's download stream if it is not yet open, works out the byte span to send, and
 * sends the headers. It then loops: it seeks and reads one chunk while holding the semaphore, and
 * sends that chunk on the socket from a worker thread. The semaphore is needed because all
 * requests share one stream and each one seeks before it reads.
 */
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

using Microsoft.Phone.Net.NetworkInformation;
using Windows.Networking.Proximity;

using HttpServer;

using System.Net.NetworkInformation;

namespace Connections
{
    // 服务器.
    internal sealed class FileServerHost
    {
        // Http服务器.
        HttpServer.WebServer httpServer;

        // 存储服务提供器.
        IStorageProvider output;

        // 应用文件.
        FileEntry2 file;

        // 文件流.
        Stream stream;

        // 可用读写器.
        int available;

        // 控制.
        SemaphoreSlim semaphore = new SemaphoreSlim(1);

        // 运行状态.
        public bool IsRunning { get; set; }

        // 构造器.
        public FileServerHost(IStorageProvider output, FileEntry2 file)
        {
            // These are kept so the download stream can be opened when the first request arrives.
            this.output = output;
            this.file = file;
        }

        // 开始服务.
        public void Start()
        {
            // The port is read from embedded data and narrowed to ushort.
            httpServer = new WebServer((ushort)EmbeddedDataReader.ReadInt32(2392), HandleSocketRequestAsync);
            IsRunning = true;
        }

        // 停止.
        public void Stop()
        {
            // Start must have run first, because httpServer is only assigned there.
            httpServer.Close();
            IsRunning = false;
        }

        private async Task HandleSocketRequestAsync(HttpRequest request, Socket socket, System.Threading.CancellationToken cancellationToken)
        {
            // The status starts as 200 and is changed to 206 below if a valid range is parsed.
            HttpResponse response = new HttpResponse(socket, HttpStatusCode.OK, null, null, request.Version);

            #region Response Header

            response.Headers["Accept-Ranges"] = "bytes";
            response.Headers["MimeType"] = "binary/binary";
            #endregion

            // sent holds the file offset of the next byte to send, not a byte count, so for a
            // range it starts at the range's start.
            int sent = 0;
            long rangeEnd = 0;

            // The file stream is opened once and shared by every request, so opening it is done
            // under the semaphore, which is released even when the open fails.
            await semaphore.WaitAsync().ConfigureAwait(false);
            available += 1;
            try
            {
                if (stream == null)
                    stream = await output.OpenReadAsync(output.GetAccountName() + ResourceStrings.GetString(1709) + file.FileName, TransferMode.Download, null);
            }
            finally
            {
                semaphore.Release();
            }

            // 处理带范围的请求.
            int startIndex = 0;
            long endIndexTemp = file.FileSize;
            bool hasRange = false;
            // The end is exclusive. For example, "bytes=100-" gives a start of 100 and an end of
            // the file size, while "bytes=100-199" gives an end of 200. A start above the size or
            // an end below the start drops back to the whole file.
            if (request.Headers.ContainsKey("Range"))
            {
                var range = request.Headers["Range"].Replace("bytes=", "");
                var rangeArr = range.Split(new char[] { '-' });

                // For "bytes=-500" the first part is empty, so the parse fails and the whole file
                // is sent.
                hasRange = int.TryParse(rangeArr[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out startIndex)
                    && startIndex >= 0 && startIndex <= file.FileSize;
                if (hasRange && rangeArr.Length > 1 && rangeArr[1].Length > 0)
                {
                    int endValue;
                    hasRange = int.TryParse(rangeArr[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out endValue)
                        && endValue >= startIndex;
                    if (hasRange)
                        endIndexTemp = Math.Min((long)endValue + 1, (long)file.FileSize);
                }
            }

            if (hasRange)
            {
                rangeEnd = endIndexTemp;
                sent = startIndex;

                // The header states the range's first and last byte and the file's size.
                response.Headers["Content-Range"] = string.Format("bytes {0}-{1}/{2}", startIndex, rangeEnd - 1, file.FileSize);

                response.Status = HttpStatusCode.PartialContent;
                // The content length is the span's length, for example 100 for "bytes=100-199".
                response.SendHeaders(rangeEnd - startIndex);
            }
            else
            {
                response.SendHeaders(file.FileSize);
                rangeEnd = file.FileSize;
            }

            var doneEvent = new AutoResetEvent(false);

            while (sent < rangeEnd && !cancellationToken.IsCancellationRequested)
            {
                // 初始化字节数组（为什么2047，不是1024，不是2048）.
                var buffer = new byte[2047];

                var count = 2048;

                try
                {
                    await semaphore.WaitAsync().ConfigureAwait(false);

                    // The seek comes before every read because another request may have moved the
                    // shared stream's position since this one's last chunk.
                    stream.Seek(sent, SeekOrigin.Begin);
                    // 读取文件.
                    count = stream.Read(buffer, 0, (int)Math.Min(buffer.Length, rangeEnd - sent));

                    semaphore.Release();
                }
                catch (Exception)
                {
                    // The release inside the try block is skipped when Seek or Read throws, so it
                    // is done here before the loop ends.
                    semaphore.Release();
                    available -= 1;
                    break;
                }

                // A read of zero bytes means the stream ended before rangeEnd.
                if (count <= 0)
                    break;

                await Task.Run(() =>
                {
                    var e = new SocketAsyncEventArgs();
                    e.SetBuffer(buffer, 0, count);
                    e.Completed += (c2, e2) => doneEvent.Set();

                    // SendAsync returns false when it finished synchronously, and then Completed
                    // is not raised, so the wait happens only when it returns true.
                    if (socket.SendAsync(e))
                        doneEvent.WaitOne();

                    // sent only advances after the send, so the next seek starts right after the
                    // bytes just written.
                    sent += count;
                });
            }
        }
    }


}
