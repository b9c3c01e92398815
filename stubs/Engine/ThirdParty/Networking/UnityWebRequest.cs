// Stand-in for Unity's UnityEngine.Networking web requests: UnityWebRequest, UnityWebRequestTexture and the download handlers (plain, for running the game's scripts outside the engine).
// SendWebRequest hands the request to System.Net.Http.HttpClient; the returned operation's isDone turns true
// when it has finished, so a coroutine can `yield return` it or code can poll it.
//
// Redirect setting: when UnityWebRequest.RedirectHost is set (e.g. "http://127.0.0.1:8080"), or else the
// environment variable STANDIN_WEB_BASE is, every request's scheme, host and port are replaced by it (a path
// in it is put in front of the request's path), so no run or test reaches the real addresses in the game's
// code. Neither set (the default): requests go to the addresses as written.
using System;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }

        internal void MarkDone()
        {
            isDone = true;
        }
    }

    public class UnityWebRequest : IDisposable
    {
        public enum Result
        {
            InProgress,
            Success,
            ConnectionError,
            ProtocolError,
            DataProcessingError
        }

        private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        // See the top of this file. Takes precedence over STANDIN_WEB_BASE.
        public static string RedirectHost = null;

        private CancellationTokenSource cancellation;
        private UnityWebRequestAsyncOperation operation;

        public UnityWebRequest(string url)
        {
            this.url = url;
        }

        public string url { get; set; }

        public DownloadHandler downloadHandler { get; set; }

        public Result result { get; private set; } = Result.InProgress;

        public string error { get; private set; }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri) { downloadHandler = new DownloadHandlerBuffer() };
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (operation != null)
                throw new InvalidOperationException("UnityWebRequest has already been sent; a request can be sent only once.");
            operation = new UnityWebRequestAsyncOperation { webRequest = this };
            cancellation = new CancellationTokenSource();
            string target = Redirect(url);
            _ = Run(target, cancellation.Token);
            return operation;
        }

        // Aborts the request if it is still running.
        public void Dispose()
        {
            cancellation?.Cancel();
        }

        private async Task Run(string target, CancellationToken token)
        {
            try
            {
                using (var request = new HttpRequestMessage(HttpMethod.Get, target))
                using (var response = await client.SendAsync(request, token).ConfigureAwait(false))
                {
                    byte[] body = await response.Content.ReadAsByteArrayAsync(token).ConfigureAwait(false);
                    downloadHandler?.Receive(body);
                    if ((int)response.StatusCode >= 400)
                    {
                        result = Result.ProtocolError;
                        error = "HTTP/1.1 " + (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                    else
                    {
                        result = Result.Success;
                    }
                }
            }
            catch (OperationCanceledException) when (token.IsCancellationRequested)
            {
                result = Result.ConnectionError;
                error = "Request aborted";
            }
            catch (TaskCanceledException)
            {
                result = Result.ConnectionError;
                error = "Request timeout";
            }
            catch (HttpRequestException e)
            {
                result = Result.ConnectionError;
                var socketError = e.InnerException as SocketException;
                error = socketError != null && socketError.SocketErrorCode == SocketError.HostNotFound
                    ? "Cannot resolve destination host"
                    : "Cannot connect to destination host";
            }
            catch (Exception e)
            {
                result = Result.ConnectionError;
                error = e.Message;
            }
            finally
            {
                operation.MarkDone();
            }
        }

        internal static string Redirect(string address)
        {
            string redirect = RedirectHost;
            if (string.IsNullOrEmpty(redirect))
                redirect = Environment.GetEnvironmentVariable("STANDIN_WEB_BASE");
            if (string.IsNullOrEmpty(redirect))
                return address;
            var original = new Uri(address);
            var baseUri = new Uri(redirect);
            string basePath = baseUri.AbsolutePath.TrimEnd('/');
            var builder = new UriBuilder(original)
            {
                Scheme = baseUri.Scheme,
                Host = baseUri.Host,
                Port = baseUri.Port,
                Path = basePath + original.AbsolutePath
            };
            return builder.Uri.ToString();
        }
    }

    public class DownloadHandler
    {
        private byte[] received;

        public byte[] data => received;

        public string text => received == null ? null : System.Text.Encoding.UTF8.GetString(received);

        internal virtual void Receive(byte[] bytes)
        {
            received = bytes;
        }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
    }

    // The Texture2D is made when first asked for (on the caller's thread), sized from the PNG or JPEG
    // header of what was downloaded; null when the download is not such an image. Pixels are not decoded.
    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        private Texture2D made;

        public Texture2D texture
        {
            get
            {
                if (made == null && data != null && ImageHeader.TryGetSize(data, out int width, out int height))
                    made = new Texture2D(width, height);
                return made;
            }
        }

        public static Texture2D GetContent(UnityWebRequest www)
        {
            var handler = www.downloadHandler as DownloadHandlerTexture;
            if (handler == null)
                throw new InvalidOperationException("The request's download handler is not a DownloadHandlerTexture.");
            return handler.texture;
        }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri)
        {
            return new UnityWebRequest(uri) { downloadHandler = new DownloadHandlerTexture() };
        }
    }

    internal static class ImageHeader
    {
        internal static bool TryGetSize(byte[] d, out int width, out int height)
        {
            width = height = 0;
            // PNG: signature, then the IHDR chunk with big-endian width and height.
            if (d.Length >= 24 && d[0] == 0x89 && d[1] == 0x50 && d[2] == 0x4E && d[3] == 0x47)
            {
                width = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
                height = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
                return width > 0 && height > 0;
            }
            // JPEG: walk the segments to a start-of-frame marker.
            if (d.Length >= 4 && d[0] == 0xFF && d[1] == 0xD8)
            {
                int i = 2;
                while (i + 9 < d.Length)
                {
                    if (d[i] != 0xFF)
                        return false;
                    byte marker = d[i + 1];
                    int length = (d[i + 2] << 8) | d[i + 3];
                    bool startOfFrame = marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 &&
                                        marker != 0xCC;
                    if (startOfFrame)
                    {
                        height = (d[i + 5] << 8) | d[i + 6];
                        width = (d[i + 7] << 8) | d[i + 8];
                        return width > 0 && height > 0;
                    }
                    i += 2 + length;
                }
            }
            return false;
        }
    }
}
