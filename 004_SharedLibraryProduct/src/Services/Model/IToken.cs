namespace SharedLibrary.Product.Services.Model
{
    using ObsaDex.CloudServices.Api.OAuth;

    /// <summary>The token a product holds for its signed-in user.</summary>
    public interface IToken
    {
        ObsaDexAccessToken ToObsaDexAccessToken();
    }
}
