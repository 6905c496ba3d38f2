// Stand-in for Android.Hardware (SensorManager, Sensor, SensorEvent, ISensorEventListener) and
// Android.Media (AudioManager, ToneGenerator, MediaPlayer): the phone's proximity sensor and audio output.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.OS;
using Android.Runtime;
using AndroidStub;

namespace Android.Hardware
{
    public enum SensorType
    {
        Accelerometer = 1,
        Light = 5,
        Proximity = 8,
    }

    public enum SensorDelay
    {
        Fastest = 0,
        Game = 1,
        Ui = 2,
        Normal = 3,
    }

    public enum SensorStatus
    {
        NoContact = -1,
        Unreliable = 0,
        AccuracyLow = 1,
        AccuracyMedium = 2,
        AccuracyHigh = 3,
    }

    public sealed partial class Sensor : Java.Lang.Object
    {
        internal Sensor(SensorType type, string name, float maximumRange)
        {
            Type = type;
            Name = name;
            MaximumRange = maximumRange;
        }

        public SensorType Type { get; }
        public string Name { get; }
        public float MaximumRange { get; }
    }

    public partial class SensorEvent : Java.Lang.Object
    {
        internal SensorEvent(Sensor sensor, float value)
        {
            Sensor = sensor;
            Values = new List<float> { value };
            Accuracy = SensorStatus.AccuracyHigh;
            Timestamp = Environment.TickCount64 * 1000000;
        }

        public Sensor Sensor { get; }
        public IList<float> Values { get; }
        public SensorStatus Accuracy { get; }
        public long Timestamp { get; }
    }

    public interface ISensorEventListener : IJavaObject
    {
        void OnAccuracyChanged(Sensor sensor, [GeneratedEnum] SensorStatus accuracy);
        void OnSensorChanged(SensorEvent e);
    }

    public partial class SensorManager : Java.Lang.Object
    {
        // The phone's proximity sensor: 0 cm is near, 5 cm (its range) is far.
        readonly Sensor proximity = new Sensor(SensorType.Proximity, "Proximity Sensor", 5f);
        readonly List<KeyValuePair<ISensorEventListener, Sensor>> listeners = new List<KeyValuePair<ISensorEventListener, Sensor>>();

        /// <summary>
        /// Only the proximity sensor exists here: every other type gives null, unlike Android,
        /// which returns the device's sensor of that type when it has one.
        /// </summary>
        public Sensor GetDefaultSensor(SensorType type) => type == SensorType.Proximity ? proximity : null;

        // An on-change sensor reports its current reading to a new listener at once.
        public bool RegisterListener(ISensorEventListener listener, Sensor sensor, SensorDelay samplingPeriod)
        {
            if (sensor == null)
                return false;
            lock (listeners)
                listeners.Add(new KeyValuePair<ISensorEventListener, Sensor>(listener, sensor));
            // The sampling period is ignored here; Android uses it as a hint for how often to
            // deliver readings.
            var reading = new SensorEvent(sensor, Phone.ProximityDistance);
            Looper.MainLooper.Post(() => listener.OnSensorChanged(reading));
            return true;
        }

        public void UnregisterListener(ISensorEventListener listener)
        {
            lock (listeners)
                listeners.RemoveAll(l => l.Key == listener);
        }

        internal void Report(SensorType type, float value)
        {
            List<ISensorEventListener> targets;
            lock (listeners)
                targets = listeners.Where(l => l.Value.Type == type).Select(l => l.Key).ToList();
            var e = new SensorEvent(GetDefaultSensor(type), value);
            foreach (var listener in targets)
                Looper.MainLooper.Post(() => listener.OnSensorChanged(e));
        }
    }
}

namespace Android.Media
{
    public enum Stream
    {
        VoiceCall = 0,
        System = 1,
        Ring = 2,
        Music = 3,
        Alarm = 4,
        Notification = 5,
        Dtmf = 8,
    }

    public enum Tone
    {
        Dtmf0 = 0, Dtmf1 = 1, Dtmf2 = 2, Dtmf3 = 3, Dtmf4 = 4, Dtmf5 = 5, Dtmf6 = 6, Dtmf7 = 7, Dtmf8 = 8, Dtmf9 = 9,
        DtmfS = 10,
        DtmfP = 11,
    }

    public partial class AudioManager : Java.Lang.Object
    {
        public const string ActionHeadsetPlug = "android.intent.action.HEADSET_PLUG";

        public bool WiredHeadsetOn => Phone.HeadsetPlugged;

        // No Bluetooth device pairs with this phone.
        public bool BluetoothA2dpOn => false;

        /// <summary>
        /// Setting this only stores the value here, whereas Android routes call audio to the
        /// loudspeaker.
        /// </summary>
        public bool SpeakerphoneOn { get; set; }
    }

    // Plays a tone on the phone's speaker: here the phone records which tone sounds.
    public partial class ToneGenerator : Java.Lang.Object
    {
        public ToneGenerator(Stream streamType, int volume)
        {
            StreamType = streamType;
            Volume = volume;
        }

        public Stream StreamType { get; }
        public int Volume { get; }

        public bool StartTone(Tone toneType)
        {
            Phone.PlayingTone = toneType;
            Phone.Log("tone " + toneType);
            return true;
        }

        public void StopTone()
        {
            Phone.PlayingTone = null;
        }
    }

    // Plays a sound file: the phone records what plays, for as long as the data lasts (at 128 kbit/s).
    public partial class MediaPlayer : Java.Lang.Object
    {
        string source;
        long length;
        bool prepared;
        bool released;

        public event EventHandler Completion;

        public bool IsPlaying { get; private set; }

        public int Duration => (int)(length * 8 / 128);

        public void SetDataSource(Java.IO.FileDescriptor fd, long offset, long length)
        {
            source = fd.Path + "@" + offset;
            this.length = length;
        }

        public void SetDataSource(string path)
        {
            source = path;
            length = new FileInfo(path).Length;
        }

        /// <summary>
        /// This and SetVolume do nothing here; Android's MediaPlayer applies the stream type and
        /// volume to playback.
        /// </summary>
        public void SetAudioStreamType(Stream streamtype) { }

        public void SetVolume(float leftVolume, float rightVolume) { }

        public void Prepare()
        {
            if (source == null || released)
                throw new Java.Lang.IllegalStateException("MediaPlayer: no data source");
            prepared = true;
        }

        public void Start()
        {
            if (!prepared)
                throw new Java.Lang.IllegalStateException("MediaPlayer: not prepared");
            IsPlaying = true;
            Phone.Log("playing " + source);
            new Handler(Looper.MainLooper).PostDelayed(() =>
            {
                if (!IsPlaying)
                    return;
                IsPlaying = false;
                Completion?.Invoke(this, EventArgs.Empty);
            }, Duration);
        }

        /// <summary>
        /// Prepared stays set, so Start works again at once here, whereas Android requires Prepare
        /// after Stop.
        /// </summary>
        public void Stop() => IsPlaying = false;

        public void Release()
        {
            IsPlaying = false;
            released = true;
        }
    }
}
