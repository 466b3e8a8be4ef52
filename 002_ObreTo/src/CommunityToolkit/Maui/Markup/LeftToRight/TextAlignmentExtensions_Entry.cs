/*
 * Chainable extensions that move an Entry's text to the start or end edge by setting
 * HorizontalTextAlignment, then return the Entry itself. Input is validated first: null throws
 * ArgumentNullException and a control without ITextAlignment throws ArgumentException, leaving the
 * property untouched.
 */
using System;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace CommunityToolkit.Maui.Markup.LeftToRight
{
    internal static class TextAlignmentExtensions_Entry
    {
        /// <summary>
        /// Aligns the text to the left side of a <see cref="ITextAlignment"/> instance.
        /// </summary>
        /// <param name="textAlignmentControl">The instance of <see cref="ITextAlignment"/> to operate on.</param>
        public static TAssignable TextLeft<TAssignable>(this TAssignable textAlignmentControl) where TAssignable : Entry
        {
            ArgumentNullException.ThrowIfNull(textAlignmentControl);

            if (textAlignmentControl is not ITextAlignment)
            {
                throw new ArgumentException($"Element must implement {nameof(ITextAlignment)}", nameof(textAlignmentControl));
            }

            // TextAlignment.Start puts the text at the leading edge, the left side under
            // left-to-right flow.
            textAlignmentControl.HorizontalTextAlignment = TextAlignment.Start;
            return textAlignmentControl;
        }

        /// <summary>
        /// Aligns the text to the right side of a <see cref="ITextAlignment"/> instance.
        /// </summary>
        /// <param name="textAlignmentControl">The instance of <see cref="ITextAlignment"/> to operate on.</param>
        public static TAssignable TextRight<TAssignable>(this TAssignable textAlignmentControl) where TAssignable : Entry
        {
            ArgumentNullException.ThrowIfNull(textAlignmentControl);

            if (textAlignmentControl is not ITextAlignment)
            {
                throw new ArgumentException($"Element must implement {nameof(ITextAlignment)}", nameof(textAlignmentControl));
            }

            // End is the trailing edge, the right side under left-to-right flow; returning the
            // same instance lets further markup calls follow.
            textAlignmentControl.HorizontalTextAlignment = TextAlignment.End;
            return textAlignmentControl;
        }
    }
}
