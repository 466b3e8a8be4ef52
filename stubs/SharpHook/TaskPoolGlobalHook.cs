// Stand-in for SharpHook's global keyboard hook: the event shape the app names; the stand-in hook sees no keys.
using System;

namespace SharpHook
{
    public class TaskPoolGlobalHook
    {
#pragma warning disable CS0067 // never raised: there is no system-wide keyboard to listen to
        public event EventHandler<KeyboardHookEventArgs> KeyPressed;
#pragma warning restore CS0067
    }

    public class KeyboardHookEventArgs : EventArgs
    {
    }
}
