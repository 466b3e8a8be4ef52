/*
 * Left and right text alignment helpers for a Picker: each validates its argument, writes Start or
 * End to HorizontalTextAlignment and hands back the same Picker for chaining. A null Picker throws
 * ArgumentNullException; one not implementing ITextAlignment throws ArgumentException before any
 * change.
 */
using System;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace CommunityToolkit.Maui.Markup.LeftToRight
{
    internal static class TextAlignmentExtensions_Picker
    {
        /// <summary>
        /// Aligns the text to the left side of a <see cref="ITextAlignment"/> instance.
        /// </summary>
        /// <param name="textAlignmentControl">The instance of <see cref="ITextAlignment"/> to operate on.</param>
        public static TAssignable TextLeft<TAssignable>(this TAssignable textAlignmentControl) where TAssignable : Picker
        {
            ArgumentNullException.ThrowIfNull(textAlignmentControl);

            // The type check follows the null check, so the two failures raise distinct exception
            // types.
            if (textAlignmentControl is not ITextAlignment)
            {
                throw new ArgumentException($"Element must implement {nameof(ITextAlignment)}", nameof(textAlignmentControl));
            }

            textAlignmentControl.HorizontalTextAlignment = TextAlignment.Start;
            return textAlignmentControl;
        }

        /// <summary>
        /// Aligns the text to the right side of a <see cref="ITextAlignment"/> instance.
        /// </summary>
        /// <param name="textAlignmentControl">The instance of <see cref="ITextAlignment"/> to operate on.</param>
        public static TAssignable TextRight<TAssignable>(this TAssignable textAlignmentControl) where TAssignable : Picker
        {
            ArgumentNullException.ThrowIfNull(textAlignmentControl);

            if (textAlignmentControl is not ITextAlignment)
            {
                throw new ArgumentException($"Element must implement {nameof(ITextAlignment)}", nameof(textAlignmentControl));
            }

            // End aligns the Picker's displayed text to the trailing edge, which is the right side
            // in left-to-right flow.
            textAlignmentControl.HorizontalTextAlignment = TextAlignment.End;
            return textAlignmentControl;
        }
    }
}
