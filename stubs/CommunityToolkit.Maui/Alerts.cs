// Stand-in for CommunityToolkit.Maui's Toast, Snackbar, ToastDuration and SnackbarOptions: showing
// an alert prints its text to the console with a "[toast]" prefix.
using CommunityToolkit.Maui.Core;

namespace CommunityToolkit.Maui.Core
{
    public enum ToastDuration
    {
        Short,
        Long
    }

    public class SnackbarOptions
    {
        public Color BackgroundColor { get; set; }
        public Color TextColor { get; set; }
        public Color ActionButtonTextColor { get; set; }
        public CornerRadius CornerRadius { get; set; }
        public Microsoft.Maui.Font Font { get; set; }
        public Microsoft.Maui.Font ActionButtonFont { get; set; }
        public double CharacterSpacing { get; set; }
    }
}

namespace CommunityToolkit.Maui.Alerts
{
    public class Toast
    {
        string text;

        /// <summary>
        /// Ignores duration and text size, which the toolkit's Toast applies.
        /// </summary>
        public static Toast Make(string message, ToastDuration duration = ToastDuration.Short, double textSize = 14) => new Toast { text = message };

        public Task Show(CancellationToken token = default)
        {
            token.ThrowIfCancellationRequested();
            Console.WriteLine("[toast] " + text);
            return Task.CompletedTask;
        }
    }

    public class Snackbar
    {
        string text;

        /// <summary>
        /// The action never runs here, whereas the toolkit's Snackbar calls it when its button is
        /// tapped.
        /// </summary>
        public static Snackbar Make(string message, Action action = null, string actionButtonText = "OK", TimeSpan? duration = null, SnackbarOptions visualOptions = null) =>
            new Snackbar { text = message + " [" + actionButtonText + "]" };

        public Task Show(CancellationToken token = default)
        {
            token.ThrowIfCancellationRequested();
            Console.WriteLine("[toast] " + text);
            return Task.CompletedTask;
        }
    }
}
