/*
 * A decimal stepper whose click handlers move the bindable Value by Step, which defaults to 0.1,
 * and round each result to one decimal place.
 */
namespace ObreTo.Controls;

public partial class FsStepperF : ContentView
{
    public static readonly BindableProperty ValueProperty = BindableProperty.Create(
                          propertyName: "Value",
                          returnType: typeof(double),
                          declaringType: typeof(FsStepperF));

    public static readonly BindableProperty StepProperty = BindableProperty.Create(
                      propertyName: "Step",
                      returnType: typeof(double),
                      declaringType: typeof(FsStepperF),
                      defaultValue: 0.1);

    public double Value
    {
        get => (double)GetValue(ValueProperty);
        set => SetValue(ValueProperty, value);
    }
    public double Step
    {
        get => (double)GetValue(StepProperty);
        set => SetValue(StepProperty, value);
    }

    public FsStepperF()
    {
        InitializeComponent();
    }

    private void btnMinus_Clicked(object sender, EventArgs e)
    {
        // Rounding to one decimal stops floating-point error from building up, so 0.1 + 0.2
        // (0.30000000000000004) is stored as 0.3. It also drops finer steps: with Step 0.04, 1.0 +
        // 0.04 rounds back to 1.0, and a midpoint such as 0.25 rounds to even, giving 0.2.
        this.Value = Math.Round(this.Value - this.Step, 1);
    }

    private void btnPlus_Clicked(object sender, EventArgs e)
    {
        this.Value = Math.Round(this.Value + this.Step, 1);

    }
}
