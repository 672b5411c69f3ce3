namespace Identity.Product.Services.Model
{
    using System;
    using ObsaDex.CloudServices.Api.OAuth;
    using SharedLibrary.Product.Services.Model;

    /// <summary>
    /// The token a product holds for its signed-in user; the library's controllers take it as IToken.
    /// </summary>
    public class Token : IToken
    {
        public string AccessToken { get; set; }
        public string RefreshToken { get; set; }
        public DateTime CreationTime { get; set; }
        public DateTime RefreshTime { get; set; }
        public int ExpiresIn { get; set; }
        public string Scope { get; set; }
        public string TokenType { get; set; }
        public string ObsaDexId { get; set; }
        public bool IsActivated { get; set; }

        /// <summary>Copies every value of the other token into this instance.</summary>
        public void MemberwiseCopy(Token other)
        {
            AccessToken = other.AccessToken;
            RefreshToken = other.RefreshToken;
            CreationTime = other.CreationTime;
            RefreshTime = other.RefreshTime;
            ExpiresIn = other.ExpiresIn;
            Scope = other.Scope;
            TokenType = other.TokenType;
            ObsaDexId = other.ObsaDexId;
            IsActivated = other.IsActivated;
        }

        public ObsaDexAccessToken ToObsaDexAccessToken()
        {
            return new ObsaDexAccessToken
            {
                AccessToken = AccessToken,
                RefreshToken = RefreshToken,
                CreationTime = CreationTime,
                ExpiresIn = ExpiresIn,
                Scope = Scope,
                TokenType = TokenType,
                ObsadexId = ObsaDexId,
                IsActivated = IsActivated ? "true" : "false"
            };
        }
    }
}
