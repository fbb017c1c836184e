using System;
using Evsavik.Dtos.Audits;
using Evsavik.Helpers;
using Evsavik.ViewModel.Audit;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evsavik.Controls
{
    /// <summary>
    /// Pop-up of the room management page for adding a room: its number and mattress type go to
    /// MatressInformationViewModel, whose AddRoomCommand saves the room.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddRoomControl : ContentView
    {
        public AddRoomControl()
        {
            try
            {
                InitializeComponent();
                // 40% black dims the page behind while leaving it visible.
                BackgroundColor = Color.FromRgba(0, 0, 0, 0.4);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// The view model keeps the chosen mattress type by name.
        /// </summary>
        protected void OnMattressTypeSelected(object sender, EventArgs e)
        {
            try
            {
                if (BindingContext is MatressInformationViewModel viewModel && MattressTypePicker.SelectedItem is MattressTypeDto mattressType)
                {
                    viewModel.SelectedMatress = mattressType.Name;
                }
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
    }
}
