/*
 * Declares a settable current environment and a switch that returns a bool.
 */
using Microsoft.AppCenter.Analytics;

namespace Evsavik.Interfaces
{
    public interface IEnvironmentService
    {
        Models.Environment CurrentEnvironment { get; set; }
        bool SwitchEnvironment();

    }
}
