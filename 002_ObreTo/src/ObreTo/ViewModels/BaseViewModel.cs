/*
 * Base class for view models, inheriting ObservableObject's property-change notification.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace ObreTo.ViewModels
{
    public class BaseViewModel : ObservableObject
    {
        public BaseViewModel()
        {
        }
    }
}
