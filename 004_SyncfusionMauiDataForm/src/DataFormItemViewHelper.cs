/*
 * Static layout and drawing helpers for a data form item view. They draw an item's label, compute
 * the rectangle its editor occupies, draw a group header's chevron and name, and move focus to a
 * view once it is attached. Sizes come from DataFormViewHelper (label and editor widths, label
 * height, item padding, validation label height) and are combined with the owning group's
 * ItemsPadding. Each drawing method wraps its work in SaveState/RestoreState so that font colour,
 * stroke and mirroring transforms do not leak into later drawing. Right-to-left is handled either
 * by shifting the rectangle and right-aligning the text, or by mirroring the canvas horizontally.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Maui;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Platform;
using Microsoft.Maui.Graphics.Text;
using Syncfusion.Maui.Graphics.Internals;
namespace Syncfusion.Maui.DataForm
{
    /// <summary>
    /// A dataformItemView helper class for dataformitemview
    /// </summary>
    internal static class DataFormItemViewHelper
    {
        #region Internal Methods
        /// <summary>
        /// Draws the label text.
        /// </summary>
        /// <param name="canvas">The canvas.</param>
        /// <param name="dirtyRect">The dirty rect.</param>
        /// <param name="dataFormItem">Data for item.</param>
        /// <param name="flowDirection">Flow direction.</param>
        /// <param name="labelPosition">Label position.</param>
        /// <param name="groupItem">Item group.</param>
        internal static void DrawLabelText(ICanvas canvas, RectF dirtyRect, DataFormItem dataFormItem, FlowDirection flowDirection, DataFormLabelPosition labelPosition, DataFormGroupItem? groupItem)
        {
            canvas.SaveState();
            double x;
            double labelsWidth = DataFormViewHelper.GetActualLabelWidth(dataFormItem, dirtyRect.Width, labelPosition);
            double height = DataFormViewHelper.GetLabelHeight(dataFormItem, dirtyRect.Width);
            Thickness padding = DataFormViewHelper.GetItemPadding(dataFormItem);
            if (groupItem != null)
            {
                // Inside a group, the label starts after both the item's left padding and the
                // group's left item padding.
                x = padding.Left + groupItem.ItemsPadding.Left;
                if (labelPosition == DataFormLabelPosition.Top)
                {
                    labelsWidth -= groupItem.ItemsPadding.Right;
                }
            }
            else
            {
                x = padding.Left;
            }

            // Only a label above the editor spans the full row, so only then are the right
            // paddings taken off its width.
            if (labelPosition == DataFormLabelPosition.Top)
            {
                labelsWidth -= padding.Right;
            }

            double labelX;
            Microsoft.Maui.Graphics.HorizontalAlignment alignment;
            // In right-to-left, the rectangle is shifted so that it ends x from the right edge,
            // mirroring the left-to-right inset. For example, with width 300, labelsWidth 120 and
            // x 16, left-to-right gives the span 16 to 120 and right-to-left gives 180 to 284.
            if (flowDirection == FlowDirection.RightToLeft)
            {
                labelX = dirtyRect.Width - labelsWidth;
                alignment = Microsoft.Maui.Graphics.HorizontalAlignment.Right;
            }
            else
            {
                labelX = x;
                alignment = Microsoft.Maui.Graphics.HorizontalAlignment.Left;
            }

            // Removing x converts the right boundary into a width. The clamp keeps a very narrow
            // item from producing a negative width.
            labelsWidth = Math.Max(0, labelsWidth - x);
            var labelBounds = new Rect(labelX, padding.Top, labelsWidth, height);
            DataFormTextStyle labelTextStyle = DataFormViewHelper.GetLabelTextStyle(dataFormItem, labelPosition);
            canvas.FontColor = labelTextStyle.TextColor;
            canvas.DrawText(dataFormItem.LabelText!, labelBounds, alignment, Microsoft.Maui.Graphics.VerticalAlignment.Center, labelTextStyle);
            canvas.RestoreState();
        }

        /// <summary>
        /// Gets the editor bounds.
        /// </summary>
        /// <param name="bounds">Data's bound.</param>
        /// <param name="dataFormItem">Data for item.</param>
        /// <param name="labelPosition">Label position.</param>
        /// <param name="groupItem">Item group.</param>
        /// <returns>The editor bounds.</returns>
        internal static Rect GetEditorBounds(Rect bounds, DataFormItem dataFormItem, DataFormLabelPosition labelPosition, DataFormGroupItem? groupItem)
        {
            double editorWidth;
            double x = 0;
            editorWidth = DataFormViewHelper.GetActualEditorWidth(dataFormItem, bounds.Width, labelPosition);
            double y;
            double height;
            Thickness padding = DataFormViewHelper.GetItemPadding(dataFormItem);
            // When the label sits above the editor, or is hidden, the editor spans the row minus
            // the group and item horizontal padding. It starts below the label height, or at the
            // top when there is no label.
            if (labelPosition == DataFormLabelPosition.Top || !dataFormItem.ShowLabel)
            {
                if (groupItem != null)
                {
                    x = groupItem.ItemsPadding.Left;
                    editorWidth -= groupItem.ItemsPadding.HorizontalThickness;
                }

                x += padding.Left;
                y = dataFormItem.ShowLabel ? DataFormViewHelper.GetLabelHeight(dataFormItem, bounds.Width) : 0;
                editorWidth -= padding.HorizontalThickness;
            }
            else
            {
                // With the label beside the editor, the editor is pushed to the right edge and
                // only the right paddings are trimmed. For example, a width of 400, an editorWidth
                // of 240 and a right padding of 10 give x = 160 and a width of 230.
                x = bounds.Width - editorWidth;
                y = 0;
                editorWidth -= padding.Right;
                if (groupItem != null)
                {
                    editorWidth -= groupItem.ItemsPadding.Right;
                }
            }

            // When no fixed EditorHeight is set, and always for multiline, radio group and custom
            // editors, the editor fills the height left after the validation message, the label
            // offset y and the vertical padding. For example, 120 - 20 - 30 - 10 = 60. Otherwise
            // the fixed EditorHeight is used as is.
            if (double.IsNaN(dataFormItem.EditorHeight) || dataFormItem.EditorType == DataFormEditorType.MultilineText || dataFormItem.EditorType == DataFormEditorType.RadioGroup || dataFormItem.EditorType == DataFormEditorType.Custom)
            {
                if (!string.IsNullOrEmpty(dataFormItem.ErrorMessage) || !string.IsNullOrEmpty(dataFormItem.ValidMessage))
                {
                    height = bounds.Height - DataFormViewHelper.GetValidationLabelHeight(dataFormItem, bounds.Width, editorWidth);
                }
                else
                {
                    height = bounds.Height;
                }

                height = height - y - padding.VerticalThickness;
            }
            else
            {
                height = dataFormItem.EditorHeight;
            }

            // y is offset by the top padding here, after the height has already accounted for it.
            return new Rect(x, y + padding.Top, editorWidth, height);
        }

        /// <summary>
        /// Draws the border for the editor.
        /// </summary>
        /// <param name="canvas">The canvas.</param>
        /// <param name="dirtyRect">The dirty rect.</param>
        /// <param name="dataFormItem">Data for item.</param>
        /// <param name="labelPosition">Label position.</param>
        /// <param name="groupItem">Item group.</param>
        /// <param name="flowDirection">dataForm flowdirection</param>
        /// <param name="dataFormItemInfo">dataForm item adapter</param>
        internal static void DrawEditorBorder(ICanvas canvas, RectF dirtyRect, DataFormItem dataFormItem, DataFormLabelPosition labelPosition, DataFormGroupItem? groupItem, FlowDirection flowDirection, IDataFormItemInfo dataFormItemInfo)
        {
            canvas.SaveState();
            if (flowDirection == FlowDirection.RightToLeft)
            {
                canvas.Translate(dirtyRect.Width, 0);
                canvas.Scale(-1, 1);
            }

            canvas.RestoreState();
        }


        /// <summary>
        /// Draws the group icon.
        /// </summary>
        /// <param name="canvas">The canvas.</param>
        /// <param name="dirtyRect">The dirty rect.</param>
        /// <param name="groupItem">Item group.</param>
        /// <param name="flowDirection">Flow direction.</param>
        /// <param name="dataFormPadding">Data form padding.</param>
        internal static void DrawGroupIcon(ICanvas canvas, RectF dirtyRect, DataFormGroupItem groupItem, FlowDirection flowDirection, Thickness dataFormPadding)
        {
            canvas.SaveState();
            // The chevron is drawn as two 1.5-wide strokes in black at 60% opacity.
            canvas.StrokeSize = 1.5f;
            canvas.StrokeColor = Color.FromRgba(0, 0, 0, 0.6);
            // Mirroring the canvas makes the icon position computed at the right side land on the
            // left side in right-to-left layouts.
            if (flowDirection == FlowDirection.RightToLeft)
            {
                canvas.Translate(dirtyRect.Width, 0);
                canvas.Scale(-1, 1);
            }

            Point center;
            Point endPoint;
            Point pointRight;
            var width = 14d;
            // The icon box is 14 wide and sits inside the group's right padding and the data
            // form's full horizontal padding. For example, a width of 300, a right padding of 16
            // and no form padding give xPosition = 270.
            double xPosition = dirtyRect.Width - groupItem.Padding.Right - width - dataFormPadding.HorizontalThickness;

            double yPosition = (dirtyRect.Center.Y);
            // When expanded, the lines form a downward "v" with its tip 3.5 below the centre line
            // and arms rising 7 to each side. When collapsed, they form a right-pointing ">" with
            // its tip at xPosition + 14 (284 in the example) and arms reaching back to xPosition +
            // 7, 7 above and below.
            if (groupItem.IsExpanded)
            {
                center = new Point(xPosition + 10, yPosition + 3.5);
                endPoint = new Point(center.X - 7, center.Y - 7);
                pointRight = new Point(center.X + 7, center.Y - 7);
            }
            else
            {
                center = new Point(xPosition + 14, yPosition);
                endPoint = new Point(xPosition + 7, yPosition - 7);
                pointRight = new Point(xPosition + 7, yPosition + 7);
            }

            canvas.DrawLine(center, endPoint);
            canvas.DrawLine(center, pointRight);
            canvas.RestoreState();
        }

        /// <summary>
        /// Draws the group label text.
        /// </summary>
        /// <param name="canvas">The canvas.</param>
        /// <param name="dirtyRect">The dirty rect.</param>
        /// <param name="groupItem">Item group.</param>
        /// <param name="flowDirection">Flow direction.</param>
        /// <param name="dataFormPadding">Data form padding.</param>
        internal static void DrawGroupLabelText(ICanvas canvas, RectF dirtyRect, DataFormGroupItem groupItem, FlowDirection flowDirection, Thickness dataFormPadding)
        {
            canvas.SaveState();
            // The text width leaves 14 for the chevron plus the group and data form horizontal
            // paddings. For example, 300 - 32 - 14 - 0 = 254.
            double width = dirtyRect.Width - groupItem.Padding.HorizontalThickness - 14 - dataFormPadding.HorizontalThickness;
            double x;
            Microsoft.Maui.Graphics.HorizontalAlignment alignment;
            if (flowDirection == FlowDirection.RightToLeft)
            {
                // The canvas is not mirrored here. In right-to-left, the rectangle starts after
                // the right paddings and the text is right-aligned within it.
                x = groupItem.Padding.Right + dataFormPadding.Right;
                alignment = Microsoft.Maui.Graphics.HorizontalAlignment.Right;
            }
            else
            {
                x = groupItem.Padding.Left + dataFormPadding.Left;
                alignment = Microsoft.Maui.Graphics.HorizontalAlignment.Left;
            }

            // The text is inset vertically by the group padding and centred within what remains.
            var textBounds = new Rect(x, groupItem.Padding.Top, width, dirtyRect.Height - groupItem.Padding.VerticalThickness);
            DataFormTextStyle textStyle = groupItem.HeaderTextStyle;
            canvas.FontColor = textStyle.TextColor;
            canvas.DrawText(groupItem.Name!, textBounds, alignment, Microsoft.Maui.Graphics.VerticalAlignment.Center, textStyle);
            canvas.RestoreState();
        }
        /// <summary>
        /// Fire-and-forget focus request. textInputView takes priority over itemView, and when both
        /// are null nothing happens. A view that has no parent yet gets a single 50 ms wait before
        /// Focus is called. There is no retry, so Focus still runs even if the view remains
        /// unparented.
        /// </summary>
        internal static async void SetFocus(DataFormItemTextInputLayout? textInputView = null, DataFormItemView? itemView = null)
        {
            if (textInputView != null)
            {
                // Wait until the layout is added to the visual tree.
                if (textInputView.Parent == null)
                {
                    await Task.Delay(50);
                }

                textInputView.Focus();
            }
            else if (itemView != null)
            {
                // Wait until the layout is added to the visual tree.
                if (itemView.Parent == null)
                {
                    await Task.Delay(50);
                }

                itemView.Focus();
            }
        }
        #endregion
    }
}
