// Opens a WAV (argument, or a 2 s tone written here), plays it for a moment, then renders the cave effect.
using System.Text;
using AudioWrapper;

string dir = Directory.CreateTempSubdirectory("audioexample").FullName;
string mp3 = Path.Combine(dir, "mr.mp3");
if (args.Length > 0)
{
    File.Copy(args[0], mp3);
}
else
{
    using var tone = File.Create(mp3);
    short[] samples = Enumerable.Range(0, 16000).Select(i => (short)(i < 8000 ? 8000 * Math.Sin(i * 2 * Math.PI * 440 / 8000) : 0)).ToArray();
    Wav.WriteHeader(tone, 1, 8000, 16, samples.Length * 2);
    tone.Write(System.Runtime.InteropServices.MemoryMarshal.AsBytes(samples.AsSpan()));
}

var sa = new SuperAudio();
sa.InitLibrary();
unsafe
{
    fixed (byte* path = Encoding.UTF8.GetBytes(mp3 + "\0"))
    {
        sa.OpenFile((sbyte*)path);
    }
}
sa.Play();
Thread.Sleep(500);
Console.WriteLine($"position {sa.GetPositionMs()} ms of {sa.GetDurationMs()} ms, state {sa.onUserInterfaceUpdate()}");
sa.SetStop();

string mr = Path.Combine(dir, "mr.wav"), mre = Path.Combine(dir, "mre.wav");
unsafe
{
    fixed (byte* pIn = Encoding.UTF8.GetBytes(mr + "\0"), pOut = Encoding.UTF8.GetBytes(mre + "\0"))
    {
        sa.Effect1((sbyte*)pIn, (sbyte*)pOut);
    }
}
Console.WriteLine($"voice.wav: {Wav.Read(Path.Combine(dir, "voice.wav")).DurationMs} ms of silence");
Console.WriteLine($"Effect1 (cave): {mre}, {new FileInfo(mre).Length} bytes, {Wav.Read(mre).DurationMs} ms");
