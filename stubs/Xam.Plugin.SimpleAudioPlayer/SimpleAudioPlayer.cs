// Stand-in for the Xam.Plugin.SimpleAudioPlayer package, which is not served. There is no sound
// device here: Load reads the track's length with TagLibSharp, and while playing a clock moves the
// position, raising PlaybackEnded (on the thread that started playing) at the end.
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace Plugin.SimpleAudioPlayer
{
    public interface ISimpleAudioPlayer
    {
        event EventHandler PlaybackEnded;

        double Duration { get; }

        double CurrentPosition { get; }

        bool IsPlaying { get; }

        bool Load(Stream audioStream);

        void Play();

        void Pause();

        void Stop();

        void Seek(double position);
    }

    public static class CrossSimpleAudioPlayer
    {
        public static ISimpleAudioPlayer CreateSimpleAudioPlayer()
        {
            return new SimpleAudioPlayer();
        }
    }

    class SimpleAudioPlayer : ISimpleAudioPlayer
    {
        readonly Stopwatch _clock = new Stopwatch();
        double _startPosition;
        Timer _endTimer;

        public event EventHandler PlaybackEnded;

        public double Duration { get; private set; }

        public double CurrentPosition => Math.Min(Duration, _startPosition + _clock.Elapsed.TotalSeconds);

        public bool IsPlaying => _clock.IsRunning && CurrentPosition < Duration;

        public bool Load(Stream audioStream)
        {
            Stop();
            // Unlike the plugin, which hands the stream to the platform's media player, nothing is
            // decoded here: only the length is read, as M4A whatever the stream holds, and true is
            // returned unless TagLib throws.
            using (var file = TagLib.File.Create(new StreamFile(audioStream), "taglib/m4a", TagLib.ReadStyle.Average))
            {
                Duration = file.Properties.Duration.TotalSeconds;
            }
            return true;
        }

        public void Play()
        {
            if (IsPlaying)
            {
                return;
            }
            if (CurrentPosition >= Duration)
            {
                _startPosition = 0;
            }
            var context = SynchronizationContext.Current ?? new SynchronizationContext();
            _clock.Restart();
            _endTimer = new Timer(_ => context.Post(__ => PlaybackEnded?.Invoke(this, EventArgs.Empty), null),
                null, TimeSpan.FromSeconds(Duration - _startPosition), Timeout.InfiniteTimeSpan);
        }

        public void Pause()
        {
            _startPosition = CurrentPosition;
            Halt();
        }

        public void Stop()
        {
            _startPosition = 0;
            Halt();
        }

        public void Seek(double position)
        {
            var wasPlaying = IsPlaying;
            Halt();
            _startPosition = Math.Max(0, Math.Min(Duration, position));
            if (wasPlaying)
            {
                Play();
            }
        }

        void Halt()
        {
            _clock.Reset();
            _endTimer?.Dispose();
            _endTimer = null;
        }

        class StreamFile : TagLib.File.IFileAbstraction
        {
            public StreamFile(Stream stream)
            {
                ReadStream = stream;
            }

            public string Name => "track.m4a";

            public Stream ReadStream { get; }

            public Stream WriteStream => ReadStream;

            public void CloseStream(Stream stream)
            {
            }
        }
    }
}
