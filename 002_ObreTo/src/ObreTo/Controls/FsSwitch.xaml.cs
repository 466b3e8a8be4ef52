/*
 * A toggle drawn with three images: imgOn, imgOff and imgDisable. IsOn is two-way bindable, and
 * its change callback shows either the on image or the off image. Tapping flips IsOn unless the
 * view is disabled. All three images start hidden, and Loaded sets the first visible state,
 * showing only imgDisable when the view is disabled.
 */
namespace ObreTo.Controls;

public partial class FsSwitch : ContentView
{

    public static readonly BindableProperty IsOnProperty = BindableProperty.Create(
                          propertyName: "IsOn",
                          returnType: typeof(bool),
                          declaringType: typeof(FsSwitch),
                          defaultValue: false,
                          defaultBindingMode: BindingMode.TwoWay,
                          propertyChanged: OnIsOnChanged);
    /// <summary>
    /// 顯示一般的On和Off
    /// </summary>
    public bool IsOn
    {
        get => (bool)GetValue(IsOnProperty);
        set => SetValue(IsOnProperty, value);
    }
    private static void OnIsOnChanged(BindableObject bindable, object oldValue, object newValue)
    {
        // MAUI calls this only when IsOn actually changes, whether the change comes from a tap,
        // from code or from a binding.
        var view = (FsSwitch)bindable;

        //無法正常規則 在此修正
        view.imgOn.IsVisible = (bool)newValue;
        view.imgOff.IsVisible = (bool)newValue == false;

    }
    public FsSwitch()
    {
        InitializeComponent();
        this.imgDisable.IsVisible = false;
        this.imgOn.IsVisible = false;
        this.imgOff.IsVisible = false;
        // If IsOn is still false at load time, the callback has never run, so it is Loaded that
        // first shows imgOff.
        this.Loaded += FsSwitch_Loaded;
    }

    private void FsSwitch_Loaded(object sender, EventArgs e)
    {
        this.imgDisable.IsVisible = this.IsEnabled == false;
        if (this.IsEnabled == true)
        {
            this.imgOn.IsVisible = this.IsOn;
            this.imgOff.IsVisible = this.IsOn == false;
        }
    }
    private void TapGestureRecognizer_Tapped(object sender, TappedEventArgs e)
    {
        if (this.IsEnabled == false)
            return;
        // With the default two-way binding, the flipped value also flows back to the bound source.
        this.IsOn = !this.IsOn;
    }
}
