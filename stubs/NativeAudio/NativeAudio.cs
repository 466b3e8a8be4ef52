// Stand-in for the native audio engine that AudioWrapper.SuperAudio drives (the native half of the wrapper):
// players whose position advances with wall time times tempo over the opened file's real duration, a silent
// voice recorder, one stand-in speaker and microphone whose volumes are kept, and an offline echo renderer.
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace AudioWrapper
{
    public sealed class Player
    {
        internal uint durationMs;
        internal double baseMs;
        internal long startTicks;
        internal bool playing;
    }

    public sealed class Recorder
    {
        internal bool recording;
    }

    public sealed class AudioIO
    {
        internal float speakerVolume = 1f, micVolume = 1f;
    }

    public static unsafe class NativeAudio
    {
        public static int pitch, voiceDb, echo;
        public static float tempo = 1f, micVolume = 1f;
        public static bool voiceEffectEnabled, headsetConnected, loop;
        public static Player player, voicePlayer;
        public static Recorder recorder, voiceRecorder;
        public static AudioIO audioIO;

        // Opens a file as the backing track: mr.wav (a copy, or ffmpeg's conversion of a file that is not a WAV)
        // and a silent mono voice.wav of the same length are written beside it; both get a player.
        public static void openFile(sbyte* utf8Path)
        {
            string path = Marshal.PtrToStringUTF8((IntPtr)utf8Path);
            string folder = path.Substring(0, Math.Max(path.LastIndexOf('/'), path.LastIndexOf('\\')) + 1);
            string mrPath = folder + "mr.wav", voicePath = folder + "voice.wav";
            if (!Wav.IsWav(path))
            {
                using var ffmpeg = Process.Start("ffmpeg", new[] { "-y", "-loglevel", "error", "-i", path, "-acodec", "pcm_s16le", mrPath });
                ffmpeg.WaitForExit();
                if (ffmpeg.ExitCode != 0)
                {
                    throw new InvalidDataException("cannot decode " + path);
                }
            }
            else if (Path.GetFullPath(path) != Path.GetFullPath(mrPath))
            {
                File.Copy(path, mrPath, true);
            }
            Wav mr = Wav.Read(mrPath);
            using (var voice = File.Create(voicePath))
            {
                long frames = (long)mr.DurationMs * mr.sampleRate / 1000;
                Wav.WriteHeader(voice, 1, mr.sampleRate, 16, frames * 2);
                voice.SetLength(44 + frames * 2);
            }
            player = new Player { durationMs = mr.DurationMs };
            voicePlayer = new Player { durationMs = mr.DurationMs };
            voiceRecorder = new Recorder { recording = true };
        }

        public static uint getDurationMs(Player p)
        {
            return p.durationMs;
        }

        // The position is worked out when asked: a player that has run past the end stops there, or wraps when looping.
        public static uint getPositionMs(Player p)
        {
            if (p.playing)
            {
                double ms = p.baseMs + Stopwatch.GetElapsedTime(p.startTicks).TotalMilliseconds * tempo;
                if (ms >= p.durationMs && loop && p.durationMs > 0)
                {
                    p.baseMs = ms % p.durationMs;
                    p.startTicks = Stopwatch.GetTimestamp();
                }
                else if (ms >= p.durationMs)
                {
                    p.baseMs = p.durationMs;
                    p.playing = false;
                }
                else
                {
                    return (uint)ms;
                }
            }
            return (uint)p.baseMs;
        }

        public static void setPosition(Player p, double ms, bool andStop, bool syncStart, bool forceDefaultQuantum, bool preferWaiting)
        {
            p.baseMs = Math.Clamp(ms, 0, p.durationMs);
            p.startTicks = Stopwatch.GetTimestamp();
            p.playing &= !andStop;
        }

        public static void play(Player p)
        {
            if (p != null && !p.playing)
            {
                p.startTicks = Stopwatch.GetTimestamp();
                p.playing = true;
            }
        }

        // A null player (nothing opened yet) is ignored by play, pause, toggle and isPlaying.
        public static void pausePlayer(Player p, float decelerateSec, uint slipMs)
        {
            if (p != null)
            {
                p.baseMs = getPositionMs(p);
                p.playing = false;
            }
        }

        public static void togglePlayback(Player p)
        {
            if (isPlaying(p))
            {
                pausePlayer(p, 0f, 0u);
            }
            else
            {
                play(p);
            }
        }

        public static bool isPlaying(Player p)
        {
            if (p == null)
            {
                return false;
            }
            getPositionMs(p);
            return p.playing;
        }

        // A new rate applies from now on: the players keep the position they reached at the old rate.
        public static void setTempo(float rate)
        {
            foreach (Player p in new[] { player, voicePlayer })
            {
                if (p != null && p.playing)
                {
                    p.baseMs = getPositionMs(p);
                    p.startTicks = Stopwatch.GetTimestamp();
                }
            }
            tempo = rate;
        }

        public static void onPlayingChanged(bool playing)
        {
            Trace.WriteLine("playing: " + playing, "NativeAudio");
        }

        public static void stopRecorder(Recorder r)
        {
            r.recording = false;
        }

        public static void getDeviceName(AudioIO io, sbyte* outName, bool isOut)
        {
            byte[] name = Encoding.UTF8.GetBytes(isOut ? "Stand-in speaker" : "Stand-in microphone");
            Marshal.Copy(name, 0, (IntPtr)outName, name.Length);
            outName[name.Length] = 0;
        }

        public static void setDeviceVolume(AudioIO io, float vol, bool isOut)
        {
            if (isOut)
            {
                io.speakerVolume = vol;
            }
            else
            {
                io.micVolume = vol;
            }
        }

        public static void getDeviceVolume(AudioIO io, float* vol, bool isOut)
        {
            *vol = isOut ? io.speakerVolume : io.micVolume;
        }

        // Renders a 16-bit PCM WAV through parallel feedback delays (one per entry of delaysMs) into a WAV of the
        // same format and length: out = (1 - wet) * dry + wet * mean of the delay lines.
        public static void renderEcho(sbyte* inPath, sbyte* outPath, int[] delaysMs, float feedback, float wet)
        {
            string source = Marshal.PtrToStringUTF8((IntPtr)inPath);
            Wav w = Wav.Read(source);
            if (w.bits != 16)
            {
                throw new InvalidDataException("effects need 16-bit PCM: " + source);
            }
            var lines = new float[delaysMs.Length][];
            var at = new int[delaysMs.Length];
            for (int k = 0; k < lines.Length; k++)
            {
                lines[k] = new float[Math.Max(1, delaysMs[k] * w.sampleRate / 1000) * w.channels];
            }
            using var input = File.OpenRead(source);
            using var output = File.Create(Marshal.PtrToStringUTF8((IntPtr)outPath));
            input.Position = w.dataOffset;
            Wav.WriteHeader(output, w.channels, w.sampleRate, 16, w.dataSize & ~1L);
            var buf = new byte[1 << 16];
            for (long left = w.dataSize & ~1L; left > 0;)
            {
                int n = (int)Math.Min(buf.Length, left);
                input.ReadExactly(buf, 0, n);
                Span<short> samples = MemoryMarshal.Cast<byte, short>(buf.AsSpan(0, n));
                for (int i = 0; i < samples.Length; i++)
                {
                    float dry = samples[i], sum = 0;
                    for (int k = 0; k < lines.Length; k++)
                    {
                        float delayed = lines[k][at[k]];
                        sum += delayed;
                        lines[k][at[k]] = dry + feedback * delayed;
                        at[k] = (at[k] + 1) % lines[k].Length;
                    }
                    samples[i] = (short)Math.Clamp((1 - wet) * dry + wet * sum / lines.Length, short.MinValue, short.MaxValue);
                }
                output.Write(buf, 0, n);
                left -= n;
            }
        }
    }
}
