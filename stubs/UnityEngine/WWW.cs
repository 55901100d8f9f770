// Stand-in for UnityEngine.WWW: file URLs are read at once, http(s) URLs on a worker thread; a coroutine
// yielding it waits until it is done.
using System;
using System.IO;
using System.Text;
using UnityEngine.Networking;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private volatile bool _isDone;

        public WWW(string url)
        {
            if (url.StartsWith("file:", StringComparison.OrdinalIgnoreCase))
            {
                try
                {
                    Finish(File.ReadAllBytes(new Uri(url).LocalPath), null);
                }
                catch (Exception e)
                {
                    Finish(null, e.Message);
                }
            }
            else
            {
                WebGet.Start(url, Finish);
            }
        }

        public bool isDone => _isDone;
        public string error { get; private set; }
        public byte[] bytes { get; private set; }
        public string text => bytes == null ? "" : Encoding.UTF8.GetString(bytes);
        public override bool keepWaiting => !_isDone;

        public Texture2D texture
        {
            get
            {
                var tex = new Texture2D(2, 2);
                if (bytes != null)
                    tex.LoadImage(bytes);
                return tex;
            }
        }

        /// <summary>
        /// Does nothing, while Unity's Dispose stops a download still in progress.
        /// </summary>
        public void Dispose()
        {
        }

        private void Finish(byte[] data, string message)
        {
            bytes = data ?? new byte[0];
            error = message;
            _isDone = true;
        }
    }
}
