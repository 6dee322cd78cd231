// Stand-in for Unity's UnityEngine.WWW: the network can't be reached, so every request fails after one frame.
using System;

namespace UnityEngine
{
    public sealed class WWW : CustomYieldInstruction, IDisposable
    {
        public bool isDone { get; private set; }
        public string error { get; private set; }
        public string text { get { return ""; } }
        public byte[] bytes { get { return new byte[0]; } }

        public WWW(string url)
        {
            EngineHost.Post(() =>
            {
                error = "Could not resolve host: network is unreachable";
                isDone = true;
            });
        }

        public override bool keepWaiting { get { return !isDone; } }

        public void Dispose() { }
    }
}
