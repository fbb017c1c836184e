/*
 * A content view whose click handler pushes a new NotificationsView onto the navigation stack of
 * the page hosting it.
 */
using System;
using Evsavik.Views.Accident;
using Xamarin.Forms;

namespace Evsavik.Controls

{
    public partial class NotificationControl : ContentView

    {
        public NotificationControl()
        {
            InitializeComponent();
        }

        private async void OnViewClicked(object sender, EventArgs e)

        {
            await Navigation.PushAsync(new NotificationsView());
        }
    }
}
