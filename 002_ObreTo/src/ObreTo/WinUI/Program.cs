/*
 * Replaces the generated entry point: it checks that the process can host XAML, sets up WinRT
 * interop, then starts WinUI with the App constructor run on the UI thread.
 */
using System;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;

namespace ObreTo.WinUI
{
    /// <summary>
    /// Program class
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// XamlCheckProcessRequirements
        /// </summary>
        [System.Runtime.InteropServices.DllImport("Microsoft.ui.xaml.dll")]
        private static extern void XamlCheckProcessRequirements();

        /// <summary>
        /// Main
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "Generated method.")]
        [global::System.Diagnostics.DebuggerNonUserCode()]
        [global::System.CodeDom.Compiler.GeneratedCode("Microsoft.UI.Xaml.Markup.Compiler", "1.0.0.0")]
        [STAThread]
        private static void Main(string[] args)
        {
            // This has to run before any XAML type is touched.
            XamlCheckProcessRequirements();
            WinRT.ComWrappersSupport.InitializeComWrappers();
            // Start runs this callback on the new UI thread and returns only when the app exits.
            Microsoft.UI.Xaml.Application.Start((p) => {
                var context = new DispatcherQueueSynchronizationContext(DispatcherQueue.GetForCurrentThread());
                // With this context in place, awaits in app code resume on the UI thread.
                System.Threading.SynchronizationContext.SetSynchronizationContext(context);
                new App();
            });
        }
    }
}
