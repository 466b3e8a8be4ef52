/*
 * Tests the SuperAudio wrapper end to end on WAV files written into a temporary folder made for
 * each test instance. The constructor initializes the library and resets tempo and loop, and
 * Dispose releases the song before deleting the folder. Tests open files through NUL-terminated
 * UTF-8 paths, drive playback, and read position, duration and the status from
 * onUserInterfaceUpdate. That status is 0 when a song is loaded but idle, paused, stopped or
 * unloaded, 1 while playing, and 2 once the position reaches the end.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;
using AudioWrapper;
using Xunit;

// The engine's state is global (as the native engine's is), so all SuperAudio tests live in this one class and run in turn.
public class SuperAudioTests : IDisposable
{
    private readonly string dir = Directory.CreateTempSubdirectory("audiowrapper").FullName;
    private readonly SuperAudio sa = new SuperAudio();

    public SuperAudioTests()
    {
        sa.InitLibrary();
        // Opening a song does not reset engine settings, so a tempo or loop left over from one
        // test, such as TempoScalesTheAdvance or LoopWrapsInsteadOfFinishing, would otherwise
        // carry into the next.
        sa.SetTempo(1f);
        sa.SetLoop(false);
    }

    public void Dispose()
    {
        sa.ReleaseAudio();
        Directory.Delete(dir, true);
    }

    // 8 kHz mono 16-bit: a 440 Hz tone for toneMs, then silence up to ms.
    private static string WriteWav(string path, int ms, int toneMs)
    {
        // The buffer holds ms * 8 samples at 8000 Hz. For example, ms 1000 and toneMs 300 give
        // 8000 samples: the first 2400 carry the tone at amplitude 8000 and the rest are 0. The
        // data size given to the header is 2 bytes per sample.
        short[] samples = Enumerable.Range(0, ms * 8).Select(i => (short)(i < toneMs * 8 ? 8000 * Math.Sin(i * 2 * Math.PI * 440 / 8000) : 0)).ToArray();
        using var f = File.Create(path);
        Wav.WriteHeader(f, 1, 8000, 16, samples.Length * 2);
        f.Write(MemoryMarshal.AsBytes(samples.AsSpan()));
        return path;
    }

    private unsafe void Open(string path)
    {
        // OpenFile takes a C-style pointer, so the path gets an explicit NUL and stays pinned only
        // for the call.
        fixed (byte* p = Encoding.UTF8.GetBytes(path + "\0"))
        {
            sa.OpenFile((sbyte*)p);
        }
    }

    private void OpenSong(int ms)
    {
        // The data is WAV even though the name ends in .mp3, and the tone fills the whole length.
        Open(WriteWav(Path.Combine(dir, "mr.mp3"), ms, ms));
    }

    private unsafe void Effect(int n, string inPath, string outPath)
    {
        fixed (byte* i = Encoding.UTF8.GetBytes(inPath + "\0"), o = Encoding.UTF8.GetBytes(outPath + "\0"))
        {
            switch (n)
            {
                case 1: sa.Effect1((sbyte*)i, (sbyte*)o); break;
                case 2: sa.Effect2((sbyte*)i, (sbyte*)o); break;
                case 3: sa.Effect3((sbyte*)i, (sbyte*)o); break;
                // Any n other than 1, 2 or 3 runs Effect4.
                default: sa.Effect4((sbyte*)i, (sbyte*)o); break;
            }
        }
    }

    [Fact]
    public void OpenPlayRunsToTheEnd()
    {
        // The app names its data folder with a backslash: AppData\mr.mp3 gives AppData\mr.wav and AppData\voice.wav.
        string app = Path.Combine(dir, "AppData");
        Open(WriteWav(app + "\\mr.mp3", 300, 300));
        Assert.Equal(300, sa.GetDurationMs());
        Assert.Equal(300u, Wav.Read(app + "\\mr.wav").DurationMs);
        // voice.wav must last as long as the song and hold only zero bytes after its header at
        // dataOffset.
        Wav voice = Wav.Read(app + "\\voice.wav");
        Assert.Equal(300u, voice.DurationMs);
        Assert.All(File.ReadAllBytes(app + "\\voice.wav").Skip((int)voice.dataOffset), b => Assert.Equal(0, b));
        Assert.Equal(0, sa.onUserInterfaceUpdate());

        sa.Play();
        Assert.Equal(1, sa.onUserInterfaceUpdate());
        Thread.Sleep(50);
        Assert.InRange(sa.GetPositionMs(), 1, 300);
        // Playback advances on its own, so the test polls for up to 3 s for status 2, then expects
        // the position pinned at the full 300 ms.
        Assert.True(SpinWait.SpinUntil(() => sa.onUserInterfaceUpdate() == 2, 3000));
        Assert.Equal(300, sa.GetPositionMs());
    }

    [Fact]
    public void SeekPauseAndStop()
    {
        OpenSong(2000);
        sa.SetPositionMs(1000);
        Assert.Equal(1000, sa.GetPositionMs());
        sa.Play();
        Thread.Sleep(30);
        sa.Pause();
        int held = sa.GetPositionMs();
        // A seek to 1000 plus at least 30 ms of play gives about 1030, and the bound of 1025
        // leaves slack. After Pause the position must hold and the status must return to 0.
        Assert.InRange(held, 1025, 2000);
        Thread.Sleep(30);
        Assert.Equal(held, sa.GetPositionMs());
        Assert.Equal(0, sa.onUserInterfaceUpdate());

        sa.SetStop();
        Assert.Equal(0, sa.GetPositionMs());
        Assert.Equal(0, sa.onUserInterfaceUpdate());
        // Stop rewinds to 0 and must leave the voice recorder not recording.
        Assert.False(NativeAudio.voiceRecorder.recording);
    }

    [Fact]
    public void EffectsRenderDifferentWavs()
    {
        // A 300 ms tone then silence: each effect must leave sound in the silence and differ from the others.
        string mr = WriteWav(Path.Combine(dir, "mr.wav"), 1000, 300);
        var outs = new List<byte[]>();
        for (int n = 1; n <= 4; n++)
        {
            string mre = Path.Combine(dir, "mre" + n + ".wav");
            Effect(n, mr, mre);
            Wav w = Wav.Read(mre);
            Assert.Equal((1, 8000, 16, 1000u), (w.channels, w.sampleRate, w.bits, w.DurationMs));
            byte[] bytes = File.ReadAllBytes(mre);
            // Offset dataOffset + 300 * 16 bytes is sample 2400, where the tone ends. The next 20
            // * 16 bytes are 160 samples, or 20 ms. One of them must exceed 50 in magnitude, so
            // each effect leaves sound after the tone.
            Assert.Contains(MemoryMarshal.Cast<byte, short>(bytes.AsSpan((int)w.dataOffset + 300 * 16, 20 * 16)).ToArray(), s => Math.Abs(s) > 50);
            outs.Add(bytes);
        }
        // The input is added to the four outputs before Distinct. A count of 5, less 1, therefore
        // means the outputs differ from each other and from the input.
        Assert.Equal(4, outs.Select(Convert.ToBase64String).Append(Convert.ToBase64String(File.ReadAllBytes(mr))).Distinct().Count() - 1);
    }

    [Fact]
    public void TempoScalesTheAdvance()
    {
        OpenSong(2000);
        sa.SetTempo(1.5f);
        var wall = Stopwatch.StartNew();
        sa.Play();
        Thread.Sleep(110);
        int position = sa.GetPositionMs();
        // 110 ms at tempo 1.5 is about 165 ms of song, and 150 allows a short sleep. The upper
        // bound is the measured wall time times 1.5, plus 1 ms.
        Assert.InRange(position, 150, wall.Elapsed.TotalMilliseconds * 1.5 + 1);
    }

    [Fact]
    public void TempoChangeKeepsThePositionReached()
    {
        OpenSong(2000);
        sa.Play();
        Thread.Sleep(100);
        int before = sa.GetPositionMs();
        sa.SetTempo(1.6f);
        // A tempo change must not make the position jump. The 25 ms allows for the time since the
        // earlier read.
        Assert.InRange(sa.GetPositionMs(), before, before + 25);
    }

    [Fact]
    public unsafe void SettingsOutliveOpeningAnotherSong()
    {
        sa.SetPitch(-300);
        sa.SetEcho(5);
        sa.SetAudioVolume(0.25f, true);
        sa.SetAudioVolume(0.75f, false);
        OpenSong(200);
        float speaker, mic;
        sa.GetAudioVolume(&speaker, true);
        sa.GetAudioVolume(&mic, false);
        // Pitch, echo and both volumes set before OpenFile must still hold after it.
        Assert.Equal((-300, 5, 0.25f, 0.75f), (sa.GetPitch(), NativeAudio.echo, speaker, mic));
    }

    [Fact]
    public void SeekIsKeptInsideTheSong()
    {
        // A lyric line near the start seeks to lineTime - 300, which can be negative.
        OpenSong(500);
        sa.SetPositionMs(-300);
        // Seeks are clamped to the range 0 to duration, and a seek to the end counts as finished
        // (status 2).
        Assert.Equal(0, sa.GetPositionMs());
        sa.SetPositionMs(900);
        Assert.Equal(500, sa.GetPositionMs());
        Assert.Equal(2, sa.onUserInterfaceUpdate());
    }

    [Fact]
    public void LoopWrapsInsteadOfFinishing()
    {
        OpenSong(100);
        sa.SetLoop(true);
        sa.Play();
        Thread.Sleep(250);
        Assert.Equal(1, sa.onUserInterfaceUpdate());
        // With loop on, 250 ms of a 100 ms song wraps back instead of finishing. The status
        // therefore stays 1 and the position stays below 100.
        Assert.InRange(sa.GetPositionMs(), 0, 99);
    }

    [Fact]
    public void MissingFileThrowsAndUnloadsTheOldSong()
    {
        OpenSong(2000);
        sa.Play();
        // A failed open throws but still unloads the song that was playing, leaving status 0 and
        // duration 0.
        Assert.Throws<FileNotFoundException>(() => Open(Path.Combine(dir, "gone.mp3")));
        Assert.Equal(0, sa.onUserInterfaceUpdate());
        Assert.Equal(0, sa.GetDurationMs());
    }

    [Fact]
    public void TransportBeforeAnySongDoesNothing()
    {
        // The seek slider pauses and plays even when no song was opened.
        sa.ReleaseAudio();
        sa.Pause();
        sa.Play();
        Assert.Equal(0, sa.onUserInterfaceUpdate());
    }
}
