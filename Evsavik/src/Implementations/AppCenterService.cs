using System;
using System.Collections.Generic;
using Evsavik.Interfaces;
using Microsoft.AppCenter.Crashes;

namespace Evsavik.Implementations
{
    /// <summary>
    /// Reports handled errors to App Center Crashes.
    /// </summary>
    public class AppCenterService : IAppCenterService
    {
        public void TrackError(Exception ex, IDictionary<string, string> properties = null)
        {
            Crashes.TrackError(ex, properties);
        }
    }
}
