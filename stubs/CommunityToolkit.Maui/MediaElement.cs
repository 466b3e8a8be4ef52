// Stand-in for CommunityToolkit.Maui.MediaElement's MediaElement, MediaSource and media event args:
// a silent player that reads the real duration of a WAV or MP4 source (file or URL) and moves its
// position with the clock, raising the opened, state, position, ended and failed events.
using System.Buffers.Binary;
using System.Diagnostics;
using System.Text;
using CommunityToolkit.Maui.Core.Primitives;

namespace CommunityToolkit.Maui.Core.Primitives
{
    public enum MediaElementState
    {
        None,
        Opening,
        Playing,
        Paused,
        Stopped,
        Failed
    }

    public class MediaStateChangedEventArgs : EventArgs
    {
        public MediaStateChangedEventArgs(MediaElementState previousState, MediaElementState newState)
        {
            PreviousState = previousState;
            NewState = newState;
        }

        public MediaElementState PreviousState { get; }
        public MediaElementState NewState { get; }
    }

    public class MediaPositionChangedEventArgs : EventArgs
    {
        public MediaPositionChangedEventArgs(TimeSpan position) => Position = position;

        public TimeSpan Position { get; }
    }

    public class MediaFailedEventArgs : EventArgs
    {
        public MediaFailedEventArgs(string errorMessage) => ErrorMessage = errorMessage;

        public string ErrorMessage { get; }
    }
}

namespace CommunityToolkit.Maui.Views
{
    public class MediaSource
    {
        static readonly HttpClient http = new();
        readonly string location;

        MediaSource(string location) => this.location = location;

        public static MediaSource FromUri(string uri) => new MediaSource(uri);

        public static implicit operator MediaSource(string source) => source == null ? null : new MediaSource(source);

        internal async Task<TimeSpan> ReadDurationAsync()
        {
            // Reads the whole file or download into memory just to find its length, whereas the
            // toolkit's MediaElement hands the source to the platform player.
            var bytes = Uri.TryCreate(location, UriKind.Absolute, out var uri) && uri.Scheme.StartsWith("http")
                ? await http.GetByteArrayAsync(uri)
                : await File.ReadAllBytesAsync(uri?.IsFile == true ? uri.LocalPath : location);
            return Duration(bytes);
        }

        static bool Tag(byte[] b, long at, string tag) => at + 4 <= b.Length && Encoding.ASCII.GetString(b, (int)at, 4) == tag;

        static TimeSpan Duration(byte[] b)
        {
            if (Tag(b, 0, "RIFF") && Tag(b, 8, "WAVE"))
            {
                // Chunks after the 12-byte RIFF header: "fmt " gives the bytes per second, "data" the length.
                uint byteRate = 0;
                for (long at = 12; at + 8 <= b.Length; )
                {
                    uint size = BinaryPrimitives.ReadUInt32LittleEndian(b.AsSpan((int)at + 4));
                    if (Tag(b, at, "fmt ") && at + 20 <= b.Length)
                        byteRate = BinaryPrimitives.ReadUInt32LittleEndian(b.AsSpan((int)at + 16));
                    else if (Tag(b, at, "data") && byteRate > 0)
                        return TimeSpan.FromSeconds(Math.Min(size, b.Length - at - 8) / (double)byteRate);
                    at += 8 + size + (size & 1);
                }
            }
            // MP4: the movie header box holds the time scale and the duration.
            int m = b.AsSpan().IndexOf("mvhd"u8);
            if (m >= 4 && m + 36 <= b.Length)
            {
                var box = b.AsSpan(m + 4);
                return box[0] == 1
                    ? TimeSpan.FromSeconds(BinaryPrimitives.ReadUInt64BigEndian(box[24..]) / (double)BinaryPrimitives.ReadUInt32BigEndian(box[20..]))
                    : TimeSpan.FromSeconds(BinaryPrimitives.ReadUInt32BigEndian(box[16..]) / (double)BinaryPrimitives.ReadUInt32BigEndian(box[12..]));
            }
            // Any other format fails here and raises MediaFailed, while the toolkit's element
            // plays whatever the platform player supports.
            throw new InvalidDataException("Not a WAV or MP4 media file");
        }
    }

    public class MediaElement : View
    {
        static readonly BindablePropertyKey DurationPropertyKey =
            BindableProperty.CreateReadOnly(nameof(Duration), typeof(TimeSpan), typeof(MediaElement), TimeSpan.Zero);

        public static readonly BindableProperty DurationProperty = DurationPropertyKey.BindableProperty;

        readonly Stopwatch clock = new();
        readonly Timer timer;
        readonly IDispatcher dispatcher;
        MediaSource source;
        TimeSpan startPosition;
        bool playWhenOpened;

        public MediaElement()
        {
            // The UI thread's dispatcher, if the element is made on one.
            try
            {
                dispatcher = Dispatcher;
            }
            catch (InvalidOperationException)
            {
            }
            timer = new Timer(_ => Post(Tick));
        }

        public event EventHandler MediaOpened;
        public event EventHandler MediaEnded;
        public event EventHandler<MediaFailedEventArgs> MediaFailed;
        public event EventHandler<MediaStateChangedEventArgs> StateChanged;
        public event EventHandler<MediaPositionChangedEventArgs> PositionChanged;

        public bool ShouldAutoPlay { get; set; }

        public TimeSpan Duration => (TimeSpan)GetValue(DurationProperty);

        /// <summary>
        /// This is internal here, whereas the toolkit's MediaElement exposes CurrentState and
        /// Position publicly.
        /// </summary>
        internal MediaElementState CurrentState { get; private set; }

        internal TimeSpan Position
        {
            get
            {
                var p = startPosition + clock.Elapsed;
                return p < Duration ? p : Duration;
            }
        }

        public MediaSource Source
        {
            get => source;
            set
            {
                source = value;
                Open(value);
            }
        }

        public void Play()
        {
            if (CurrentState is MediaElementState.None or MediaElementState.Opening)
            {
                playWhenOpened = true;
                return;
            }
            if (CurrentState is MediaElementState.Playing or MediaElementState.Failed)
                return;
            if (Position >= Duration)
                startPosition = TimeSpan.Zero;
            clock.Restart();
            timer.Change(250, 250);
            SetState(MediaElementState.Playing);
        }

        public void Pause()
        {
            if (CurrentState != MediaElementState.Playing)
                return;
            Halt();
            SetState(MediaElementState.Paused);
        }

        public void Stop()
        {
            playWhenOpened = false;
            if (CurrentState is not (MediaElementState.Playing or MediaElementState.Paused or MediaElementState.Stopped))
                return;
            Halt();
            startPosition = TimeSpan.Zero;
            SetState(MediaElementState.Stopped);
            PositionChanged?.Invoke(this, new MediaPositionChangedEventArgs(Position));
        }

        public Task SeekTo(TimeSpan position, CancellationToken token = default)
        {
            startPosition = position < TimeSpan.Zero ? TimeSpan.Zero : position < Duration ? position : Duration;
            if (clock.IsRunning)
                clock.Restart();
            else
                clock.Reset();
            PositionChanged?.Invoke(this, new MediaPositionChangedEventArgs(Position));
            return Task.CompletedTask;
        }

        async void Open(MediaSource opened)
        {
            Halt();
            startPosition = TimeSpan.Zero;
            SetValue(DurationPropertyKey, TimeSpan.Zero);
            if (opened == null)
            {
                SetState(MediaElementState.None);
                return;
            }
            SetState(MediaElementState.Opening);
            TimeSpan duration;
            try
            {
                duration = await Task.Run(opened.ReadDurationAsync);
            }
            catch (Exception ex)
            {
                if (opened == source)
                    Post(() =>
                    {
                        SetState(MediaElementState.Failed);
                        MediaFailed?.Invoke(this, new MediaFailedEventArgs(ex.Message));
                    });
                return;
            }
            Post(() =>
            {
                // A newer Source replaced this one while it was opening.
                if (opened != source)
                    return;
                SetValue(DurationPropertyKey, duration);
                MediaOpened?.Invoke(this, EventArgs.Empty);
                SetState(MediaElementState.Stopped);
                if (ShouldAutoPlay || playWhenOpened)
                    Play();
                playWhenOpened = false;
            });
        }

        void Tick()
        {
            if (CurrentState != MediaElementState.Playing)
                return;
            var position = Position;
            PositionChanged?.Invoke(this, new MediaPositionChangedEventArgs(position));
            if (position < Duration)
                return;
            Halt();
            SetState(MediaElementState.Stopped);
            MediaEnded?.Invoke(this, EventArgs.Empty);
        }

        // Freezes the position where it is.
        void Halt()
        {
            startPosition = Position;
            clock.Reset();
            timer.Change(Timeout.Infinite, Timeout.Infinite);
        }

        void SetState(MediaElementState state)
        {
            var previous = CurrentState;
            if (previous == state)
                return;
            CurrentState = state;
            StateChanged?.Invoke(this, new MediaStateChangedEventArgs(previous, state));
        }

        // Runs an action on the UI thread when there is one.
        void Post(Action action)
        {
            if (dispatcher != null && dispatcher.IsDispatchRequired)
                dispatcher.Dispatch(action);
            else
                action();
        }
    }
}
