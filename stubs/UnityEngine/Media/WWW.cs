// Stand-in for UnityEngine's WWW (not Unity): reads file:// URLs from disk and others over HTTP on a background task.
using System;
using System.IO;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable, StandIn.IAsyncYield
    {
        static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(15) };

        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        volatile bool done;
        byte[] data;
        string failure;
        Texture2D tex;

        public WWW(string url) : this(url, (byte[])null) { }

        // With postData the request is a POST.
        public WWW(string url, byte[] postData)
        {
            this.url = url;
            if (url != null && url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                ReadFile(url.Substring("file://".Length));
            else if (url != null && (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase)
                || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase)))
                Task.Run(() => Fetch(url, postData));
            else
                Finish(null, "<url> malformed");
        }

        public string url { get; }
        public bool isDone => done;
        /// <summary>
        /// Jumps straight from 0 to 1 here, while Unity's WWW reports values in between as the
        /// download goes on.
        /// </summary>
        public float progress => done ? 1f : 0f;
        /// <summary>
        /// Only stored; nothing in this stub reads it.
        /// </summary>
        public ThreadPriority threadPriority { get; set; }

        // Null while loading and on success.
        public string error => done ? failure : null;

        public byte[] bytes => done && data != null ? data : new byte[0];

        public string text
        {
            get
            {
                var b = bytes;
                using (var reader = new StreamReader(new MemoryStream(b), Encoding.UTF8, true))
                    return reader.ReadToEnd();
            }
        }

        // The downloaded image as a texture (made once).
        public Texture2D texture
        {
            get
            {
                if (tex == null)
                {
                    // Made once and kept, so every read returns the same Texture2D, whereas
                    // Unity's WWW makes a new Texture2D on each read.
                    tex = new Texture2D(2, 2);
                    tex.LoadImage(bytes);
                }
                return tex;
            }
        }

        // A clip from downloaded WAV data (an empty clip when the data isn't a WAV).
        public AudioClip GetAudioClipCompressed(bool threeD, AudioType audioType)
        {
            // threeD and audioType are ignored and only WAV data is decoded, unlike Unity, which
            // decodes according to audioType.
            var clip = AudioClip.FromWav("", bytes);
            return clip ?? AudioClip.Create("", 0, 1, 44100, false);
        }

        // A coroutine that yields this waits until it is done.
        public override bool keepWaiting => !done;

        bool StandIn.IAsyncYield.IsDone => done;

        public void Dispose()
        {
            cancel.Cancel();
        }

        void ReadFile(string path)
        {
            // file:///C:/x on Windows leaves "/C:/x".
            if (path.Length > 2 && path[0] == '/' && path[2] == ':')
                path = path.Substring(1);
            if (!File.Exists(path) && path.Contains("%"))
                path = Uri.UnescapeDataString(path);
            try
            {
                Finish(File.ReadAllBytes(path), null);
            }
            catch (Exception)
            {
                Finish(null, "Couldn't open file " + path);
            }
        }

        async Task Fetch(string address, byte[] postData)
        {
            try
            {
                HttpResponseMessage response = postData == null
                    ? await http.GetAsync(address, cancel.Token)
                    : await http.PostAsync(address, new ByteArrayContent(postData), cancel.Token);
                byte[] body = await response.Content.ReadAsByteArrayAsync();
                string err = response.IsSuccessStatusCode ? null
                    : (int)response.StatusCode + " " + response.ReasonPhrase;
                Finish(body, err);
            }
            catch (TaskCanceledException)
            {
                Finish(null, cancel.IsCancellationRequested ? "Aborted" : "Request timeout");
            }
            catch (HttpRequestException e)
            {
                var socket = e.InnerException as SocketException;
                if (socket != null && (socket.SocketErrorCode == SocketError.HostNotFound
                    || socket.SocketErrorCode == SocketError.TryAgain || socket.SocketErrorCode == SocketError.NoData))
                    Finish(null, "Cannot resolve destination host");
                else if (socket != null)
                    Finish(null, "Cannot connect to destination host");
                else
                    Finish(null, e.Message);
            }
            catch (Exception e)
            {
                Finish(null, e.Message);
            }
        }

        void Finish(byte[] body, string err)
        {
            data = body;
            failure = err;
            done = true;
        }
    }
}
