// Stand-in for Unity's WWW and WWWForm: real HTTP (and file://) on a worker thread; a host table sends
// requests for an outside address prefix to a stand-in server on this machine, the game's URLs staying as written.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
        public void AddField(string fieldName, int value) { AddField(fieldName, value.ToString()); }
    }

    public class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        /// <summary>Address prefixes and the local prefixes that stand in for them; set by the host and tests.</summary>
        public static readonly Dictionary<string, string> Redirects = new Dictionary<string, string>();

        volatile bool _done;
        byte[] _bytes = new byte[0];
        string _error;
        Texture2D _texture;
        readonly Task task;

        public WWW(string url) : this(url, (HttpContent)null) { }
        public WWW(string url, WWWForm form) : this(url, new FormUrlEncodedContent(form.fields)) { }
        public WWW(string url, byte[] postData) : this(url, postData == null ? null : new ByteArrayContent(postData)) { }

        WWW(string url, HttpContent content)
        {
            this.url = url;
            task = Task.Run(async () =>
            {
                try
                {
                    string target = Resolve(url);
                    if (target.StartsWith("file://")) { _bytes = File.ReadAllBytes(new Uri(target).LocalPath); return; }
                    HttpResponseMessage response = content == null ? await client.GetAsync(target) : await client.PostAsync(target, content);
                    _bytes = await response.Content.ReadAsByteArrayAsync();
                    if (!response.IsSuccessStatusCode) _error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
                catch (Exception ex) { _error = ex.Message; }
                finally { _done = true; }
            });
        }

        /// <summary>The address a request really goes to, after the host table.</summary>
        public static string Resolve(string url)
        {
            foreach (KeyValuePair<string, string> r in Redirects.OrderByDescending(p => p.Key.Length))
                if (url.StartsWith(r.Key)) return r.Value + url.Substring(r.Key.Length);
            return url;
        }

        public string url { get; private set; }
        public bool isDone { get { return _done; } }
        public string error { get { return _done ? _error : null; } }
        public byte[] bytes { get { return _bytes; } }
        public string text { get { return _done ? Encoding.UTF8.GetString(_bytes) : ""; } }

        public Texture2D texture
        {
            get
            {
                if (_texture == null && _done) { _texture = new Texture2D(2, 2); _texture.LoadImage(_bytes); }
                return _texture;
            }
        }

        public static string EscapeURL(string s) { return Uri.EscapeDataString(s ?? "").Replace("%20", "+"); }
        public static string UnEscapeURL(string s) { return Uri.UnescapeDataString((s ?? "").Replace("+", " ")); }
        public void Dispose() { }

        /// <summary>Runs an action on the frame thread once the request is done, as the SDKs' callbacks arrive.</summary>
        internal void Then(Action<WWW> action) { task.ContinueWith(_ => Engine.Post(() => action(this))); }
    }
}
