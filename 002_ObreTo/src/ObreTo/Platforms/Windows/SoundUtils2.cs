/*
 * Reads and changes the volume and mute state of one application's audio session on the default
 * multimedia output device through Core Audio COM interfaces. Each public call builds its own
 * device enumerator and finds the session by display name through GetVolumeObject, then works on
 * the ISimpleAudioVolume it returns, so calls share no state. Volumes cross this class as 0–100
 * percentages and are scaled to the 0.0–1.0 scalar that Core Audio uses.
 */
using System.Runtime.InteropServices;

namespace ObreTo.Platforms.Windows
{
    public class SoundUtils2
    {
        public static float? GetApplicationVolume(string name)
        {
            // Writes every session display name on the default output device to the console before
            // the lookup. The loop runs the iterator to its end, so the iterator's final COM
            // releases take place.
            foreach (var sessionName in EnumerateApplications())
            {
                Console.WriteLine(sessionName);
            }
            ISimpleAudioVolume? volume = GetVolumeObject(name);
            // No matching session gives 0 rather than null.
            if (volume == null)
                return 0;

            float level;
            volume.GetMasterVolume(out level);
            // Scalar to percent: 0.35 becomes 35.
            return level * 100;
        }

        public static void GetOutDevice()
        {
            IMMDeviceEnumerator deviceEnumerator = (IMMDeviceEnumerator)(new MMDeviceEnumerator());

            int deviceCount = 0;

            try
            {
                IMMDeviceCollection deviceCollection;
                // Only active render endpoints are enumerated, and any exception from these calls
                // is written to the console and not rethrown.
                deviceEnumerator.EnumAudioEndpoints(EDataFlow.eRender, DEVICE_STATE.ACTIVE, out deviceCollection);
                deviceCollection.GetCount(out deviceCount);
            }
            catch (COMException ex)
            {
                Console.WriteLine("COMException 발생: " + ex.Message);
            }
            catch (Exception ex)
            {
                Console.WriteLine("예외 발생: " + ex.Message);
            }
        }
        void EnumerateDevices(IMMDeviceEnumerator deviceEnumerator, EDataFlow dataFlow)
        {
            deviceEnumerator.EnumAudioEndpoints(dataFlow, DEVICE_STATE.ACTIVE, out IMMDeviceCollection deviceCollection);
            deviceCollection.GetCount(out int count);
            Console.WriteLine(dataFlow == EDataFlow.eRender ? "Output Devices:" : "Input Devices:");

            for (int i = 0; i < count; i++)
            {
                deviceCollection.Item(i, out IMMDevice device);
            }
        }
        public static bool? GetApplicationMute(string name)
        {
            ISimpleAudioVolume? volume = GetVolumeObject(name);
            // Null tells a missing session apart from an unmuted one.
            if (volume == null)
                return null;

            bool mute;
            volume.GetMute(out mute);
            return mute;
        }

        public static void SetApplicationVolume(string name, float level)
        {
            ISimpleAudioVolume? volume = GetVolumeObject(name);
            // An unknown name returns without changing anything.
            if (volume == null)
                return;

            Guid empty = Guid.Empty;
            // Percent to scalar: 50 becomes 0.5.
            volume.SetMasterVolume(level / 100, ref empty);
        }

        public static void SetApplicationMute(string name, bool mute)
        {
            ISimpleAudioVolume? volume = GetVolumeObject(name);
            if (volume == null)
                return;

            Guid empty = Guid.Empty;
            volume.SetMute(mute, ref empty);
        }

        /// <summary>
        /// As an iterator, it creates its COM objects on the first MoveNext and releases each
        /// session control only when the caller asks for the next name. The four shared objects are
        /// released only if the caller enumerates to the end.
        /// </summary>
        public static IEnumerable<string> EnumerateApplications()
        {
            IMMDeviceEnumerator deviceEnumerator = (IMMDeviceEnumerator)(new MMDeviceEnumerator());

            IMMDevice speakers;
            deviceEnumerator.GetDefaultAudioEndpoint(EDataFlow.eRender, ERole.eMultimedia, out speakers);

            Guid IID_IAudioSessionManager2 = typeof(IAudioSessionManager2).GUID;
            object o;
            speakers.Activate(ref IID_IAudioSessionManager2, 0, IntPtr.Zero, out o);
            IAudioSessionManager2 mgr = (IAudioSessionManager2)o;

            IAudioSessionEnumerator sessionEnumerator;
            mgr.GetSessionEnumerator(out sessionEnumerator);
            int count;
            sessionEnumerator.GetCount(out count);

            for (int i = 0; i < count; i++)
            {
                IAudioSessionControl2? ctl;
                sessionEnumerator.GetSession(i, out ctl);
                string dn;
                ctl.GetDisplayName(out dn);
                yield return dn;
                Marshal.ReleaseComObject(ctl);
                ctl = null;

            }
            Marshal.ReleaseComObject(sessionEnumerator);
            Marshal.ReleaseComObject(mgr);
            Marshal.ReleaseComObject(speakers);
            Marshal.ReleaseComObject(deviceEnumerator);
        }

        /// <summary>
        /// Opens the default render endpoint in the multimedia role and activates its session
        /// manager. It returns the first session whose display name equals name, ignoring case, or
        /// null if there is none.
        /// </summary>
        private static ISimpleAudioVolume GetVolumeObject(string name)
        {
            // get the speakers (1st render + multimedia) device
            IMMDeviceEnumerator deviceEnumerator = (IMMDeviceEnumerator)(new MMDeviceEnumerator());
            IMMDevice speakers;
            deviceEnumerator.GetDefaultAudioEndpoint(EDataFlow.eRender, ERole.eMultimedia, out speakers);

            // activate the session manager. we need the enumerator
            Guid IID_IAudioSessionManager2 = typeof(IAudioSessionManager2).GUID;
            object o;
            speakers.Activate(ref IID_IAudioSessionManager2, 0, IntPtr.Zero, out o);
            IAudioSessionManager2 mgr = (IAudioSessionManager2)o;

            // enumerate sessions for on this device
            IAudioSessionEnumerator sessionEnumerator;
            mgr.GetSessionEnumerator(out sessionEnumerator);
            int count;
            sessionEnumerator.GetCount(out count);

            // search for an audio session with the required name
            ISimpleAudioVolume? volumeControl = null;
            for (int i = 0; i < count; i++)
            {
                IAudioSessionControl2? ctl = null;
                sessionEnumerator.GetSession(i, out ctl);

                string dn;
                ctl.GetDisplayName(out dn);
                // Ordinal, case-insensitive comparison; the first match ends the search.
                if (string.Compare(name, dn, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    // The matching control is cast to ISimpleAudioVolume on the same COM object
                    // and is not released, since the caller uses it. Controls that don't match are
                    // released below.
                    volumeControl = ctl as ISimpleAudioVolume;
                    break;
                }
                Marshal.ReleaseComObject(ctl);
            }
            // These four objects are released whether or not a match was found.
            Marshal.ReleaseComObject(sessionEnumerator);
            Marshal.ReleaseComObject(mgr);
            Marshal.ReleaseComObject(speakers);
            Marshal.ReleaseComObject(deviceEnumerator);
            return volumeControl;
        }
    }
}
