/*
 * Base page that hands data loading to its binding context: InitializeData awaits the view model's
 * own InitializeData when that context implements ICanBeInitialized, and otherwise does nothing.
 */
using Evsavik.ViewModel.Base;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Evsavik.Views.Base
{
    public class ViewBase: ContentPage, ICanBeInitialized
    {
        public bool BackButtonVisible { get; set; } = true;
        public ViewBase()
        {
        }
        public virtual async Task InitializeData()
        {
            if (BindingContext is ICanBeInitialized viewModel)
                await viewModel.InitializeData();
        }
    }
}
