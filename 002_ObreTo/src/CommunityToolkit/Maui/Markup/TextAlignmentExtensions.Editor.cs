/*
 * Flow-relative text placement for Editor: three helpers pick Start, Center or End on
 * HorizontalTextAlignment, three pick top, middle or bottom on VerticalTextAlignment, and
 * TextCenter composes one of each. All of them change the passed Editor in place and return that
 * same object under the caller's generic type, so they chain freely; the last call for an axis
 * wins, so TextTop().TextBottom() leaves VerticalTextAlignment at End.
 */
using System;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace CommunityToolkit.Maui.Markup;

static class TextAlignmentExtensions_Editor
{
	/// <summary>
	/// A null editor throws ArgumentNullException before the property is touched, and the caller's
	/// type comes back unchanged.
	/// </summary>
	public static TAssignable TextStart<TAssignable>(this TAssignable textAlignmentControl) where TAssignable : Editor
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
	/// Center is the same whichever way the text reads.
	/// </summary>
	public static TAssignable TextCenterHorizontal<TAssignable>(this TAssignable textAlignmentControl) where TAssignable : Editor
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
	/// End is the trailing edge, which swaps sides when the reading direction does.
	/// </summary>
	public static TAssignable TextEnd<TAssignable>(this TAssignable textAlignmentControl) where TAssignable : Editor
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
	/// Top and bottom reuse the same enum: Start here is the top of the editor.
	/// </summary>
	public static TAssignable TextTop<TAssignable>(this TAssignable textAlignmentControl) where TAssignable : Editor
	{
		ArgumentNullException.ThrowIfNull(textAlignmentControl);

		if (textAlignmentControl is not null)
		{
			textAlignmentControl.VerticalTextAlignment = TextAlignment.Start;
			return textAlignmentControl;
		}


		throw new ArgumentException($"Element must implement {nameof(ITextAlignment)}", nameof(textAlignmentControl));

	}

	public static TAssignable TextCenterVertical<TAssignable>(this TAssignable textAlignmentControl) where TAssignable : Editor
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
	/// End on the vertical axis is the bottom.
	/// </summary>
	public static TAssignable TextBottom<TAssignable>(this TAssignable textAlignmentControl) where TAssignable : Editor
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
	/// Chains the two centring helpers, leaving Center on both axes and returning the same editor.
	/// </summary>
	public static TAssignable TextCenter<TAssignable>(this TAssignable textAlignmentControl) where TAssignable : Editor => textAlignmentControl.TextCenterHorizontal().TextCenterVertical();
}
