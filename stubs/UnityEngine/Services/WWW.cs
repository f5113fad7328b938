// Stand-in for UnityEngine.WWW (Unity's engine is not available here): the URL's bytes are fetched in the background (http and https
// with HttpClient, file:// from disk) and isDone turns true when the fetch has ended; texture decodes the image with StbImageSharp.
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using StbImageSharp;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction
    {
        private static readonly HttpClient client = new HttpClient();
        private readonly Task<byte[]> fetch;

        public WWW(string url) { this.url = url; fetch = Fetch(url); }

        public string url { get; }
        public bool isDone { get { return fetch.IsCompleted; } }
        /// <summary>Null while fetching and after a successful fetch, else the failure's message (such as "404 Not Found").</summary>
        public string error { get { return fetch.IsFaulted ? fetch.Exception.GetBaseException().Message : null; } }
        /// <summary>The fetched image, bottom row first as Unity's textures are; null until a successful fetch.</summary>
        public Texture2D texture
        {
            get
            {
                if (!fetch.IsCompletedSuccessfully) return null;
                ImageResult image = ImageResult.FromMemory(fetch.Result, ColorComponents.RedGreenBlueAlpha);
                var result = new Texture2D(image.Width, image.Height);
                for (int y = 0; y < image.Height; y++)
                    for (int x = 0; x < image.Width; x++)
                    {
                        int i = ((image.Height - 1 - y) * image.Width + x) * 4;
                        result.SetPixel(x, y, new Color32(image.Data[i], image.Data[i + 1], image.Data[i + 2], image.Data[i + 3]));
                    }
                return result;
            }
        }
        public override bool keepWaiting { get { return !isDone; } }

        private static async Task<byte[]> Fetch(string url)
        {
            var uri = new Uri(url);
            if (uri.IsFile) return await File.ReadAllBytesAsync(uri.LocalPath);
            using (HttpResponseMessage response = await client.GetAsync(uri))
            {
                if (!response.IsSuccessStatusCode) throw new HttpRequestException((int)response.StatusCode + " " + response.ReasonPhrase);
                return await response.Content.ReadAsByteArrayAsync();
            }
        }
    }
}
