// Stand-in for Syncfusion.Maui.Buttons: SfButton, SfCheckBox, SfRadioButton and SfRadioGroup built on
// MAUI's own button, check box and radio button, with the members the app uses. SendClicked (for
// SfButton, MAUI Button's own) does what a user's tap does, for the console host and the tests.
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("WinUI")]
[assembly: InternalsVisibleTo("ObreTo.Tests")]

namespace Syncfusion.Maui.Buttons;

public class SfButton : Button
{
    public static readonly BindableProperty StrokeProperty =
        BindableProperty.Create(nameof(Stroke), typeof(Brush), typeof(SfButton));

    public Brush Stroke
    {
        get => (Brush)GetValue(StrokeProperty);
        set => SetValue(StrokeProperty, value);
    }
}

public class SfCheckBox : CheckBox
{
    public static readonly BindableProperty TextProperty =
        BindableProperty.Create(nameof(Text), typeof(string), typeof(SfCheckBox));

    /// <summary>
    /// Here StateChanged only ever carries true or false, because MAUI's CheckBox has no third
    /// state; Syncfusion's SfCheckBox can report null for the indeterminate state when IsThreeState
    /// is set.
    /// </summary>
    public SfCheckBox() => CheckedChanged += (s, e) => StateChanged?.Invoke(this, new StateChangedEventArgs(e.Value));

    public event EventHandler<StateChangedEventArgs> StateChanged;

    public string Text
    {
        get => (string)GetValue(TextProperty);
        set => SetValue(TextProperty, value);
    }

    internal void SendClicked() => IsChecked = !IsChecked;
}

public class SfRadioButton : RadioButton
{
    public static readonly BindableProperty TextProperty =
        BindableProperty.Create(nameof(Text), typeof(string), typeof(SfRadioButton),
            propertyChanged: (b, o, n) => ((SfRadioButton)b).Content = n);

    public string Text
    {
        get => (string)GetValue(TextProperty);
        set => SetValue(TextProperty, value);
    }

    internal void SendClicked() => IsChecked = true;
}

// Holds radio buttons of which one at a time is checked.
public class SfRadioGroup : VerticalStackLayout
{
    public event EventHandler<CheckedChangedEventArgs> CheckedChanged;

    protected override void OnChildAdded(Element child)
    {
        base.OnChildAdded(child);
        if (child is SfRadioButton button)
            button.CheckedChanged += OnButtonCheckedChanged;
    }

    protected override void OnChildRemoved(Element child, int oldLogicalIndex)
    {
        base.OnChildRemoved(child, oldLogicalIndex);
        if (child is SfRadioButton button)
            button.CheckedChanged -= OnButtonCheckedChanged;
    }

    void OnButtonCheckedChanged(object sender, Microsoft.Maui.Controls.CheckedChangedEventArgs e)
    {
        if (!e.Value)
            return;
        foreach (var other in Children.OfType<SfRadioButton>().Where(b => b != sender))
            other.IsChecked = false;
        CheckedChanged?.Invoke(this, new CheckedChangedEventArgs((SfRadioButton)sender));
    }
}

public class CheckedChangedEventArgs : EventArgs
{
    public CheckedChangedEventArgs(SfRadioButton currentItem) => CurrentItem = currentItem;

    public SfRadioButton CurrentItem { get; }
}

public class StateChangedEventArgs : EventArgs
{
    public StateChangedEventArgs(bool? isChecked) => IsChecked = isChecked;

    public bool? IsChecked { get; }
}
