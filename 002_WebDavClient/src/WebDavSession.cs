/*
 * Wraps a WebDAV server behind async methods that list a folder, download, upload, delete, create
 * folders, and move or copy resources. Each public method turns its path into an escaped relative
 * form through NormalizePath and EscapePathSegments, then calls SendRequestAsync. That method
 * builds the absolute URI from host, port, SSL flag and root, applies headers and any body, and
 * returns the response stream. HTTP error responses become exceptions carrying the status text,
 * and each public method wraps any failure in a generic exception with the cause as its inner
 * exception. Upload progress, cancellation, length and the last requested URL are kept in fields,
 * so calls on one session must not overlap.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Serialization;

namespace WebDavClient
{
    /// <summary>
    /// Holds the settings for one server and root, plus per-call state that SendRequestAsync reads
    /// instead of taking it as parameters.
    /// </summary>
    public sealed class WebDavSession
    {
        private string host;
        /// <summary>
        /// Path prefix under the host. It may be empty, and then SendRequestAsync puts the request
        /// path directly after the port.
        /// </summary>
        private string rootPath;
        /// <summary>
        /// Sent as a NetworkCredential with every request.
        /// </summary>
        private string userName;
        private string password;
        private int port;
        private bool useSsl;
        /// <summary>
        /// Set by UploadAsync and read only by SendRequestAsync's upload loop. They stay set after
        /// the upload ends, so they always hold the last upload's values.
        /// </summary>
        private IProgress<TransferProgress> progress;
        private CancellationToken cancellationToken;
        private string requestedUrl;
        private long uploadLength;

        /// <summary>
        /// Only stores the arguments. Nothing is checked or contacted until the first request.
        /// </summary>
        public WebDavSession(
            string host, 
            int port,
            bool useSsl,
            string rootPath,
            string userName,
            string password)
        {
            this.host = host;
            this.userName = userName;
            this.password = password;
            this.rootPath = rootPath;
            this.port = port;
            this.useSsl = useSsl;
        }

        /// <summary>
        /// Sends one request and returns the response stream, which the caller must dispose. A
        /// non-empty body takes precedence over sourceStream and is sent as UTF-8 XML. Otherwise
        /// sourceStream is copied in 8 KB chunks with uploadLength as Content-Length. The method
        /// returns null when an upload is cancelled partway through.
        /// </summary>
        async private Task<Stream> SendRequestAsync(
            string body, 
            string method,
            string url,
            Dictionary<string, string> headers,
            bool allowBuffering = true,
            Stream sourceStream = null)
        {
            try
            {
                // The path is built as host:port/root/url, or host:port/url when the root is
                // empty. Backslashes are turned into forward slashes before the scheme is added,
                // so a Windows-style root or path still gives a valid URI.
                var requestUri = string.Format("{0}:{1}/{2}{3}", this.host, this.port, string.IsNullOrEmpty(this.rootPath) ? "" : this.rootPath + "/", url);
                requestUri = requestUri.Replace(@"\", @"/");
                requestUri = (this.useSsl ? "https://" : "http://") + requestUri;
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(requestUri);
                // Stored with its port, even the scheme's default one, and without a trailing
                // slash so that ListFolderAsync can tell the folder's own entry apart from its
                // children; it is shared state, so only one request per session should be running
                // at a time.
                this.requestedUrl = request.RequestUri.GetComponents(UriComponents.HttpRequestUrl | UriComponents.StrongPort, UriFormat.UriEscaped).TrimEnd('/');
                request.Credentials = new NetworkCredential(this.userName, this.password);
                request.Method = method;
                // False lets the response be read as it arrives instead of first being buffered in
                // full. DownloadAsync passes its caller's choice through.
                request.AllowReadStreamBuffering = allowBuffering;
                // Depth infinity is sent by default on every request: DELETE and MOVE of a folder
                // require it and COPY needs it to copy the contents. Entries in the headers argument
                // are applied afterwards and override it (ListFolderAsync's PROPFIND asks for 1).
                request.Headers["Depth"] = "infinity";
                if (headers != null)
                {
                    foreach (KeyValuePair<string, string> header in headers)
                    {
                        request.Headers[header.Key] = header.Value;
                    }
                }
                if (!string.IsNullOrEmpty(body))
                {
                    request.ContentType = "text/xml; charset=\"utf-8\"";
                    byte[] bodyBytes = Encoding.UTF8.GetBytes(body);
                    // ContentLength is the UTF-8 byte count, not the character count. The two
                    // differ as soon as the body holds non-ASCII characters.
                    request.ContentLength = bodyBytes.Length;
                    using (var requestStream = await request.GetRequestStreamAsync())
                    {
                        requestStream.Write(bodyBytes, 0, bodyBytes.Length);
                        requestStream.Close();
                    }
                }
                else if (sourceStream != null)
                {
                    // The caller's length becomes Content-Length, so it must equal the number of
                    // bytes the source stream will yield.
                    request.ContentLength = this.uploadLength;
                    var buffer = new byte[0x2000];
                    int bytesRead;
                    int totalSent = 0;
                    using (var uploadStream = await request.GetRequestStreamAsync())
                    {
                        while ((bytesRead = sourceStream.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            uploadStream.Write(buffer, 0, bytesRead);
                            totalSent += bytesRead;
                            // The 100L makes the product a long before dividing. For a 20,000-byte
                            // upload, chunks of 8192, 8192 and 3616 bytes report 40, 81 and 100.
                            this.progress?.Report(new TransferProgress
                            {
                                ProgressPercentage = (int)(totalSent * 100L / request.ContentLength)
                            });
                            // Checked only after a chunk has been written and reported, so
                            // cancellation takes effect up to one chunk late and no response is
                            // read. UploadAsync's ?.Dispose tolerates the null that is returned.
                            if (this.cancellationToken.IsCancellationRequested)
                            {
                                uploadStream.Close();
                                return null;
                            }
                        }
                        uploadStream.Close();
                    }
                }
                // Status codes of 400 and above make GetResponseAsync throw a WebException, which
                // is handled below.
                HttpWebResponse response = (HttpWebResponse)await request.GetResponseAsync();
                return response.GetResponseStream();
            }
            catch (WebException ex)
            {
                var errorResponse = ex.Response as HttpWebResponse;
                // With no HTTP response, such as a name-resolution failure or a timeout, the
                // WebException is rethrown unchanged.
                if (errorResponse == null)
                {
                    throw;
                }
                var statusCode = (int)errorResponse.StatusCode;
                var statusDescription = errorResponse.StatusDescription;
                errorResponse.Close();
                if (string.IsNullOrEmpty(statusDescription))
                {
                    statusDescription = "An unexpected status code was returned. Status code : " + statusCode;
                }
                // The status code reaches callers only as message text, not as a property they can
                // test.
                throw new Exception(statusDescription);
            }
        }

        /// <summary>
        /// Turns a caller path into the form SendRequestAsync expects: backslashes become slashes,
        /// outer slashes are removed and each segment is escaped. For example, \docs\a b#1\ becomes
        /// docs/a%20b%231. Null or empty input is returned unchanged.
        /// </summary>
        private string NormalizePath(string url)
        {
            if (!string.IsNullOrEmpty(url))
            {
                url = url.Replace(@"\", @"/");
                url = url.TrimEnd(new[] { '/' });
                url = url.TrimStart(new[] { '/' });
                url = this.EscapePathSegments(url);
            }
            return url;
        }

        /// <summary>
        /// When a '#' is present, keeps the text before it and appends everything from the first
        /// '?' onward. Without a '#', the address is returned as is; a/b#top becomes a/b.
        /// </summary>
        private string StripFragment(string address)
        {
            int fragmentIndex = address.IndexOf('#');
            if (fragmentIndex >= 0)
            {
                var result = address.Substring(0, fragmentIndex);
                var queryIndex = address.IndexOf('?');
                if (queryIndex > -1)
                {
                    result += address.Substring(queryIndex);
                }
                return result;
            }
            else
            {
                return address;
            }
        }

        private bool IsSameUrl(string first, string second)
        {
            first = first.TrimEnd('/').Replace("http://", "").Replace("https://", "");
            second = second.TrimEnd('/').Replace("http://", "").Replace("https://", "");
            first = this.StripFragment(first);
            second = this.StripFragment(second);
            return first.ToUpper() == second.ToUpper();
        }

        /// <summary>
        /// Lists the direct children of a folder with a bodyless Depth 1 PROPFIND, which under
        /// WebDAV asks for all properties. A null or empty url lists the root, and the folder's own
        /// entry is left out.
        /// </summary>
        async public Task<List<FileEntry>> ListFolderAsync(string url)
        {
            try
            {
                var folderPath = "PROPFIND";
                var items = new List<FileEntry>();
                var headers = new Dictionary<string, string>() 
                { 
                    { "Depth", "1" } 
                };
                url = this.NormalizePath(url);
                if (!string.IsNullOrEmpty(url))
                {
                    // The trailing slash addresses the collection itself. requestedUrl is stored
                    // with it trimmed, and IsSameUrl trims trailing slashes too, so the comparison
                    // below still matches.
                    url = url + @"/";
                }
                using (var responseStream = await this.SendRequestAsync(null, folderPath, url, headers, true))
                using (StreamReader reader = new StreamReader(responseStream))
                {
                    var xml = reader.ReadToEnd();
                    // The whole body is read into a string and then deserialized. Malformed XML or
                    // a missing response array throws, and the outer catch turns that into the
                    // generic failure.
                    var serializer = new XmlSerializer(typeof(WebDavLib.WebDavProtocol.multistatus));
                    var multiStatus = serializer.Deserialize(new StringReader(xml)) as WebDavLib.WebDavProtocol.multistatus;
                    for (var index = 0; index < multiStatus.response.Length; index++)
                    {
                        var item = multiStatus.response[index];
                        if (!string.IsNullOrEmpty(item.href))
                        {
                            // Server-relative hrefs such as /dav/docs/ are made absolute with host
                            // and port before the comparison. IsSameUrl drops the fixed https
                            // prefix again, so plain http sessions match as well.
                            if (!this.IsSameUrl(
                                item.href.StartsWith("/") ? string.Format("https://{0}:{1}{2}", this.host, this.port, item.href) : item.href, 
                                this.requestedUrl))
                            {
                                // The trailing slash is trimmed, the href unescaped and its last
                                // segment taken, so /dav/docs/a%20b/ gives the name a b.
                                var entry = new FileEntry()
                                {
                                    Name = Path.GetFileName(Uri.UnescapeDataString(item.href.TrimEnd(new[]{'/'}))),
                                    Link = item.href
                                };
                                if (!string.IsNullOrEmpty(entry.Link))
                                {
                                    // Absolute hrefs are kept as the server sent them.
                                    // Server-relative hrefs get the session's scheme, host and
                                    // port.
                                    if (!entry.Link.StartsWith("http"))
                                    {
                                        var link = string.Format("{0}:{1}{2}", this.host, this.port, entry.Link);
                                        link = link.Replace(@"\", @"/");
                                        link = (this.useSsl ? "https://" : "http://") + link;
                                        entry.Link = link;
                                    }
                                }
                                // A response can split its properties across several propstat
                                // blocks, for example one with status 200 and one with 404. Each
                                // block sets what it carries, and later blocks overwrite earlier
                                // values.
                                foreach (var multistatusResponsePropstat in item.propstat)
                                {
                                    if (multistatusResponsePropstat.prop.resourcetype != null)
                                    {
                                        if (multistatusResponsePropstat.prop.resourcetype.collection != null)
                                        {
                                            entry.IsFolder = true;
                                        }
                                    }
                                    // Length is set only when the server sends getcontentlength;
                                    // otherwise it is left untouched.
                                    if (multistatusResponsePropstat.prop.getcontentlength.HasValue)
                                    {
                                        entry.Length = multistatusResponsePropstat.prop.getcontentlength.Value;
                                    }
                                    if (multistatusResponsePropstat.prop.getlastmodified != null)
                                    {
                                        if (!string.IsNullOrEmpty(multistatusResponsePropstat.prop.getlastmodified.Value))
                                        {
                                            // Parsing uses the invariant culture, as the dates are
                                            // RFC 1123 English, and throws on dates it cannot read.
                                            // The outer catch turns that into the generic failure
                                            // for the whole listing.
                                            entry.LastModifiedTime = DateTime.Parse(multistatusResponsePropstat.prop.getlastmodified.Value, System.Globalization.CultureInfo.InvariantCulture);
                                        }
                                    }
                                }
                                items.Add(entry);    
                            }
                        }
                    }
                    return items;
                }
            }
            catch (Exception ex)
            {
                // Any failure, including an HTTP error from SendRequestAsync, is wrapped, and the
                // cause is kept as InnerException.
                throw new Exception("The action cannot be completed.", ex);
            }
        }

        /// <summary>
        /// Returns the open GET response stream for the file. The caller owns the stream and must
        /// dispose it.
        /// </summary>
        async public Task<Stream> DownloadAsync(string url, bool allowBuffering)
        {
            try
            {

                Dictionary<string, string> headers = new Dictionary<string, string>()
                {
                    { "Accept-Encoding", "gzip,deflate" }
                };

                url = this.NormalizePath(url);
                return await this.SendRequestAsync(null, "GET", url, headers, allowBuffering, null);
            }
            catch (Exception ex)
            {
                throw new Exception("The action cannot be completed.", ex);
            }
        }

        /// <summary>
        /// Streams source to the path with PUT. Progress receives a percentage after each 8 KB
        /// chunk, and cancelToken is polled between chunks. On cancellation the method returns
        /// normally, without an exception.
        /// </summary>
        async public Task UploadAsync(string url, Stream source, long length, IProgress<TransferProgress> progress, CancellationToken cancelToken)
        {
            try
            {
                url = this.NormalizePath(url);
                // These must be assigned before SendRequestAsync runs, because its upload loop
                // reads the fields rather than parameters.
                this.progress = progress;
                this.cancellationToken = cancelToken;
                this.uploadLength = length;
                (await this.SendRequestAsync(null, "PUT", url, null, true, source))?.Dispose();
            }
            catch (Exception ex)
            {
                throw new Exception("The action cannot be completed.", ex);
            }
        }

        /// <summary>
        /// Sends DELETE for the path with SendRequestAsync's default Depth of infinity. The
        /// response stream is disposed at once.
        /// </summary>
        async public Task DeleteAsync(string url)
        {
            try
            {
                url = this.NormalizePath(url);
                (await this.SendRequestAsync(null, "DELETE", url, null, true, null))?.Dispose();
            }
            catch (Exception ex)
            {
                throw new Exception("The action cannot be completed.", ex);
            }
        }

        /// <summary>
        /// Creates one collection with MKCOL. The response stream is disposed at once.
        /// </summary>
        async public Task CreateFolderAsync(string url)
        {
            try
            {
                url = this.NormalizePath(url);
                (await this.SendRequestAsync(null, "MKCOL", url, null, true, null))?.Dispose();
            }
            catch (Exception ex)
            {
                throw new Exception("The action cannot be completed.", ex);
            }
        }

        /// <summary>
        /// Splits on '/', escapes each segment and joins them again, so slashes stay as separators.
        /// Uri.EscapeUriString leaves '#' and '?' as they are, which is why they are replaced
        /// afterwards. Unescaped, they would end the path and start a fragment or a query.
        /// </summary>
        private string EscapePathSegments(string destination)
        {
            var segments = destination.Split(new[]{'/'});
            var result = "";
            foreach (var segment in segments)
            {
                if (!string.IsNullOrEmpty(result))
                {
                    result += @"/";
                }
                result += Uri.EscapeUriString(segment).Replace("#", "%23").Replace("?", "%3F");
            }
            return result;
        }

        /// <summary>
        /// Moves url to destination on the same server. An existing destination is replaced because
        /// Overwrite is T. destination is a path under rootPath and is normalized the way url is.
        /// </summary>
        async public Task MoveAsync(string url, string destination)
        {
            try
            {
                url = this.NormalizePath(url);
                destination = destination.Replace(@"\", @"/");
                destination = destination.TrimEnd(new[] { '/' });
                destination = destination.TrimStart(new[] { '/' });
                destination = this.EscapePathSegments(destination);
                // The Destination header must be an absolute URI under the same root, so it is
                // built the same way as the request URI, with a default port left out as the Host
                // header leaves it out.
                var destinationHeader = string.Format("{0}:{1}/{2}/{3}", this.host, this.port, this.rootPath, destination);
                destinationHeader = destinationHeader.Replace(@"\", @"/");
                // new Uri validates the result. An invalid host or port throws here and is wrapped
                // like any other failure.
                destinationHeader = new Uri((this.useSsl ? "https://" : "http://") + destinationHeader).AbsoluteUri;
                var headers = new Dictionary<string, string>()
                {
                    { "Destination", destinationHeader },
                    {"Overwrite", "T"},
                    {"Depth", "infinity"}
                };
                (await this.SendRequestAsync(null, "MOVE", url, headers, true, null))?.Dispose();
            }
            catch (Exception ex)
            {
                throw new Exception("The action cannot be completed.", ex);
            }
        }

        /// <summary>
        /// Copies url to destination with the same Destination header, Overwrite T and Depth
        /// infinity as MoveAsync, but leaves the source in place.
        /// </summary>
        async public Task CopyAsync(string url, string destination)
        {
            try
            {
                // The source path is trimmed and escaped like MoveAsync's.
                url = this.NormalizePath(url);
                destination = destination.Replace(@"\", @"/");
                destination = destination.TrimEnd(new[] { '/' });
                destination = destination.TrimStart(new[] { '/' });
                destination = this.EscapePathSegments(destination);
                var destinationHeader = string.Format("{0}:{1}/{2}/{3}", this.host, this.port, this.rootPath, destination);
                destinationHeader = destinationHeader.Replace(@"\", @"/");
                destinationHeader = new Uri((this.useSsl ? "https://" : "http://") + destinationHeader).AbsoluteUri;
                var headers = new Dictionary<string, string>()
                {
                    { "Destination", destinationHeader },
                    {"Overwrite", "T"},
                    {"Depth", "infinity"}
                };
                (await this.SendRequestAsync(null, "COPY", url, headers, true, null))?.Dispose();
            }
            catch (Exception ex)
            {
                throw new Exception("The action cannot be completed.", ex);
            }
        }
    }
}
