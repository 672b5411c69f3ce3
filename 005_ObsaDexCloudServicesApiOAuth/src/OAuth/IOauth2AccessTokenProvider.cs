/*
 * Supplies the current access token, either blocking or awaited; Http awaits the async form for
 * each request.
 */
namespace ObsaDex.CloudServices.Api.OAuth
{
    using System.Threading.Tasks;

    public interface IOauth2AccessTokenProvider
    {
        ObsaDexAccessToken GetAccessToken();

        Task<ObsaDexAccessToken> GetAccessTokenAsync();
    }
}
