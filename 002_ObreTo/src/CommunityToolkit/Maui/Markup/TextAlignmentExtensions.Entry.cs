/*
 * Sets where text sits in an Entry using TextAlignment values: HorizontalTextAlignment takes
 * Start, Center or End along the reading direction, and VerticalTextAlignment takes them as top,
 * middle and bottom. Each helper checks the entry for null, writes a single property and returns
 * the entry as its own TAssignable type so further markup calls chain; helpers on different axes
 * combine, and TextCenter is the two centring calls in sequence.
 */
using System;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace CommunityToolkit.Maui.Markup;

static class TextAlignmentExtensions_Entry
{
	/// <summary>
	/// Sets the leading edge; null input throws ArgumentNullException first.
	/// </summary>
	public static TAssignable TextStart<TAssignable>(this TAssignable textAlignmentControl) where TAssignable : Entry
	{
		ArgumentNullException.ThrowIfNull(textAlignmentControl);

		if (textAlignmentControl is not null)
		{
			textAlignmentControl.HorizontalTextAlignment = TextAlignment.Start;
			return textAlignmentControl;
		}


		throw new ArgumentException($"Element must implement {nameof(ITextAlignment)}", nameof(textAlignmentControl));

	}

	public static TAssignable TextCenterHorizontal<TAssignable>(this TAssignable textAlignmentControl) where TAssignable : Entry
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
	/// Sets the trailing edge, the right in left-to-right flow and the left in right-to-left flow.
	/// </summary>
	public static TAssignable TextEnd<TAssignable>(this TAssignable textAlignmentControl) where TAssignable : Entry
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
	/// TextTop, TextCenterVertical and TextBottom write Start, Center and End to
	/// VerticalTextAlignment, leaving the horizontal setting as it was.
	/// </summary>
	public static TAssignable TextTop<TAssignable>(this TAssignable textAlignmentControl) where TAssignable : Entry
	{
		ArgumentNullException.ThrowIfNull(textAlignmentControl);

		if (textAlignmentControl is not null)
		{
			textAlignmentControl.VerticalTextAlignment = TextAlignment.Start;
			return textAlignmentControl;
		}


		throw new ArgumentException($"Element must implement {nameof(ITextAlignment)}", nameof(textAlignmentControl));

	}

	public static TAssignable TextCenterVertical<TAssignable>(this TAssignable textAlignmentControl) where TAssignable : Entry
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
	/// Vertical End, the bottom of the entry.
	/// </summary>
	public static TAssignable TextBottom<TAssignable>(this TAssignable textAlignmentControl) where TAssignable : Entry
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
	/// Horizontal first, then vertical, on one entry; an entry earlier set by TextStart ends with
	/// horizontal Center after this call.
	/// </summary>
	public static TAssignable TextCenter<TAssignable>(this TAssignable textAlignmentControl) where TAssignable : Entry => textAlignmentControl.TextCenterHorizontal().TextCenterVertical();
}
