/*
 * Fades an Editor's text color to a target by splitting the change into red, green, blue and alpha
 * child animations committed together on the Editor. The children share no state except the
 * Editor's TextColor: each reads it on every tick and writes it back with only its own channel
 * changed. A Task<bool> is returned at once and completes with true when the animation finishes,
 * or with false if an ArgumentException is thrown during setup.
 */
using System;
using System.Threading.Tasks;
using CommunityToolkit.Maui.Core.Extensions;
using Microsoft.Maui.Graphics;

namespace Microsoft.Maui.Controls
{
    internal static class ColorAnimationExtensions_Editor
    {
        /// <summary>
        /// Animates the TextColor property of an element when running on Platforms where the property is supported
        /// </summary>
        /// <param name="element"><see cref="IView"/></param>
        /// <param name="color">The target text color of the element</param>
        /// <param name="rate">A suggested time in milliseconds to delay between calling a step callback in the animation engine. Note that you cannot guarantee the step method will be called at strictly these intervals</param>
        /// <param name="length">The time in milliseconds that animation should take from start to finish.</param>
        /// <param name="easing"> A function that transforms a value from 0.0 to 1.0 to an eased value which is then returned. Typical easings go above and below the 0-1 range to achieve effects.</param>
        public static Task<bool> TextColorTo(this Editor element, Color color, uint rate = 16, uint length = 250, Easing? easing = null)
        {
            ArgumentNullException.ThrowIfNull(element);
            ArgumentNullException.ThrowIfNull(color);


            if (element is not ITextStyle)
            {
                throw new ArgumentException($"Element must implement {nameof(ITextStyle)}", nameof(element));
            }

            // This must run before the channel helpers are called, because they read TextColor
            // both for the start value and in every step; a missing color becomes Transparent.
            element.TextColor ??= Colors.Transparent;

            var animationCompletionSource = new TaskCompletionSource<bool>();

            try
            {
                var animation = new Animation();
                // Each child covers the whole 0.0 to 1.0 span of the parent, so all channels
                // change at once. Example with linear easing: from Transparent (0,0,0,0) to white
                // (1,1,1,1), the Editor's text is (0.5,0.5,0.5,0.5) halfway through.
                animation.Add(0.0d, 1.0d, TextColorRedAnimation(element, color.Red));
                animation.Add(0.0d, 1.0d, TextColorGreenAnimation(element, color.Green));
                animation.Add(0.0d, 1.0d, TextColorBlueAnimation(element, color.Blue));
                animation.Add(0.0d, 1.0d, TextColorAlphaAnimation(element, color.Alpha));
                animation.Commit(element, nameof(TextColorTo), rate, length, easing, (d, b) => animationCompletionSource.SetResult(true));
            }
            catch (ArgumentException ex)
            {
                // Only ArgumentException is converted into a false result after logging through
                // Trace; other exceptions propagate.
                System.Diagnostics.Trace.WriteLine($"{ex.GetType().Name} thrown in {typeof(ColorAnimationExtensions_Editor).FullName}: {ex.Message}");
                animationCompletionSource.SetResult(false);
            }

            return animationCompletionSource.Task;
        }

        internal static Animation TextColorRedAnimation(Editor element, float targetRed) => new Animation(v => element.TextColor = element.TextColor.WithRed(v), element.TextColor.Red, targetRed);

        internal static Animation TextColorGreenAnimation(Editor element, float targetGreen) => new Animation(v => element.TextColor = element.TextColor.WithGreen(v), element.TextColor.Green, targetGreen);

        internal static Animation TextColorBlueAnimation(Editor element, float targetBlue) => new Animation(v => element.TextColor = element.TextColor.WithBlue(v), element.TextColor.Blue, targetBlue);

        /// <summary>
        /// Color.WithAlpha takes a float, unlike the double-based channel setters above, hence the
        /// cast.
        /// </summary>
        internal static Animation TextColorAlphaAnimation(Editor element, float targetAlpha) => new Animation(v => element.TextColor = element.TextColor.WithAlpha((float)v), element.TextColor.Alpha, targetAlpha);
    }
}
