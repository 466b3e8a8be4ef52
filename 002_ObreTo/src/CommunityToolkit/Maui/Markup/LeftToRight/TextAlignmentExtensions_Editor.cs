/*
 * Extension methods that set an Editor's horizontal text alignment to the leading or trailing edge
 * and return the same Editor, so they can be chained in fluent markup. Both reject a null control
 * with ArgumentNullException and a control lacking ITextAlignment with ArgumentException before
 * writing anything.
 */
using System;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace CommunityToolkit.Maui.Markup.LeftToRight
{
    internal static class TextAlignmentExtensions_Editor
    {
        /// <summary>
        /// Aligns the text to the left side of a <see cref="ITextAlignment"/> instance.
        /// </summary>
        /// <param name="textAlignmentControl">The instance of <see cref="ITextAlignment"/> to operate on.</param>
        public static TAssignable TextLeft<TAssignable>(this TAssignable textAlignmentControl) where TAssignable : Editor
        {
            ArgumentNullException.ThrowIfNull(textAlignmentControl);

            // Checked after the null test, so a null argument surfaces as ArgumentNullException
            // and never as this type error.
            if (textAlignmentControl is not ITextAlignment)
            {
                throw new ArgumentException($"Element must implement {nameof(ITextAlignment)}", nameof(textAlignmentControl));
            }

            // Start is the leading edge, which is the left side when the flow direction is left to
            // right.
            textAlignmentControl.HorizontalTextAlignment = TextAlignment.Start;
            return textAlignmentControl;
        }

        /// <summary>
        /// Aligns the text to the right side of a <see cref="ITextAlignment"/> instance.
        /// </summary>
        /// <param name="textAlignmentControl">The instance of <see cref="ITextAlignment"/> to operate on.</param>
        public static TAssignable TextRight<TAssignable>(this TAssignable textAlignmentControl) where TAssignable : Editor
        {
            ArgumentNullException.ThrowIfNull(textAlignmentControl);

            if (textAlignmentControl is not ITextAlignment)
            {
                throw new ArgumentException($"Element must implement {nameof(ITextAlignment)}", nameof(textAlignmentControl));
            }

            // End is the trailing edge, the right side under left-to-right flow.
            textAlignmentControl.HorizontalTextAlignment = TextAlignment.End;
            return textAlignmentControl;
        }
    }
}
