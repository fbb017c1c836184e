/*
 * Declares one error-reporting method that takes an exception and optional string-keyed
 * properties.
 */
using System;
using System.Collections.Generic;

namespace Evsavik.Interfaces
{
    public interface IAppCenterService
    {
        void TrackError(Exception ex, IDictionary<string, string> properties = null);
    }
}
