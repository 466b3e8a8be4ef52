// Stand-in for the zillerTranslate native library: romanizes the pronunciation of Korean lyric text.
// Each Hangul syllable is split into its initial, medial and final jamo and written in Revised Romanization;
// a final consonant before a vowel-initial syllable is carried over to it. Other characters pass through.
using System;
using System.Text;

namespace zillerTranslate
{
    public class Translate
    {
        private static readonly string[] Initials = { "g", "kk", "n", "d", "tt", "r", "m", "b", "pp", "s", "ss", "", "j", "jj", "ch", "k", "t", "p", "h" };
        private static readonly string[] Medials = { "a", "ae", "ya", "yae", "eo", "e", "yeo", "ye", "o", "wa", "wae", "oe", "yo", "u", "wo", "we", "wi", "yu", "eu", "ui", "i" };
        private static readonly string[] Finals = { "", "k", "k", "k", "n", "n", "n", "t", "l", "k", "m", "l", "l", "l", "p", "l", "m", "p", "p", "t", "t", "ng", "t", "t", "k", "t", "p", "t" };
        private static readonly string[] FinalsBeforeVowel = { "", "g", "kk", "gs", "n", "nj", "n", "d", "r", "lg", "lm", "lb", "ls", "lt", "lp", "r", "m", "b", "bs", "s", "ss", "ng", "j", "ch", "k", "t", "p", "" };

        // inEucKr: NUL-terminated EUC-KR text (code page 51949, whose provider the caller registers);
        // outBuf: receives NUL-terminated UTF-8, at most 512 bytes. Returns 0.
        public unsafe int AssistLyric(sbyte* inEucKr, sbyte* outBuf)
        {
            int length = 0;
            while (inEucKr[length] != 0)
            {
                length++;
            }
            string text = Encoding.GetEncoding(51949).GetString((byte*)inEucKr, length);
            var sb = new StringBuilder();
            for (int i = 0; i < text.Length; i++)
            {
                int s = text[i] - 0xAC00;
                if (s < 0 || s > 11171)
                {
                    sb.Append(text[i]);
                    continue;
                }
                int next = i + 1 < text.Length ? text[i + 1] - 0xAC00 : -1;
                bool vowelNext = next >= 0 && next <= 11171 && next / 588 == 11;
                sb.Append(Initials[s / 588]).Append(Medials[s % 588 / 28]).Append((vowelNext ? FinalsBeforeVowel : Finals)[s % 28]);
            }
            byte[] bytes = Encoding.UTF8.GetBytes(sb.ToString());
            int n = Math.Min(bytes.Length, 511);
            while (n < bytes.Length && n > 0 && (bytes[n] & 0xC0) == 0x80)
            {
                n--;
            }
            new ReadOnlySpan<byte>(bytes, 0, n).CopyTo(new Span<byte>(outBuf, n));
            outBuf[n] = 0;
            return 0;
        }
    }
}
