/*
 * Plays keypad tones and a handover sound for calls on Android. Keypad tones go through one
 * ToneGenerator that lives as long as this object, keyed by the dialled character. The handover
 * sound builds a fresh MediaPlayer from a bundled asset each time it plays, and that player
 * releases itself when playback completes.
 */
using Android.Content.Res;
using Android.Media;
using Java.IO;
using Lib.Common;
using System;
using System.Collections.Generic;

namespace Lib.Droid
{
    public class AndroidSoundPlayer : IAndroidSoundPlayer
    {
        private ToneGenerator tonegenerator;
        private MediaPlayer mediaPlayer;
        private Dictionary<string, Tone> tones;

        public AndroidSoundPlayer()
        {
            mediaPlayer = new MediaPlayer();
            // Uses the DTMF audio stream at volume 100, the generator's highest setting.
            tonegenerator = new ToneGenerator(Stream.Dtmf, 100);
            // Maps each keypad character to its DTMF tone; # and * use the pound and star tones.
            tones = new Dictionary<string, Tone>
            {
                { "0", Tone.Dtmf0 },
                { "1", Tone.Dtmf1 },
                { "2", Tone.Dtmf2 },
                { "3", Tone.Dtmf3 },
                { "4", Tone.Dtmf4 },
                { "5", Tone.Dtmf5 },
                { "6", Tone.Dtmf6 },
                { "7", Tone.Dtmf7 },
                { "8", Tone.Dtmf8 },
                { "9", Tone.Dtmf9 },
                { "#", Tone.DtmfP },
                { "*", Tone.DtmfS }
            };
        }

        public void StartSound(string number)
        {
            // Characters without an entry, such as "A", play nothing.
            if (tones.ContainsKey(number))
            {
                tonegenerator.StartTone(tones[number]);
            }
        }

        public void StopSound()
        {
            tonegenerator.StopTone();
        }

        public void PlayHandoverSound()
        {
            try
            {
                // The asset is opened through the Android Context registered in the IoC container.
                AssetFileDescriptor descriptor = IoC.Current.Resolve<Android.Content.Context>().Assets.OpenFd("handover.mp3");
                mediaPlayer = new MediaPlayer();
                mediaPlayer.SetDataSource(descriptor.FileDescriptor, descriptor.StartOffset, descriptor.Length);
                // The descriptor can be closed once SetDataSource returns, because the player
                // keeps its own reference to it.
                descriptor.Close();
                // The voice-call stream plays the sound on the call audio path.
                mediaPlayer.SetAudioStreamType(Stream.VoiceCall);
                mediaPlayer.Prepare();

                mediaPlayer.SetVolume(1f, 1f);
                // Each player releases itself when it finishes, since a new one is created on
                // every call.
                mediaPlayer.Completion += (sender, args) => ((MediaPlayer)sender).Release(); ;
                mediaPlayer.Start();
            }
            catch (Exception)
            {

            }
        }

    }
}
