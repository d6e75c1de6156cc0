// Stand-in for Unity's UnityWebRequest texture download: a real HTTP GET (HttpClient, the machine's
// proxy settings apply) runs in the background; the operation is done when the request is.
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        private static readonly HttpClient http = new HttpClient();
        private Task task;

        public string url;
        public DownloadHandler downloadHandler;

        public UnityWebRequest(string url)
        {
            this.url = url;
        }

        public Result result { get; private set; }
        public string error { get; private set; }
        public long responseCode { get; private set; }
        public bool isDone { get { return task != null && task.IsCompleted; } }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            // Calling this again starts another GET on the same request object, while Unity
            // refuses to send a request that was already sent.
            task = Task.Run(Get);
            return new UnityWebRequestAsyncOperation(this);
        }

        private async Task Get()
        {
            try
            {
                using (HttpResponseMessage response = await http.GetAsync(url))
                {
                    responseCode = (long)response.StatusCode;
                    byte[] body = await response.Content.ReadAsByteArrayAsync();
                    if (downloadHandler != null)
                    {
                        downloadHandler.data = body;
                    }
                    if (response.IsSuccessStatusCode)
                    {
                        result = Result.Success;
                    }
                    else
                    {
                        error = "HTTP/1.1 " + responseCode + " " + response.ReasonPhrase;
                        result = Result.ProtocolError;
                    }
                }
            }
            catch (Exception e)
            {
                error = e.Message;
                result = Result.ConnectionError;
            }
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; private set; }

        internal UnityWebRequestAsyncOperation(UnityWebRequest request)
        {
            webRequest = request;
        }

        public override bool isDone { get { return webRequest.isDone; } }
    }

    public class DownloadHandler
    {
        public byte[] data { get; internal set; }
    }

    public class DownloadHandlerTexture : DownloadHandler
    {
        private Texture2D made;

        // Made on first use on the main thread; its size is read from a PNG or JPEG header
        // (8 x 8, Unity's placeholder size, for other data).
        public Texture2D texture
        {
            // Only width and height come from the data; the pixels are not decoded, unlike Unity,
            // which loads the image into the texture.
            get
            {
                if (made == null && data != null)
                {
                    int width = 8, height = 8;
                    ReadSize(data, ref width, ref height);
                    made = new Texture2D(width, height) { bytes = data };
                }
                return made;
            }
        }

        public static Texture2D GetContent(UnityWebRequest www)
        {
            return ((DownloadHandlerTexture)www.downloadHandler).texture;
        }

        private static void ReadSize(byte[] b, ref int width, ref int height)
        {
            if (b.Length >= 24 && b[0] == 0x89 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G')
            {
                width = b[16] << 24 | b[17] << 16 | b[18] << 8 | b[19];
                height = b[20] << 24 | b[21] << 16 | b[22] << 8 | b[23];
                return;
            }
            if (b.Length < 4 || b[0] != 0xFF || b[1] != 0xD8)
            {
                return;
            }
            // JPEG: walk the segments up to the first start-of-frame marker.
            int i = 2;
            while (i + 8 < b.Length)
            {
                byte marker = b[i + 1];
                if (b[i] != 0xFF || marker == 0xFF)
                {
                    i++;
                }
                else if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                {
                    height = b[i + 5] << 8 | b[i + 6];
                    width = b[i + 7] << 8 | b[i + 8];
                    return;
                }
                else
                {
                    i += 2 + (b[i + 2] << 8 | b[i + 3]);
                }
            }
        }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri)
        {
            return new UnityWebRequest(uri) { downloadHandler = new DownloadHandlerTexture() };
        }
    }
}
