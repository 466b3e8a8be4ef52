namespace AudioWrapper
{
    public partial class SuperAudio
    {
        public void InitLibrary()
        {
            NativeAudio.audioIO = new AudioIO();
        }

        public unsafe void OpenFile(sbyte* utf8Path)
        {
            this.ReleaseAudio();
            NativeAudio.openFile(utf8Path);
        }

        public unsafe void Play()
        {
            NativeAudio.play(NativeAudio.player);
            NativeAudio.play(NativeAudio.voicePlayer);
            NativeAudio.onPlayingChanged(NativeAudio.isPlaying(NativeAudio.player));
        }

        public void ReleaseAudio()
        {
            NativeAudio.player = null;
            NativeAudio.voicePlayer = null;
        }

        public void SetPitch(int nCents)
        {
            NativeAudio.pitch = nCents;
        }

        public void SetEcho(int nEcho)
        {
            NativeAudio.echo = nEcho;
        }

        public void SetTempo(float fTempo)
        {
            NativeAudio.setTempo(fTempo);
        }

        // 0 = nothing playing, 1 = playing, 2 = the song played to its end.
        public unsafe int onUserInterfaceUpdate()
        {
            if (NativeAudio.player == null)
            {
                return 0;
            }
            if (NativeAudio.isPlaying(NativeAudio.player))
            {
                return 1;
            }
            if (NativeAudio.getPositionMs(NativeAudio.player) >= NativeAudio.getDurationMs(NativeAudio.player))
            {
                return 2;
            }
            return 0;
        }

        // Cave: long echoes that die away slowly.
        public unsafe void Effect1(sbyte* inPath, sbyte* outPath)
        {
            NativeAudio.renderEcho(inPath, outPath, new int[] { 211, 293, 347 }, 0.7f, 0.6f);
        }

        // Record studio: a short, light room.
        public unsafe void Effect2(sbyte* inPath, sbyte* outPath)
        {
            NativeAudio.renderEcho(inPath, outPath, new int[] { 23, 31, 37 }, 0.35f, 0.25f);
        }

        // Karaoke: one repeating echo.
        public unsafe void Effect3(sbyte* inPath, sbyte* outPath)
        {
            NativeAudio.renderEcho(inPath, outPath, new int[] { 180 }, 0.45f, 0.45f);
        }

        // Concert: a big hall, dense and long.
        public unsafe void Effect4(sbyte* inPath, sbyte* outPath)
        {
            NativeAudio.renderEcho(inPath, outPath, new int[] { 53, 67, 79, 97 }, 0.8f, 0.45f);
        }
    }
}
