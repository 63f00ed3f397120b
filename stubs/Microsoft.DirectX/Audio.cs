// Stand-in for the Managed DirectX sound device (Windows only): checks and "plays" a file without producing sound.
using System;
using System.IO;

namespace Microsoft.DirectX
{
    public class DirectXException : Exception
    {
        public DirectXException(string message)
            : base(message)
        {
        }
    }
}

namespace Microsoft.DirectX.AudioVideoPlayback
{
    public class Audio : IDisposable
    {
        private bool _playing;

        public event EventHandler Ending;

        public Audio(string fileName, bool autoPlay)
        {
            Open(fileName, autoPlay);
        }

        public bool Playing
        {
            get { return _playing; }
        }

        public void Open(string fileName, bool autoPlay)
        {
            try
            {
                File.OpenRead(fileName).Close();
            }
            catch (IOException e)
            {
                throw new DirectXException(e.Message);
            }

            if (autoPlay)
            {
                Play();
            }
        }

        /// <summary> Marks the sound as playing; with no device the sound is over at once. </summary>
        public void Play()
        {
            _playing = true;
            Stop();
            if (Ending != null)
            {
                Ending(this, EventArgs.Empty);
            }
        }

        public void Stop()
        {
            _playing = false;
        }

        public void Dispose()
        {
            Stop();
        }
    }
}
