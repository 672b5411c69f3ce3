namespace ObsaDex.CloudServices.Api.OAuth
{
    /// <summary>
    /// A single-use token that the cloud exchanges for a full access token.
    /// </summary>
    public class ObsaDexSignInToken
    {
        public string Token { get; set; }
    }
}
