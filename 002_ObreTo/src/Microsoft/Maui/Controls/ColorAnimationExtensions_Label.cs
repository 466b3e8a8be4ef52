/*
 * Fades a Label's text color by driving four child animations, one per red, green, blue and alpha
 * channel, under a single Animation committed on the Label. Each child captures its starting
 * channel value when built and, on every tick, reads the Label's current TextColor and writes back
 * only its own channel, so the four updates combine into one color. The returned task is completed
 * with true by the finish callback, or with false when setup throws ArgumentException.
 */
using System;
using System.Threading.Tasks;
using CommunityToolkit.Maui.Core.Extensions;
using Microsoft.Maui.Graphics;

namespace Microsoft.Maui.Controls
{
    internal static class ColorAnimationExtensions_Label
    {
        /// <summary>
        /// Animates the TextColor property of an element when running on Platforms where the property is supported
        /// </summary>
        /// <param name="element"><see cref="IView"/></param>
        /// <param name="color">The target text color of the label</param>
        /// <param name="rate">A suggested time in milliseconds to delay between calling a step callback in the animation engine. Note that you cannot guarantee the step method will be called at strictly these intervals</param>
        /// <param name="length">The time in milliseconds that animation should take from start to finish.</param>
        /// <param name="easing"> A function that transforms a value from 0.0 to 1.0 to an eased value which is then returned. Typical easings go above and below the 0-1 range to achieve effects.</param>
        public static Task<bool> TextColorTo(this Label element, Color color, uint rate = 16, uint length = 250, Easing? easing = null)
        {
            ArgumentNullException.ThrowIfNull(element);
            ArgumentNullException.ThrowIfNull(color);


            if (element is not ITextStyle)
            {
                throw new ArgumentException($"Element must implement {nameof(ITextStyle)}", nameof(element));
            }

            // The helpers below read TextColor channels immediately, so a null color is replaced
            // with Transparent; the label then fades in from fully clear.
            element.TextColor ??= Colors.Transparent;

            var animationCompletionSource = new TaskCompletionSource<bool>();

            try
            {
                var animation = new Animation();
                // All four children run over the parent's full 0.0 to 1.0 range. Example with
                // linear easing: from black (0,0,0,1) to blue (0,0,1,1), a quarter of the way
                // through blue is 0.25 and alpha stays 1.
                animation.Add(0.0d, 1.0d, TextColorRedAnimation(element, color.Red));
                animation.Add(0.0d, 1.0d, TextColorGreenAnimation(element, color.Green));
                animation.Add(0.0d, 1.0d, TextColorBlueAnimation(element, color.Blue));
                animation.Add(0.0d, 1.0d, TextColorAlphaAnimation(element, color.Alpha));
                animation.Commit(element, nameof(TextColorTo), rate, length, easing, (d, b) => animationCompletionSource.SetResult(true));
            }
            catch (ArgumentException ex)
            {
                // Only ArgumentException is logged and mapped to false; any other exception
                // escapes to the caller.
                System.Diagnostics.Trace.WriteLine($"{ex.GetType().Name} thrown in {typeof(ColorAnimationExtensions_Label).FullName}: {ex.Message}");
                animationCompletionSource.SetResult(false);
            }

            return animationCompletionSource.Task;
        }

        internal static Animation TextColorRedAnimation(Label element, float targetRed) => new Animation(v => element.TextColor = element.TextColor.WithRed(v), element.TextColor.Red, targetRed);

        internal static Animation TextColorGreenAnimation(Label element, float targetGreen) => new Animation(v => element.TextColor = element.TextColor.WithGreen(v), element.TextColor.Green, targetGreen);

        internal static Animation TextColorBlueAnimation(Label element, float targetBlue) => new Animation(v => element.TextColor = element.TextColor.WithBlue(v), element.TextColor.Blue, targetBlue);

        /// <summary>
        /// WithAlpha on Color takes a float, so the animation's double step value is cast before
        /// use.
        /// </summary>
        internal static Animation TextColorAlphaAnimation(Label element, float targetAlpha) => new Animation(v => element.TextColor = element.TextColor.WithAlpha((float)v), element.TextColor.Alpha, targetAlpha);
    }
}
