/*
 * An integer stepper whose click handlers add or subtract one from the bindable Value, with no
 * lower or upper limit.
 */
namespace ObreTo.Controls;

public partial class FsStepper : ContentView
{
    /// <summary>
    /// No default is given, so Value starts at 0, the default for int.
    /// </summary>
    public static readonly BindableProperty ValueProperty = BindableProperty.Create(
                          propertyName: "Value",
                          returnType: typeof(int),
                          declaringType: typeof(FsStepper));
    public int Value
    {
        get => (int)GetValue(ValueProperty);
        set => SetValue(ValueProperty, value);
    }

    public FsStepper()
    {
        InitializeComponent();
    }

    private void btnMinus_Clicked(object sender, EventArgs e)
    {
        // There is no bound check, so Value can go below zero.
        this.Value--;
    }

    private void btnPlus_Clicked(object sender, EventArgs e)
    {
        this.Value++;
    }
}
