// Stand-in for the native audio engine's file I/O: reads and writes the header of a PCM WAV file.
using System.IO;
using System.Text;

namespace AudioWrapper
{
    internal sealed class Wav
    {
        public int channels, sampleRate, bits;
        public long dataOffset, dataSize;

        public uint DurationMs => (uint)(dataSize * 1000 / ((long)sampleRate * channels * bits / 8));

        public static bool IsWav(string path)
        {
            using var r = new BinaryReader(File.OpenRead(path));
            byte[] head = r.ReadBytes(12);
            return head.Length == 12 && Encoding.ASCII.GetString(head, 0, 4) == "RIFF" && Encoding.ASCII.GetString(head, 8, 4) == "WAVE";
        }

        public static Wav Read(string path)
        {
            if (!IsWav(path))
            {
                throw new InvalidDataException("not a WAV file: " + path);
            }
            using var r = new BinaryReader(File.OpenRead(path));
            var w = new Wav();
            r.BaseStream.Position = 12;
            while (r.BaseStream.Position + 8 <= r.BaseStream.Length)
            {
                string id = Encoding.ASCII.GetString(r.ReadBytes(4));
                long size = r.ReadUInt32();
                long start = r.BaseStream.Position;
                if (id == "fmt ")
                {
                    r.ReadInt16();
                    w.channels = r.ReadInt16();
                    w.sampleRate = r.ReadInt32();
                    r.ReadBytes(6);
                    w.bits = r.ReadInt16();
                }
                else if (id == "data")
                {
                    // A streamed WAV may claim more data than the file holds.
                    w.dataOffset = start;
                    w.dataSize = System.Math.Min(size, r.BaseStream.Length - start);
                    break;
                }
                r.BaseStream.Position = start + size + (size & 1);
            }
            if (w.dataOffset == 0 || w.channels == 0 || w.sampleRate == 0 || w.bits == 0)
            {
                throw new InvalidDataException("WAV without fmt or data chunk: " + path);
            }
            return w;
        }

        public static void WriteHeader(Stream s, int channels, int sampleRate, int bits, long dataSize)
        {
            var b = new BinaryWriter(s, Encoding.ASCII, true);
            b.Write(Encoding.ASCII.GetBytes("RIFF"));
            b.Write((uint)(36 + dataSize));
            b.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
            b.Write(16);
            b.Write((short)1);
            b.Write((short)channels);
            b.Write(sampleRate);
            b.Write(sampleRate * channels * bits / 8);
            b.Write((short)(channels * bits / 8));
            b.Write((short)bits);
            b.Write(Encoding.ASCII.GetBytes("data"));
            b.Write((uint)dataSize);
            b.Flush();
        }
    }
}
