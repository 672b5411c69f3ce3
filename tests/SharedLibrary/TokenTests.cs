namespace FrontEnd.Tests.SharedLibrary
{
    using System;
    using global::SharedLibrary.Product.Services.Clients;
    using global::SharedLibrary.Product.Services.Model;
    using Identity.Product.Services.Model;
    using ObsaDex.CloudServices.Api.Apis.Library.Model;
    using ObsaDex.CloudServices.Api.OAuth;
    using Xunit;

    public class TokenTests
    {
        [Fact]
        public void AProductsTokenSignsTheLibraryClientInAndIsRefreshedOnceExpired()
        {
            var configuration = StandInLibrary.Configuration();
            var issued = new PasswordAccessTokenProvider(configuration.UserName, configuration.Password, configuration.TokenRequestConfig).GetAccessToken();
            IToken token = new Token
            {
                AccessToken = issued.AccessToken, RefreshToken = issued.RefreshToken, CreationTime = issued.CreationTime, ExpiresIn = issued.ExpiresIn,
                Scope = issued.Scope, TokenType = issued.TokenType, ObsaDexId = issued.ObsadexId, IsActivated = true
            };

            var converted = token.ToObsaDexAccessToken();
            Assert.Equal(issued.AccessToken, converted.AccessToken);
            Assert.Equal(issued.ObsadexId, converted.ObsadexId);
            // The converted token carries the activation flag as a string, so it is parsed before
            // checking.
            Assert.True(bool.Parse(converted.IsActivated));
            Assert.NotNull(new LibraryClient(configuration, converted).GetUserDestinations(DestinationAction.List));

            ((Token)token).AccessToken = "refused";
            ((Token)token).CreationTime = DateTime.UtcNow.AddSeconds(-issued.ExpiresIn - 1);
            // CreationTime was moved back by ExpiresIn plus one seconds, for example 3601 s for an
            // ExpiresIn of 3600, so the token reads as expired by one second.
            Assert.NotNull(new LibraryClient(configuration, token.ToObsaDexAccessToken()).GetUserDestinations(DestinationAction.List));
        }
    }
}
