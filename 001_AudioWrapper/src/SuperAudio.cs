/*
 * Wraps a static NativeAudio layer. Getters read shared static fields and setters write flags
 * there, while transport methods drive a main player and a voice player together so they stay in
 * step. Seeking and stopping check only the main player for null but also act on the voice player.
 * Device calls go through the shared audioIO handle, with isOut passed along to pick the
 * direction.
 */
using System.Runtime.InteropServices;

namespace AudioWrapper
{
    public partial class SuperAudio
    {
        public int GetPitch()
        {
            return NativeAudio.pitch;
        }

        public int GetVoiceDb()
        {
            return NativeAudio.voiceDb;
        }

        public float GetTempo()
        {
            return NativeAudio.tempo;
        }

        public void SetMicVol(float fVol)
        {
            // The volume is scaled up by 1.3 in double arithmetic and then narrowed to float, so
            // 0.5 is stored as 0.65.
            NativeAudio.micVolume = (float)(fVol * 1.3);
        }

        public void SetVoiceEffect(int bEffect)
        {
            // Any nonzero value enables the effect, so 2 or -1 behave like 1.
            NativeAudio.voiceEffectEnabled = bEffect != 0;
        }

        public void SetHeadsetState(int bConnect)
        {
            NativeAudio.headsetConnected = bConnect != 0;
        }

        public unsafe int GetDurationMs()
        {
            if (NativeAudio.player != null)
            {
                // Returns 0 instead of calling native code while no main player exists.
                return (int)NativeAudio.getDurationMs(NativeAudio.player);
            }
            return 0;
        }

        public unsafe int GetPositionMs()
        {
            if (NativeAudio.player != null)
            {
                return (int)NativeAudio.getPositionMs(NativeAudio.player);
            }
            return 0;
        }

        public unsafe void SetPositionMs(int nPos)
        {
            if (NativeAudio.player != null)
            {
                NativeAudio.setPosition(NativeAudio.player, nPos, false, false, false, false);
                // The voice player is seeked to the same position and is not null-checked on its
                // own.
                NativeAudio.setPosition(NativeAudio.voicePlayer, nPos, false, false, false, false);
            }
        }

        public unsafe void SetStop()
        {
            if (NativeAudio.player != null)
            {
                // Both players are paused and rewound to 0 before ReleaseAudio runs, and each
                // recorder is stopped afterwards only if it is non-null.
                NativeAudio.pausePlayer(NativeAudio.player, 0f, 0u);
                NativeAudio.pausePlayer(NativeAudio.voicePlayer, 0f, 0u);
                NativeAudio.setPosition(NativeAudio.player, 0.0, false, false, false, false);
                NativeAudio.setPosition(NativeAudio.voicePlayer, 0.0, false, false, false, false);
                this.ReleaseAudio();
                if (NativeAudio.recorder != null)
                {
                    NativeAudio.stopRecorder(NativeAudio.recorder);
                }
                if (NativeAudio.voiceRecorder != null)
                {
                    NativeAudio.stopRecorder(NativeAudio.voiceRecorder);
                }
            }
        }

        public unsafe void TogglePlayback()
        {
            NativeAudio.togglePlayback(NativeAudio.player);
            NativeAudio.togglePlayback(NativeAudio.voicePlayer);
            // Both players are toggled, but the reported playing state comes from the main player
            // alone.
            NativeAudio.onPlayingChanged(NativeAudio.isPlaying(NativeAudio.player));
        }

        public unsafe void Pause()
        {
            NativeAudio.pausePlayer(NativeAudio.player, 0f, 0u);
            NativeAudio.pausePlayer(NativeAudio.voicePlayer, 0f, 0u);
            NativeAudio.onPlayingChanged(NativeAudio.isPlaying(NativeAudio.player));
        }

        /// <summary>
        /// The caller's outName pointer is passed straight to getDeviceName.
        /// </summary>
        public unsafe void GetAudioDeviceName(sbyte* outName, [MarshalAs(UnmanagedType.U1)] bool isOut)
        {
            NativeAudio.getDeviceName(NativeAudio.audioIO, outName, isOut);
        }

        public unsafe void SetAudioVolume(float fVol, [MarshalAs(UnmanagedType.U1)] bool isOut)
        {
            NativeAudio.setDeviceVolume(NativeAudio.audioIO, fVol, isOut);
        }

        public unsafe void GetAudioVolume(float* fVol, [MarshalAs(UnmanagedType.U1)] bool isOut)
        {
            // fVol is a caller-supplied pointer handed unchanged to getDeviceVolume.
            NativeAudio.getDeviceVolume(NativeAudio.audioIO, fVol, isOut);
        }

        public void SetLoop([MarshalAs(UnmanagedType.U1)] bool isLoop)
        {
            NativeAudio.loop = isLoop;
        }
    }
}
