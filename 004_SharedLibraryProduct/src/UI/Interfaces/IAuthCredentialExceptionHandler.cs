namespace SharedLibrary.Product.UI.Interfaces
{
    using ObsaDex.CloudServices.Api.Apis.Errors;

    /// <summary>Takes a destination's stale-credentials answer; false when it could not.</summary>
    public interface IAuthCredentialExceptionHandler
    {
        bool HandleAuthCredentialException(UpdateAuthCredentialsException ex);
    }
}
