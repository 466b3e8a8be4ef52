/*
 * Fades a Button's text color toward a target color by committing one parent Animation made of
 * four children, one each for the red, green, blue and alpha channels. Each child captures its
 * channel's start value when it is built and, on every tick, rewrites only that channel of the
 * current TextColor, so the four writes blend into one color. The returned task reports true when
 * the animation finishes, or false if setting it up throws ArgumentException.
 */
using System;
using System.Threading.Tasks;
using CommunityToolkit.Maui.Core.Extensions;
using Microsoft.Maui.Graphics;

namespace Microsoft.Maui.Controls
{
    internal static class ColorAnimationExtensions_Button
    {
        /// <summary>
        /// Animates the TextColor property of an element when running on Platforms where the property is supported
        /// </summary>
        /// <param name="element"><see cref="IView"/></param>
        /// <param name="color">The target text color of the element</param>
        /// <param name="rate">A suggested time in milliseconds to delay between calling a step callback in the animation engine. Note that you cannot guarantee the step method will be called at strictly these intervals</param>
        /// <param name="length">The time in milliseconds that animation should take from start to finish.</param>
        /// <param name="easing"> A function that transforms a value from 0.0 to 1.0 to an eased value which is then returned. Typical easings go above and below the 0-1 range to achieve effects.</param>
        public static Task<bool> TextColorTo(this Button element, Color color, uint rate = 16, uint length = 250, Easing? easing = null)
        {
            ArgumentNullException.ThrowIfNull(element);
            ArgumentNullException.ThrowIfNull(color);


            if (element is not ITextStyle)
            {
                throw new ArgumentException($"Element must implement {nameof(ITextStyle)}", nameof(element));
            }

            // The channel helpers read TextColor for their start values, so a null color is first
            // replaced with Transparent; such a Button fades in from all channels at 0.
            element.TextColor ??= Colors.Transparent;

            var animationCompletionSource = new TaskCompletionSource<bool>();

            try
            {
                var animation = new Animation();
                // Every child spans the parent's full 0.0 to 1.0 range, so the channels move
                // together. With linear easing, Transparent to opaque red (1,0,0,1) is at red 0.5
                // and alpha 0.5 halfway through.
                animation.Add(0.0d, 1.0d, TextColorRedAnimation(element, color.Red));
                animation.Add(0.0d, 1.0d, TextColorGreenAnimation(element, color.Green));
                animation.Add(0.0d, 1.0d, TextColorBlueAnimation(element, color.Blue));
                animation.Add(0.0d, 1.0d, TextColorAlphaAnimation(element, color.Alpha));
                animation.Commit(element, nameof(TextColorTo), rate, length, easing, (d, b) => animationCompletionSource.SetResult(true));
            }
            catch (ArgumentException ex)
            {
                // Only ArgumentException is caught, logged through Trace and turned into false;
                // other exceptions reach the caller.
                System.Diagnostics.Trace.WriteLine($"{ex.GetType().Name} thrown in {typeof(ColorAnimationExtensions_Button).FullName}: {ex.Message}");
                animationCompletionSource.SetResult(false);
            }

            return animationCompletionSource.Task;
        }

        internal static Animation TextColorRedAnimation(Button element, float targetRed) => new Animation(v => element.TextColor = element.TextColor.WithRed(v), element.TextColor.Red, targetRed);

        internal static Animation TextColorGreenAnimation(Button element, float targetGreen) => new Animation(v => element.TextColor = element.TextColor.WithGreen(v), element.TextColor.Green, targetGreen);

        internal static Animation TextColorBlueAnimation(Button element, float targetBlue) => new Animation(v => element.TextColor = element.TextColor.WithBlue(v), element.TextColor.Blue, targetBlue);

        /// <summary>
        /// The alpha step uses Color.WithAlpha, which takes a float, so the animation's double
        /// value is cast.
        /// </summary>
        internal static Animation TextColorAlphaAnimation(Button element, float targetAlpha) => new Animation(v => element.TextColor = element.TextColor.WithAlpha((float)v), element.TextColor.Alpha, targetAlpha);
    }
}
