/*
 * Gives Picker the same right-to-left left and right helpers: each turns the physical side into
 * Start or End on HorizontalTextAlignment and returns the picker it was given.
 */
using System;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace CommunityToolkit.Maui.Markup.RightToLeft;

static class TextAlignmentExtensions_Picker
{
	/// <summary>
	/// Left is the trailing side when text runs right to left, so this sets End; a null picker
	/// throws first.
	/// </summary>
	public static TAssignable TextLeft<TAssignable>(this TAssignable textAlignmentControl) where TAssignable : Picker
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
	/// Right becomes Start; a null picker throws ArgumentNullException before the write.
	/// </summary>
	public static TAssignable TextRight<TAssignable>(this TAssignable textAlignmentControl) where TAssignable : Picker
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
