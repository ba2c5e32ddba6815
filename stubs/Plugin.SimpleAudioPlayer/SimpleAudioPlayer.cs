// Stand-in for Plugin.SimpleAudioPlayer (the device's speaker), which cannot sound here.
// Only the members PelbeTia calls: the sound is shown on the text screen instead, as one line
// "[sound] NAME" on Console.Out when Play() is called.
using System;

namespace Plugin.SimpleAudioPlayer
{
    public interface ISimpleAudioPlayer
    {
        /// <summary>Loads the named sound (an asset file name such as "Alert.mp3").</summary>
        bool Load(string fileName);

        /// <summary>Plays the loaded sound: prints "[sound] NAME".</summary>
        void Play();
    }

    public static class CrossSimpleAudioPlayer
    {
        private static readonly Lazy<ISimpleAudioPlayer> current =
            new Lazy<ISimpleAudioPlayer>(() => new ConsoleAudioPlayer());

        /// <summary>The one shared player, as on the device.</summary>
        public static ISimpleAudioPlayer Current => current.Value;
    }

    internal sealed class ConsoleAudioPlayer : ISimpleAudioPlayer
    {
        private string loaded;

        public bool Load(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
                return false;
            loaded = fileName;
            return true;
        }

        public void Play()
        {
            if (loaded != null)
                Console.Out.WriteLine("[sound] " + loaded);
        }
    }
}
