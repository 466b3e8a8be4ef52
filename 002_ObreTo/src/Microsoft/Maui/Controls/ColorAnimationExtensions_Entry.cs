/*
 * Changes an Entry's TextColor gradually by committing one Animation on the Entry whose four
 * children each move a single color channel, red, green, blue or alpha, from its current value to
 * the target's. Each child rewrites its channel on the live TextColor at every tick, so together
 * they form the blended color. The returned task completes with true when the animation ends, or
 * false after an ArgumentException during setup, which is logged through Trace.
 */
using System;
using System.Threading.Tasks;
using CommunityToolkit.Maui.Core.Extensions;
using Microsoft.Maui.Graphics;

namespace Microsoft.Maui.Controls
{
    internal static class ColorAnimationExtensions_Entry
    {
        /// <summary>
        /// Animates the TextColor property of an element when running on Platforms where the property is supported
        /// </summary>
        /// <param name="element"><see cref="IView"/></param>
        /// <param name="color">The target text color of the element</param>
        /// <param name="rate">A suggested time in milliseconds to delay between calling a step callback in the animation engine. Note that you cannot guarantee the step method will be called at strictly these intervals</param>
        /// <param name="length">The time in milliseconds that animation should take from start to finish.</param>
        /// <param name="easing"> A function that transforms a value from 0.0 to 1.0 to an eased value which is then returned. Typical easings go above and below the 0-1 range to achieve effects.</param>
        public static Task<bool> TextColorTo(this Entry element, Color color, uint rate = 16, uint length = 250, Easing? easing = null)
        {
            ArgumentNullException.ThrowIfNull(element);
            ArgumentNullException.ThrowIfNull(color);


            if (element is not ITextStyle)
            {
                throw new ArgumentException($"Element must implement {nameof(ITextStyle)}", nameof(element));
            }

            // Guarantees a non-null TextColor for the helpers, which read its channels as start
            // values; an Entry without a color fades up from Transparent.
            element.TextColor ??= Colors.Transparent;

            var animationCompletionSource = new TaskCompletionSource<bool>();

            try
            {
                var animation = new Animation();
                animation.Add(0.0d, 1.0d, TextColorRedAnimation(element, color.Red));
                animation.Add(0.0d, 1.0d, TextColorGreenAnimation(element, color.Green));
                animation.Add(0.0d, 1.0d, TextColorBlueAnimation(element, color.Blue));
                animation.Add(0.0d, 1.0d, TextColorAlphaAnimation(element, color.Alpha));
                // The finish callback discards its arguments and completes the task with true;
                // rate and length are passed straight to Commit, so the defaults mean steps about
                // every 16 ms over 250 ms.
                animation.Commit(element, nameof(TextColorTo), rate, length, easing, (d, b) => animationCompletionSource.SetResult(true));
            }
            catch (ArgumentException ex)
            {
                // The ArgumentException is written to Trace and the task completes with false
                // rather than faulting; other exception types propagate.
                System.Diagnostics.Trace.WriteLine($"{ex.GetType().Name} thrown in {typeof(ColorAnimationExtensions_Entry).FullName}: {ex.Message}");
                animationCompletionSource.SetResult(false);
            }

            return animationCompletionSource.Task;
        }

        /// <summary>
        /// The start value is taken from TextColor now, at construction; later steps overwrite red
        /// on the current color through the toolkit's WithRed extension and keep the other
        /// channels.
        /// </summary>
        internal static Animation TextColorRedAnimation(Entry element, float targetRed) => new Animation(v => element.TextColor = element.TextColor.WithRed(v), element.TextColor.Red, targetRed);

        internal static Animation TextColorGreenAnimation(Entry element, float targetGreen) => new Animation(v => element.TextColor = element.TextColor.WithGreen(v), element.TextColor.Green, targetGreen);

        internal static Animation TextColorBlueAnimation(Entry element, float targetBlue) => new Animation(v => element.TextColor = element.TextColor.WithBlue(v), element.TextColor.Blue, targetBlue);

        internal static Animation TextColorAlphaAnimation(Entry element, float targetAlpha) => new Animation(v => element.TextColor = element.TextColor.WithAlpha((float)v), element.TextColor.Alpha, targetAlpha);
    }
}
