/*
 * Service users page bound to a ServiceUserViewmodel created in the constructor. Its selection
 * handler clears every selection straight away, so rows never stay highlighted and tapping the
 * same row again raises the event again.
 */
namespace Evsavik.Views.GenericAuditsDashboard
{
    using System;
    using Evsavik.Helpers;
    using Evsavik.Dtos;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    using Evsavik.ViewModel.GenericAudits;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ServiceUsersView : ContentPage
    {
        private ServiceUserViewmodel _serviceUserViewmodel;

        public ServiceUsersView()
        {
            try
            {
                this.InitializeComponent();
                _serviceUserViewmodel = new ServiceUserViewmodel();
                this.BindingContext = this._serviceUserViewmodel;

            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Clearing SelectedItem raises this event once more with a null item; that call sets null
        /// again, which causes no further change.
        /// </summary>
        private void Handle_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                ((ListView)sender).SelectedItem = null;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
               
            }

        }
    }
}
