namespace ObsaDex.CloudServices.Api.Apis.Errors
{
    using System;

    /// <summary>
    /// The library refused a destination because its credentials must be renewed; Data holds the
    /// renewal page under LibraryApi.UpdateAuthenticationUriKey.
    /// </summary>
    public class UpdateAuthCredentialsException : Exception
    {
        public UpdateAuthCredentialsException(string message, Uri updateAuthenticationUri)
            : base(message)
        {
            Data[Library.LibraryApi.UpdateAuthenticationUriKey] = updateAuthenticationUri;
        }
    }
}
