// Stand-in for the game engine: not the engine itself. WWW fetches a URL with HttpClient (which honours the
// standard http_proxy setting) or reads a file URL or plain path from disk; a coroutine that yields it waits until it is done.
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW
    {
        private static readonly HttpClient client = new HttpClient();
        private readonly Task task;
        public string error { get; private set; }
        internal bool isDone => task.IsCompleted;

        public WWW(string url) : this(url, null) { }
        public WWW(string url, WWWForm form) { task = Task.Run(() => Fetch(url, form)); }

        private async Task Fetch(string url, WWWForm form)
        {
            try
            {
                if (!Uri.TryCreate(url, UriKind.Absolute, out var uri) || uri.IsFile)
                {
                    File.ReadAllBytes(uri?.LocalPath ?? url);
                    return;
                }
                using var response = form == null ? await client.GetAsync(uri) : await client.PostAsync(uri, form.content);
                if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
            }
            catch (Exception e) { error = e.Message; }
        }
    }

    public class WWWForm
    {
        internal readonly MultipartFormDataContent content = new MultipartFormDataContent();

        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
        {
            var part = new ByteArrayContent(contents);
            part.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue(mimeType);
            content.Add(part, fieldName, fileName);
        }
    }
}
