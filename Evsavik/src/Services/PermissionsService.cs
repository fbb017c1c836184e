using System;
using System.Linq;
using System.Threading.Tasks;
using Evsavik.Helpers;
using Evsavik.Services.Local.AuditLocalServices;

namespace Evsavik.Services
{
    /// <summary>
    /// Answers whether the signed-in user may use a feature, from the permitted feature names that
    /// are stored locally (api/UserManagement/GetUserPermittedFeatures).
    /// </summary>
    public class PermissionsService
    {
        public static readonly PermissionsService Instance = new PermissionsService();

        /// <summary>
        /// True when the feature name is among the stored permitted features; the name is compared
        /// without regard to case. No stored features, or an error, gives false.
        /// </summary>
        public async Task<bool> IsUserAccessableToTheFeature(string featureName)
        {
            try
            {
                var permittedFeatures = await GenericAuidtInstanceLocalService.Instance.GetAllUserPermittedFeaturesFromLocal();
                return permittedFeatures != null && permittedFeatures.Any(x => string.Equals(x, featureName, StringComparison.OrdinalIgnoreCase));
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
                return false;
            }
        }
    }
}
