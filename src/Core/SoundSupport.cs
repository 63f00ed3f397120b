/*
 * Plays event sounds through a single reusable DirectX Audio object and switches a sound's setting
 * off when it fails to play. Each event method passes its own enable flag and file to SafePlay and
 * writes the returned flag back to RaptorSettings.Sound. ExitRaptor works differently: it waits
 * for the exit sound to finish before ending the application, or ends it at once when the sound is
 * off or fails.
 */
using Microsoft.DirectX;
using Microsoft.DirectX.AudioVideoPlayback;
using Raptor.Settings;

namespace Raptor.Core
{
    using System;
    using System.Windows.Forms;

    public class SoundSupport
    {
        /// <summary>
        /// Created on first playback and reopened for later ones, so a new sound stops any sound
        /// still playing.
        /// </summary>
        private Audio _sound;

        public void StartRaptor()
        {
            RaptorSettings.Sound.UseRaptorStartupSound =
                SafePlay(RaptorSettings.Sound.UseRaptorStartupSound, RaptorSettings.Sound.RaptorStartupSoundFile);
        }

        public void ExitRaptor()
        {
            if (RaptorSettings.Sound.UseSounds && RaptorSettings.Sound.UseRaptorExitSound)
            {
                try
                {
                    if (_sound == null)
                    {
                        // false means no autoplay, so the Ending handler can be attached before
                        // Play starts playback.
                        _sound = new Audio(RaptorSettings.Sound.RaptorExitSoundFile, false);
                    }
                    else
                    {
                        if (_sound.Playing)
                        {
                            _sound.Stop();
                        }

                        _sound.Open(RaptorSettings.Sound.RaptorExitSoundFile, false);
                    }

                    // ExitEnd runs when the sound ends, so the application exits only after the
                    // exit sound has played.
                    _sound.Ending += ExitEnd;
                    _sound.Play();
                }
                catch (DirectXException)
                {
                    // A failed exit sound is disabled in settings, and the application still
                    // exits.
                    RaptorSettings.Sound.UseRaptorExitSound = false;
                    ExitEnd(this, EventArgs.Empty);
                }
            }
            else
            {
                ExitEnd(this, EventArgs.Empty);
            }
        }

        public void Error()
        {
            RaptorSettings.Sound.UseRaptorErrorSound =
                SafePlay(RaptorSettings.Sound.UseRaptorErrorSound, RaptorSettings.Sound.RaptorErrorSoundFile);
        }

        public void Completed()
        {
            RaptorSettings.Sound.UseRaptorCompletedSound = SafePlay(RaptorSettings.Sound.UseRaptorCompletedSound, RaptorSettings.Sound.RaptorCompletedSoundFile);
        }

        public void CompletedAll()
        {
            RaptorSettings.Sound.UseRaptorCompletedAllSound =
                SafePlay(RaptorSettings.Sound.UseRaptorCompletedAllSound, RaptorSettings.Sound.RaptorCompletedSoundAllFile);
        }

        public void Add()
        {
            RaptorSettings.Sound.UseRaptorAddSound =
                SafePlay(RaptorSettings.Sound.UseRaptorAddSound, RaptorSettings.Sound.RaptorAddSoundFile);
        }

        private void PlaySound(string soundFile)
        {
            if (_sound == null)
            {
                // true starts playback as soon as the file is opened.
                _sound = new Audio(soundFile, true);
            }
            else
            {
                if (_sound.Playing)
                {
                    _sound.Stop();
                }

                _sound.Open(soundFile, true);
            }
        }

        private bool SafePlay(bool enable, string filePath)
        {
            // With sounds off globally, the flag is returned unchanged so the per-event setting is
            // kept.
            if (RaptorSettings.Sound.UseSounds)
            {
                if (enable)
                {
                    try
                    {
                        PlaySound(filePath);
                    }
                    catch (DirectXException)
                    {
                        // Only DirectXException is caught here, and the false result disables this
                        // event's sound in settings; other exceptions pass to the caller.
                        enable = false;
                    }
                }
            }

            return enable;
        }

        private void ExitEnd(object sender, EventArgs e)
        {
            if (_sound != null)
            {
                // Disposed before exit; it can still be null if no sound was ever played.
                _sound.Dispose();
            }

            Application.Exit();
        }
    }
}
