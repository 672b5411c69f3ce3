namespace ObsaDex.CloudServices.Api.Apis.Library
{
    /// <summary>
    /// Names the library's answers share with its clients.
    /// </summary>
    public static class LibraryApi
    {
        /// <summary>
        /// Key in an UpdateAuthCredentialsException's Data: the Uri of the page where the
        /// destination's credentials are renewed.
        /// </summary>
        public const string UpdateAuthenticationUriKey = "UpdateAuthenticationUri";
    }
}
