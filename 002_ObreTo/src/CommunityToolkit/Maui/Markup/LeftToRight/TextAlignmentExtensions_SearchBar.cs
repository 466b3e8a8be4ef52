/*
 * Fluent helpers that align a SearchBar's text to the start or end edge through
 * HorizontalTextAlignment and return the same SearchBar. Each throws ArgumentNullException for
 * null and ArgumentException for a control lacking ITextAlignment, so invalid input never reaches
 * the property setter.
 */
using System;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace CommunityToolkit.Maui.Markup.LeftToRight
{
    internal static class TextAlignmentExtensions_SearchBar
    {
        /// <summary>
        /// Aligns the text to the left side of a <see cref="ITextAlignment"/> instance.
        /// </summary>
        /// <param name="textAlignmentControl">The instance of <see cref="ITextAlignment"/> to operate on.</param>
        public static TAssignable TextLeft<TAssignable>(this TAssignable textAlignmentControl) where TAssignable : SearchBar
        {
            ArgumentNullException.ThrowIfNull(textAlignmentControl);

            if (textAlignmentControl is not ITextAlignment)
            {
                throw new ArgumentException($"Element must implement {nameof(ITextAlignment)}", nameof(textAlignmentControl));
            }

            // Start is the leading edge, the left side for left-to-right flow.
            textAlignmentControl.HorizontalTextAlignment = TextAlignment.Start;
            return textAlignmentControl;
        }

        /// <summary>
        /// Aligns the text to the right side of a <see cref="ITextAlignment"/> instance.
        /// </summary>
        /// <param name="textAlignmentControl">The instance of <see cref="ITextAlignment"/> to operate on.</param>
        public static TAssignable TextRight<TAssignable>(this TAssignable textAlignmentControl) where TAssignable : SearchBar
        {
            // Same validation order as TextLeft: null first, then the ITextAlignment check.
            ArgumentNullException.ThrowIfNull(textAlignmentControl);

            if (textAlignmentControl is not ITextAlignment)
            {
                throw new ArgumentException($"Element must implement {nameof(ITextAlignment)}", nameof(textAlignmentControl));
            }

            // End is the trailing edge, on the right for left-to-right flow.
            textAlignmentControl.HorizontalTextAlignment = TextAlignment.End;
            return textAlignmentControl;
        }
    }
}
