namespace Lib.Droid
{
    public interface IAndroidSoundPlayer
    {
        /// <summary>
        /// Start playing a ringtone for the given number
        /// </summary>
        /// <param name="number">Used to lookup the ringtone to play</param>
        void StartSound(string number);

        /// <summary>
        /// Stop playing the current sound.
        /// </summary>
        void StopSound();

        /// <summary>
        /// Play the sound for a handover.
        /// </summary>
        void PlayHandoverSound();
    }
}
