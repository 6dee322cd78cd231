// Stand-in for Unity's UnityEngine.WWW: the network can't be reached, so every request fails after one frame; where host/ points the
// web requests at a folder of this machine (--web DIR), http://HOST/PATH is answered with the file DIR/HOST/PATH (a folder with its
// file index.json), and with an error where there is none.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public sealed class WWW : CustomYieldInstruction, IDisposable
    {
        public bool isDone { get; private set; }
        public string error { get; private set; }
        public string text { get { return Encoding.UTF8.GetString(bytes); } }
        public byte[] bytes { get; private set; } = new byte[0];

        // The folder that answers web requests (host/'s --web DIR); null: the network is unreachable.
        public static string WebFolder { get; set; }

        public WWW(string url)
        {
            EngineHost.Post(() =>
            {
                Uri uri;
                if (WebFolder == null || !Uri.TryCreate(url, UriKind.Absolute, out uri))
                    error = "Could not resolve host: network is unreachable";
                else
                {
                    string file = Path.Combine(WebFolder, uri.Host, uri.AbsolutePath.TrimStart('/'));
                    if (Directory.Exists(file)) file = Path.Combine(file, "index.json");
                    if (File.Exists(file)) bytes = File.ReadAllBytes(file);
                    else error = "404 Not Found: " + url;
                }
                isDone = true;
            });
        }

        public override bool keepWaiting { get { return !isDone; } }

        public void Dispose() { }
    }
}
