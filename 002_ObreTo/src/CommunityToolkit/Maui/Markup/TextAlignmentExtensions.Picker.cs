/*
 * Alignment helpers for Picker covering both axes. HorizontalTextAlignment gets Start, Center or
 * End, where Start and End follow the reading direction; VerticalTextAlignment gets the same
 * values read as top, middle and bottom. Each helper checks for null, changes the picker in place
 * and returns it as the caller's TAssignable so chains stay typed, and TextCenter composes the two
 * centring helpers.
 */
using System;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace CommunityToolkit.Maui.Markup;

static class TextAlignmentExtensions_Picker
{
	/// <summary>
	/// Null throws ArgumentNullException; otherwise the leading edge is set and the picker
	/// returned.
	/// </summary>
	public static TAssignable TextStart<TAssignable>(this TAssignable textAlignmentControl) where TAssignable : Picker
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
	/// Center reads the same in either direction.
	/// </summary>
	public static TAssignable TextCenterHorizontal<TAssignable>(this TAssignable textAlignmentControl) where TAssignable : Picker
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
	/// Trailing edge; the right-to-left TextLeft helper for Picker sets this same End value.
	/// </summary>
	public static TAssignable TextEnd<TAssignable>(this TAssignable textAlignmentControl) where TAssignable : Picker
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
	/// Vertical Start puts the text at the top of the picker.
	/// </summary>
	public static TAssignable TextTop<TAssignable>(this TAssignable textAlignmentControl) where TAssignable : Picker
	{
		ArgumentNullException.ThrowIfNull(textAlignmentControl);

		if (textAlignmentControl is not null)
		{
			textAlignmentControl.VerticalTextAlignment = TextAlignment.Start;
			return textAlignmentControl;
		}


		throw new ArgumentException($"Element must implement {nameof(ITextAlignment)}", nameof(textAlignmentControl));

	}

	public static TAssignable TextCenterVertical<TAssignable>(this TAssignable textAlignmentControl) where TAssignable : Picker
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
	/// Vertical End puts it at the bottom.
	/// </summary>
	public static TAssignable TextBottom<TAssignable>(this TAssignable textAlignmentControl) where TAssignable : Picker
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
	/// Calls TextCenterHorizontal and then TextCenterVertical on the same picker; a null picker
	/// fails in the first call before either property changes.
	/// </summary>
	public static TAssignable TextCenter<TAssignable>(this TAssignable textAlignmentControl) where TAssignable : Picker => textAlignmentControl.TextCenterHorizontal().TextCenterVertical();
}
