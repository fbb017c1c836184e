/*
 * Sign-in outcomes numbered implicitly from 0, so an unset LoginResult reads as Success.
 */
namespace Evsavik.Helpers.Enums
{
    public enum LoginResult
    {
        Success,
        UserCancel,
        NoRefreshToken,
        NoConnectivity,
        Error
    }
}
