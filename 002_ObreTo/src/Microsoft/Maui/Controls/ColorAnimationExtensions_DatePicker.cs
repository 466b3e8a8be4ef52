/*
 * Animates a DatePicker's TextColor from its current color to a target by running four channel
 * animations, for red, green, blue and alpha, as children of one Animation committed on the
 * DatePicker. Each child's start value is read from TextColor when it is built, and each tick
 * replaces only its own channel in whatever TextColor holds at that moment. The Task<bool> it
 * returns resolves true from the finish callback, or false when an ArgumentException is thrown
 * while the animation is set up.
 */
using System;
using System.Threading.Tasks;
using CommunityToolkit.Maui.Core.Extensions;
using Microsoft.Maui.Graphics;

namespace Microsoft.Maui.Controls
{
    internal static class ColorAnimationExtensions_DatePicker
    {
        /// <summary>
        /// Animates the TextColor property of an element when running on Platforms where the property is supported
        /// </summary>
        /// <param name="element"><see cref="IView"/></param>
        /// <param name="color">The target text color of the element</param>
        /// <param name="rate">A suggested time in milliseconds to delay between calling a step callback in the animation engine. Note that you cannot guarantee the step method will be called at strictly these intervals</param>
        /// <param name="length">The time in milliseconds that animation should take from start to finish.</param>
        /// <param name="easing"> A function that transforms a value from 0.0 to 1.0 to an eased value which is then returned. Typical easings go above and below the 0-1 range to achieve effects.</param>
        public static Task<bool> TextColorTo(this DatePicker element, Color color, uint rate = 16, uint length = 250, Easing? easing = null)
        {
            ArgumentNullException.ThrowIfNull(element);
            ArgumentNullException.ThrowIfNull(color);


            // Both null checks and this type check throw before TextColor is touched or any
            // animation starts.
            if (element is not ITextStyle)
            {
                throw new ArgumentException($"Element must implement {nameof(ITextStyle)}", nameof(element));
            }

            // The channel helpers dereference TextColor, so a DatePicker with no color starts from
            // Transparent, with all channels at 0.
            element.TextColor ??= Colors.Transparent;

            var animationCompletionSource = new TaskCompletionSource<bool>();

            try
            {
                var animation = new Animation();
                animation.Add(0.0d, 1.0d, TextColorRedAnimation(element, color.Red));
                animation.Add(0.0d, 1.0d, TextColorGreenAnimation(element, color.Green));
                animation.Add(0.0d, 1.0d, TextColorBlueAnimation(element, color.Blue));
                animation.Add(0.0d, 1.0d, TextColorAlphaAnimation(element, color.Alpha));
                // The finish callback ignores its arguments and always sets true. The defaults
                // request a step about every 16 ms over 250 ms, roughly 15 steps, though the
                // engine does not guarantee that spacing.
                animation.Commit(element, nameof(TextColorTo), rate, length, easing, (d, b) => animationCompletionSource.SetResult(true));
            }
            catch (ArgumentException ex)
            {
                System.Diagnostics.Trace.WriteLine($"{ex.GetType().Name} thrown in {typeof(ColorAnimationExtensions_DatePicker).FullName}: {ex.Message}");
                animationCompletionSource.SetResult(false);
            }

            return animationCompletionSource.Task;
        }

        /// <summary>
        /// The red start value is captured here, before Commit runs; each step keeps the other
        /// channels of the current color and sets red through the toolkit's WithRed extension.
        /// </summary>
        internal static Animation TextColorRedAnimation(DatePicker element, float targetRed) => new Animation(v => element.TextColor = element.TextColor.WithRed(v), element.TextColor.Red, targetRed);

        internal static Animation TextColorGreenAnimation(DatePicker element, float targetGreen) => new Animation(v => element.TextColor = element.TextColor.WithGreen(v), element.TextColor.Green, targetGreen);

        internal static Animation TextColorBlueAnimation(DatePicker element, float targetBlue) => new Animation(v => element.TextColor = element.TextColor.WithBlue(v), element.TextColor.Blue, targetBlue);

        internal static Animation TextColorAlphaAnimation(DatePicker element, float targetAlpha) => new Animation(v => element.TextColor = element.TextColor.WithAlpha((float)v), element.TextColor.Alpha, targetAlpha);
    }
}
