/*
 * Page whose data initialization is handed to its binding context when that view model implements
 * ICanBeInitialized.
 */
using Evsavik.ViewModel.Base;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Evsavik.Controls
{
    public class CustomBackButtonControl : ContentPage, ICanBeInitialized
    {
        public virtual async Task InitializeData()
        {
            // A binding context of any other type, or null, makes this a no-op.
            if (this.BindingContext is ICanBeInitialized viewModel)
                await viewModel.InitializeData();
        }

        public bool BackButtonVisible { get; set; } = true;
    }
}
