/*
 * Right-to-left left and right helpers for SearchBar, writing only the horizontal alignment and
 * returning the same search bar as the caller's own subclass type, so chains keep going.
 */
using System;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace CommunityToolkit.Maui.Markup.RightToLeft;

static class TextAlignmentExtensions_SearchBar
{
	/// <summary>
	/// Left sits at the trailing end when text runs right to left, so this sets End.
	/// </summary>
	public static TAssignable TextLeft<TAssignable>(this TAssignable textAlignmentControl) where TAssignable : SearchBar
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
	/// Right is where right-to-left text begins, so this sets Start.
	/// </summary>
	public static TAssignable TextRight<TAssignable>(this TAssignable textAlignmentControl) where TAssignable : SearchBar
	{
		ArgumentNullException.ThrowIfNull(textAlignmentControl);

		if (textAlignmentControl is not null)
		{
			textAlignmentControl.HorizontalTextAlignment = TextAlignment.Start;
			return textAlignmentControl;
		}


		throw new ArgumentException($"Element must implement {nameof(ITextAlignment)}", nameof(textAlignmentControl));

	}
}
