/*
 * Lets right-to-left layout code ask for left or right text in an Editor, turning each into the
 * matching start-or-end alignment and returning the same control so calls can chain.
 */
using System;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace CommunityToolkit.Maui.Markup.RightToLeft;

static class TextAlignmentExtensions_Editor
{
	/// <summary>
	/// In right-to-left flow the leading edge is the right, so left maps to End; a null editor
	/// throws ArgumentNullException before anything is set.
	/// </summary>
	public static TAssignable TextLeft<TAssignable>(this TAssignable textAlignmentControl) where TAssignable : Editor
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
	/// Right is the leading edge, hence Start; the vertical alignment is not touched.
	/// </summary>
	public static TAssignable TextRight<TAssignable>(this TAssignable textAlignmentControl) where TAssignable : Editor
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
