/*
 * Keeps the signed-in session in Xamarin.Forms' app-wide Application.Current.Properties dictionary
 * and persists it with SavePropertiesAsync. SaveDataInCache writes the user, token and login-mode
 * values after a login. ClearLocalCache overwrites keys with null, false or 0 and persists again.
 * Both methods catch every exception and hand it to LoggingManager.Error rather than rethrowing.
 * The string keys are the contract with whatever reads them, so a renamed key has to change in
 * both methods.
 */
using System;
using System.Threading.Tasks;
using Evsavik.Dtos;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;

namespace Evsavik.Helpers
{
    public static class ApplicationPropertiesHelper
    {
        /// <summary>
        /// Declared async void, so a caller cannot await it: the method returns at the first await
        /// and the save finishes later. A null userDetails throws inside the try and ends in the
        /// catch.
        /// </summary>
        public static async void SaveDataInCache(UserDto userDetails, string accessToken, bool isIdentityLoginMode, string identityLogoutToken)
        {
            try
            {
                Application.Current.Properties["UserEmailId"] = userDetails.Email;
                Application.Current.Properties["LoggedInDate"] = DateTime.Now;
                // Expiry is one local-time day after the save; ClearLocalCache resets neither this
                // key nor LoggedInDate.
                Application.Current.Properties["ExpireTime"] = DateTime.Now.AddDays(1);
                // String concatenation treats a null part as empty, so a null first name gives the
                // last name with a leading space.
                Application.Current.Properties["CurrentUserName"] = userDetails.FirstName + " " + userDetails.LastName;
                Application.Current.Properties["CurrentLoggedInUserId"] = userDetails.UserId;
                Application.Current.Properties["RoleId"] = userDetails.roleId;
                Application.Current.Properties["AccessToken"] = accessToken;
                Application.Current.Properties["isLogged"] = true;
                Application.Current.Properties["IdentityLoginMode"] = isIdentityLoginMode;
                Application.Current.Properties["MobileAppAccess"] = userDetails.MobileAppAccess;
                Application.Current.Properties["IdentityLogoutToken"] = identityLogoutToken;

                await Application.Current.SavePropertiesAsync();
            }
            catch(Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        public static async Task ClearLocalCache()
        {
            try
            {
                // Keys are overwritten rather than removed, so lookups still find them.
                // SaveUserVisitDetailsId, SelectedHomeName and CurrentCompanyUrl are reset here
                // even though SaveDataInCache never writes them.
                Application.Current.Properties["UserEmailId"] = null;
                Application.Current.Properties["CurrentUserName"] = null;
                Application.Current.Properties["CurrentLoggedInUserId"] = null;
                Application.Current.Properties["AccessToken"] = null;
                Application.Current.Properties["isLogged"] = false;
                Application.Current.Properties["MobileAppAccess"] = false;
                Application.Current.Properties["SaveUserVisitDetailsId"] = null;
                Application.Current.Properties["SelectedHomeName"] = null;
                Application.Current.Properties["RoleId"] = 0;
                Application.Current.Properties["CurrentCompanyUrl"] = null;
                Application.Current.Properties["IdentityLoginMode"] = false;
                Application.Current.Properties["IdentityLogoutToken"] = null;

                await Application.Current.SavePropertiesAsync();
            }
            catch(Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
    }
}
