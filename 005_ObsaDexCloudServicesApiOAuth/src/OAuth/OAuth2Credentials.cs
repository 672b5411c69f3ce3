namespace ObsaDex.CloudServices.Api.OAuth
{
    /// <summary>
    /// The client's identity at the cloud's token address.
    /// </summary>
    public class OAuth2Credentials
    {
        public string ClientIdentifier { get; set; }

        public string ClientSecret { get; set; }
    }
}
