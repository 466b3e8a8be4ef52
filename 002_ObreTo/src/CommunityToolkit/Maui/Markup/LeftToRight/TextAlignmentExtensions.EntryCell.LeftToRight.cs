/*
 * Left-to-right counterpart for EntryCell: left and right line up directly with Start and End
 * because the leading edge is the left, and the cell is returned for chaining.
 */
using System;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace CommunityToolkit.Maui.Markup.LeftToRight;

static class TextAlignmentExtensions_EntryCell
{
	/// <summary>
	/// Left is the leading edge in left-to-right flow, so Start, the same value TextStart writes.
	/// </summary>
	public static TAssignable TextLeft<TAssignable>(this TAssignable textAlignmentControl) where TAssignable : EntryCell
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
	/// Right maps to End, the same value TextEnd writes; a null cell throws before the write.
	/// </summary>
	public static TAssignable TextRight<TAssignable>(this TAssignable textAlignmentControl) where TAssignable : EntryCell
	{
		ArgumentNullException.ThrowIfNull(textAlignmentControl);

		if (textAlignmentControl is not null)
		{
			textAlignmentControl.HorizontalTextAlignment = TextAlignment.End;
			return textAlignmentControl;
		}


		throw new ArgumentException($"Element must implement {nameof(ITextAlignment)}", nameof(textAlignmentControl));

	}
}
