/*
 * Text placement helpers for Label in flow-relative terms. Across the label, Start and End track
 * the reading direction, not a fixed side; down the label, the same enum values mean top and
 * bottom. Every helper throws on a null label, sets exactly one of HorizontalTextAlignment or
 * VerticalTextAlignment and returns the label itself under its generic type, so
 * label.TextEnd().TextCenterVertical() yields a label aligned to the trailing edge and centred
 * vertically.
 */
using System;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace CommunityToolkit.Maui.Markup;

static class TextAlignmentExtensions_Label
{
	/// <summary>
	/// Leading-edge alignment; the returned object is the same label, not a copy.
	/// </summary>
	public static TAssignable TextStart<TAssignable>(this TAssignable textAlignmentControl) where TAssignable : Label
	{
		ArgumentNullException.ThrowIfNull(textAlignmentControl);

		if (textAlignmentControl is not null)
		{
			textAlignmentControl.HorizontalTextAlignment = TextAlignment.Start;
			return textAlignmentControl;
		}


		throw new ArgumentException($"Element must implement {nameof(ITextAlignment)}", nameof(textAlignmentControl));

	}

	/// <summary>
	/// Center does not depend on the reading direction.
	/// </summary>
	public static TAssignable TextCenterHorizontal<TAssignable>(this TAssignable textAlignmentControl) where TAssignable : Label
	{
		ArgumentNullException.ThrowIfNull(textAlignmentControl);

		if (textAlignmentControl is not null)
		{
			textAlignmentControl.HorizontalTextAlignment = TextAlignment.Center;
			return textAlignmentControl;
		}


		throw new ArgumentException($"Element must implement {nameof(ITextAlignment)}", nameof(textAlignmentControl));

	}

	/// <summary>
	/// Trailing edge: the right for left-to-right text, the left for right-to-left text.
	/// </summary>
	public static TAssignable TextEnd<TAssignable>(this TAssignable textAlignmentControl) where TAssignable : Label
	{
		ArgumentNullException.ThrowIfNull(textAlignmentControl);

		if (textAlignmentControl is not null)
		{
			textAlignmentControl.HorizontalTextAlignment = TextAlignment.End;
			return textAlignmentControl;
		}


		throw new ArgumentException($"Element must implement {nameof(ITextAlignment)}", nameof(textAlignmentControl));

	}

	/// <summary>
	/// Vertical Start is the top of the label's area.
	/// </summary>
	public static TAssignable TextTop<TAssignable>(this TAssignable textAlignmentControl) where TAssignable : Label
	{
		ArgumentNullException.ThrowIfNull(textAlignmentControl);

		if (textAlignmentControl is not null)
		{
			textAlignmentControl.VerticalTextAlignment = TextAlignment.Start;
			return textAlignmentControl;
		}


		throw new ArgumentException($"Element must implement {nameof(ITextAlignment)}", nameof(textAlignmentControl));

	}

	public static TAssignable TextCenterVertical<TAssignable>(this TAssignable textAlignmentControl) where TAssignable : Label
	{
		ArgumentNullException.ThrowIfNull(textAlignmentControl);

		if (textAlignmentControl is not null)
		{
			textAlignmentControl.VerticalTextAlignment = TextAlignment.Center;
			return textAlignmentControl;
		}


		throw new ArgumentException($"Element must implement {nameof(ITextAlignment)}", nameof(textAlignmentControl));

	}

	/// <summary>
	/// Vertical End places text at the bottom.
	/// </summary>
	public static TAssignable TextBottom<TAssignable>(this TAssignable textAlignmentControl) where TAssignable : Label
	{
		ArgumentNullException.ThrowIfNull(textAlignmentControl);

		if (textAlignmentControl is not null)
		{
			textAlignmentControl.VerticalTextAlignment = TextAlignment.End;
			return textAlignmentControl;
		}


		throw new ArgumentException($"Element must implement {nameof(ITextAlignment)}", nameof(textAlignmentControl));

	}

	/// <summary>
	/// Both centring helpers in turn; the result has Center on each axis, whatever was set before.
	/// </summary>
	public static TAssignable TextCenter<TAssignable>(this TAssignable textAlignmentControl) where TAssignable : Label => textAlignmentControl.TextCenterHorizontal().TextCenterVertical();
}
