namespace ObsaDex.CloudServices.Api.OAuth
{
    using System;
    using Newtonsoft.Json;

    /// <summary>
    /// The token the cloud's token address issues. IsActivated comes as the text "true" or "false".
    /// </summary>
    public class ObsaDexAccessToken
    {
        [JsonProperty("access_token")]
        public string AccessToken { get; set; }

        [JsonProperty("refresh_token")]
        public string RefreshToken { get; set; }

        [JsonProperty("creation_time")]
        public DateTime CreationTime { get; set; }

        /// <summary>Lifetime in seconds from CreationTime.</summary>
        [JsonProperty("expires_in")]
        public int ExpiresIn { get; set; }

        [JsonProperty("scope")]
        public string Scope { get; set; }

        [JsonProperty("token_type")]
        public string TokenType { get; set; }

        [JsonProperty("obsadex_id")]
        public string ObsadexId { get; set; }

        [JsonProperty("is_activated")]
        public string IsActivated { get; set; }

        public bool IsExpired()
        {
            return DateTime.UtcNow >= CreationTime.ToUniversalTime().AddSeconds(ExpiresIn);
        }
    }
}
