namespace Identity.Product.Services.Model
{
    using System;

    /// <summary>
    /// The token a product holds for its signed-in user.
    /// </summary>
    public class Token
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
    }
}
