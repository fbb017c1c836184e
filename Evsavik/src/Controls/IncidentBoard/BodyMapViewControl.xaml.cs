/*
 * Shows a full-screen, semi-transparent overlay listing body map options. Tapping an option flips
 * its selection and passes the option's value and new state to the DescriptionViewModel read from
 * the BindingContext at that moment. A helper formats a color as an alpha-first hex string.
 */
using FFImageLoading.Forms;
using Evsavik.Helpers;
using Evsavik.Models.IncidentBoard;
using Evsavik.ViewModel.IncidentBoard;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Color = Xamarin.Forms.Color;

namespace Evsavik.Controls.IncidentBoard
{
    public partial class BodyMapViewControl : ContentView
    {
        DescriptionViewModel _descriptionViewModel;
        Dictionary<string, string> dict = new Dictionary<string, string>();

        public BodyMapViewControl()
        {
            try
            {
                InitializeComponent();

                // Black at 0.4 alpha dims whatever lies beneath the overlay, which is sized to the
                // whole screen.
                this.BackgroundColor = new Color(0, 0, 0, 0.4);
                this.HeightRequest = ApplicationContext.ScreenHeight;
                this.WidthRequest = ApplicationContext.ScreenWidth;
                // The grid is kept 100 units shorter than the screen inside the overlay.
                gradesGrid.HeightRequest = (ApplicationContext.ScreenHeight - 100);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        private void OnBodyMapOptionSelected(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                // Read on every tap, so a changed BindingContext is picked up; if it is not a
                // DescriptionViewModel, the call below throws and the catch logs it.
                _descriptionViewModel = this.BindingContext as DescriptionViewModel;

                var selectedItem = ((ListView)sender).SelectedItem as ServiceUserModel;
                // Clearing SelectedItem below raises this handler again with a null item, which
                // this check skips; clearing also lets the same row be tapped again.
                if (selectedItem != null)
                {
                    selectedItem.IsSelected = !selectedItem.IsSelected;
                    _descriptionViewModel.GetSelectedBodyMapColor(selectedItem.Value, selectedItem.IsSelected);
                }

                ((ListView)sender).SelectedItem = null;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        public string GetHexString(Xamarin.Forms.Color color)
        {
            int red = (int)(color.R * 255);
            int green = (int)(color.G * 255);
            int blue = (int)(color.B * 255);
            int alpha = (int)(color.A * 255);
            // Alpha comes first (#AARRGGBB) and channels are truncated, so Color(1,0,0,0.4) gives
            // alpha 102 and returns #66FF0000.
            var hex = $"#{alpha:X2}{red:X2}{green:X2}{blue:X2}";
            return hex;
        }

        private void ReplacingString_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }
    }
}
