/*
 * Fluent alignment helpers for EntryCell in flow-relative terms: Start and End across follow the
 * reading direction, and Start, Center and End down mean top, middle and bottom. Each method
 * rejects null, writes one alignment property on the cell itself and returns it typed as the
 * caller's TAssignable, so a chain such as cell.TextStart().TextBottom() keeps the subclass type.
 * Calls may come in any order; a later call on the same axis overwrites an earlier one, while
 * calls on different axes combine.
 */
using System;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace CommunityToolkit.Maui.Markup;

static class TextAlignmentExtensions_EntryCell
{
	/// <summary>
	/// Start is the leading edge, which is left or right depending on the reading direction.
	/// </summary>
	public static TAssignable TextStart<TAssignable>(this TAssignable textAlignmentControl) where TAssignable : EntryCell
	{
		ArgumentNullException.ThrowIfNull(textAlignmentControl);

		if (textAlignmentControl is not null)
		{
			textAlignmentControl.HorizontalTextAlignment = TextAlignment.Start;
			return textAlignmentControl;
		}


		throw new ArgumentException($"Element must implement {nameof(ITextAlignment)}", nameof(textAlignmentControl));

	}

	public static TAssignable TextCenterHorizontal<TAssignable>(this TAssignable textAlignmentControl) where TAssignable : EntryCell
	{
		ArgumentNullException.ThrowIfNull(textAlignmentControl);

		if (textAlignmentControl is not null)
		{
			textAlignmentControl.HorizontalTextAlignment = TextAlignment.Center;
			return textAlignmentControl;
		}


		throw new ArgumentException($"Element must implement {nameof(ITextAlignment)}", nameof(textAlignmentControl));

	}

	public static TAssignable TextEnd<TAssignable>(this TAssignable textAlignmentControl) where TAssignable : EntryCell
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
	/// On the vertical axis Start is the top, so TextTop reuses the Start value on
	/// VerticalTextAlignment.
	/// </summary>
	public static TAssignable TextTop<TAssignable>(this TAssignable textAlignmentControl) where TAssignable : EntryCell
	{
		ArgumentNullException.ThrowIfNull(textAlignmentControl);

		if (textAlignmentControl is not null)
		{
			textAlignmentControl.VerticalTextAlignment = TextAlignment.Start;
			return textAlignmentControl;
		}


		throw new ArgumentException($"Element must implement {nameof(ITextAlignment)}", nameof(textAlignmentControl));

	}

	public static TAssignable TextCenterVertical<TAssignable>(this TAssignable textAlignmentControl) where TAssignable : EntryCell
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
	/// Bottom is End on the vertical axis.
	/// </summary>
	public static TAssignable TextBottom<TAssignable>(this TAssignable textAlignmentControl) where TAssignable : EntryCell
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
	/// Runs the horizontal and then the vertical centring on the same cell, so both properties end
	/// up Center; a null cell throws in the first call.
	/// </summary>
	public static TAssignable TextCenter<TAssignable>(this TAssignable textAlignmentControl) where TAssignable : EntryCell => textAlignmentControl.TextCenterHorizontal().TextCenterVertical();
}
