/*
 * Shapes a sign-in response. Result holds an access token, its encrypted form, its lifetime in
 * seconds and the user id. RootObject wraps it with the success, error, target URL and
 * unauthorized-request fields.
 */
namespace Evsavik.Dtos
{
    public class Result
    {
        public string AccessToken { get; set; }
        public string EncryptedAccessToken { get; set; }
        public int ExpireInSeconds { get; set; }
        public int UserId { get; set; }
    }

    public class RootObject
    {
        public Result Result { get; set; }

        public object TargetUrl { get; set; }

        public bool Success { get; set; }

        public object Error { get; set; }

        public bool UnAuthorizedRequest { get; set; }

        public bool __abp { get; set; }
    }
}
