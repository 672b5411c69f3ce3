// Stand-in for the cloud's sign-in, profile and library servers: not the real service, a small
// local replacement on 127.0.0.1 that lets the product's code run (the sign-in page is not rebuilt:
// Authorize signs in the first known user at once).
namespace CloudServer
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Text;
    using System.Threading;
    using Newtonsoft.Json;

    public class CloudUser
    {
        public string ObsaDexId { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string DisplayName { get; set; }
        public string Email { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string PictureUrl { get; set; }
        public bool Activated { get; set; }
    }

    /// <summary>What a code, sign-in token, refresh token or access token stands for.</summary>
    internal sealed class Grant
    {
        public CloudUser User;
        public string Scope;
        public DateTime Created = DateTime.UtcNow;
        public int Lifetime;

        public bool Expired
        {
            get { return DateTime.UtcNow >= Created.AddSeconds(Lifetime); }
        }
    }

    public sealed partial class CloudServer : IDisposable
    {
        public const string ClientId = "frontend-client";
        public const string ClientSecret = "frontend-secret";
        private const string OAuthPath = "/OAuth/2/31/";
        private const int SingleUseLifetime = 300;
        private const int AccessTokenLifetime = 3600;
        private readonly HttpListener _listener = new HttpListener();
        private readonly object _lock = new object();
        private readonly Dictionary<string, Grant> _codes = new Dictionary<string, Grant>();
        private readonly Dictionary<string, Grant> _signInTokens = new Dictionary<string, Grant>();
        private readonly Dictionary<string, Grant> _refreshTokens = new Dictionary<string, Grant>();
        private readonly Dictionary<string, Grant> _accessTokens = new Dictionary<string, Grant>();

        public CloudServer(int port)
        {
            BaseUri = new Uri(string.Format("http://127.0.0.1:{0}/", port));
            _listener.Prefixes.Add(BaseUri.AbsoluteUri);
            Users = new List<CloudUser>
            {
                new CloudUser
                {
                    ObsaDexId = "u-1001", UserName = "ada@example.com", Password = "analytical", DisplayName = "Ada L.",
                    Email = "ada@example.com", FirstName = "Ada", LastName = "Lovelace", Activated = true,
                    PictureUrl = new Uri(BaseUri, "Pictures/u-1001.png").AbsoluteUri
                }
            };
        }

        public Uri BaseUri { get; private set; }

        public List<CloudUser> Users { get; private set; }

        public void Start()
        {
            _listener.Start();
            new Thread(() =>
            {
                while (_listener.IsListening)
                {
                    HttpListenerContext context;
                    try
                    {
                        context = _listener.GetContext();
                    }
                    catch (HttpListenerException)
                    {
                        return;
                    }
                    catch (ObjectDisposedException)
                    {
                        return;
                    }
                    ThreadPool.QueueUserWorkItem(_ => Handle(context));
                }
            }) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            _listener.Close();
        }

        private void Handle(HttpListenerContext context)
        {
            try
            {
                var path = context.Request.Url.AbsolutePath;
                var post = context.Request.HttpMethod == "POST";
                if (path == OAuthPath + "Authorize")
                {
                    Authorize(context);
                }
                else if (path == OAuthPath + "Token" && post)
                {
                    IssueToken(context, ReadForm(context.Request));
                }
                else if (path == OAuthPath + "SignInToken" && post)
                {
                    IssueSignInToken(context);
                }
                else if (path.StartsWith("/Profiles/", StringComparison.Ordinal))
                {
                    SendProfile(context, path.Substring("/Profiles/".Length).Split('/'));
                }
                else if (!HandleLibrary(context))
                {
                    Reply(context, 404, new { error = "not_found" });
                }
            }
            catch (Exception e)
            {
                try
                {
                    Reply(context, 500, new { error = e.Message });
                }
                catch (Exception)
                {
                    // The connection is gone (a cancelled transfer) or the listener answered itself.
                    context.Response.Abort();
                }
            }
            finally
            {
                context.Response.Close();
            }
        }

        private void Authorize(HttpListenerContext context)
        {
            var query = context.Request.QueryString;
            var redirect = query["RedirectUri"];
            if (query["client_id"] != ClientId || query["response_type"] != "code" || string.IsNullOrEmpty(redirect))
            {
                Reply(context, 400, new { error = "invalid_request" });
                return;
            }
            var code = Remember(_codes, new Grant { User = Users[0], Scope = "full", Lifetime = SingleUseLifetime });
            context.Response.Redirect(redirect + (redirect.Contains("?") ? "&" : "?") + "code=" + code);
        }

        private void IssueToken(HttpListenerContext context, NameValueCollection form)
        {
            if (form["client_id"] != ClientId || form["client_secret"] != ClientSecret)
            {
                Reply(context, 401, new { error = "invalid_client" });
                return;
            }
            Grant grant;
            string refreshToken = null;
            switch (form["grant_type"])
            {
                case "authorization_code":
                    grant = Take(_codes, form["code"]);
                    break;
                case "signin_token":
                    grant = Take(_signInTokens, form["signin_token"]);
                    break;
                case "refresh_token":
                    refreshToken = form["refresh_token"];
                    grant = Find(_refreshTokens, refreshToken);
                    break;
                case "client_credentials":
                    grant = new Grant { Scope = "client" };
                    break;
                case "password":
                    var user = Users.FirstOrDefault(u => u.UserName == form["username"] && u.Password == form["password"]);
                    grant = user == null ? null : new Grant { User = user, Scope = "full" };
                    break;
                default:
                    Reply(context, 400, new { error = "unsupported_grant_type" });
                    return;
            }
            if (grant == null)
            {
                Reply(context, 400, new { error = "invalid_grant" });
                return;
            }
            var access = new Grant { User = grant.User, Scope = grant.Scope, Lifetime = AccessTokenLifetime };
            Reply(context, 200, new Dictionary<string, object>
            {
                { "access_token", Remember(_accessTokens, access) },
                { "refresh_token", refreshToken ?? Remember(_refreshTokens, new Grant { User = grant.User, Scope = grant.Scope, Lifetime = 86400 }) },
                { "token_type", "bearer" },
                { "expires_in", access.Lifetime },
                { "scope", access.Scope },
                { "creation_time", access.Created },
                { "obsadex_id", access.User == null ? null : access.User.ObsaDexId },
                { "is_activated", access.User != null && access.User.Activated ? "true" : "false" }
            });
        }

        private void IssueSignInToken(HttpListenerContext context)
        {
            var bearer = Bearer(context);
            if (bearer != null)
            {
                var token = Remember(_signInTokens, new Grant { User = bearer.User, Scope = bearer.Scope, Lifetime = SingleUseLifetime });
                Reply(context, 200, new { Token = token });
            }
        }

        private void SendProfile(HttpListenerContext context, string[] idAndName)
        {
            var bearer = Bearer(context);
            if (bearer == null)
            {
                return;
            }
            var user = bearer.User;
            if (user == null || idAndName.Length != 2 || idAndName[0] != user.ObsaDexId)
            {
                Reply(context, 403, new { error = "forbidden" });
                return;
            }
            if (idAndName[1] != "default")
            {
                Reply(context, 404, new { error = "no_such_profile" });
                return;
            }
            var values = new Dictionary<string, string>
            {
                { "displayName", user.DisplayName }, { "email", user.Email }, { "firstName", user.FirstName },
                { "lastName", user.LastName }, { "profileImageUrl", user.PictureUrl }
            };
            Reply(context, 200, new
            {
                ProfileName = "default",
                Data = values.Where(v => v.Value != null).ToDictionary(v => v.Key, v => new { RawValue = v.Value })
            });
        }

        /// <summary>The grant of the request's bearer token; answers 401 and gives null when there is none.</summary>
        internal Grant Bearer(HttpListenerContext context)
        {
            var header = context.Request.Headers["Authorization"] ?? string.Empty;
            var grant = header.StartsWith("Bearer ", StringComparison.Ordinal) ? Find(_accessTokens, header.Substring(7)) : null;
            if (grant == null)
            {
                Reply(context, 401, new { error = "invalid_token" });
            }
            return grant;
        }

        private string Remember(Dictionary<string, Grant> store, Grant grant)
        {
            var key = Guid.NewGuid().ToString("N");
            lock (_lock)
            {
                store[key] = grant;
            }
            return key;
        }

        /// <summary>An unexpired grant, left in the store.</summary>
        private Grant Find(Dictionary<string, Grant> store, string key)
        {
            Grant grant;
            lock (_lock)
            {
                return key != null && store.TryGetValue(key, out grant) && !grant.Expired ? grant : null;
            }
        }

        /// <summary>An unexpired single-use grant, taken out of the store.</summary>
        private Grant Take(Dictionary<string, Grant> store, string key)
        {
            lock (_lock)
            {
                var grant = Find(store, key);
                if (grant != null)
                {
                    store.Remove(key);
                }
                return grant;
            }
        }

        internal static NameValueCollection ReadForm(HttpListenerRequest request)
        {
            // Parsed here: System.Web's HttpUtility would swap Mono's configuration system in the host process.
            var form = new NameValueCollection();
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                foreach (var pair in reader.ReadToEnd().Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    var parts = pair.Split(new[] { '=' }, 2);
                    form.Add(Unescape(parts[0]), parts.Length > 1 ? Unescape(parts[1]) : string.Empty);
                }
            }
            return form;
        }

        private static string Unescape(string value)
        {
            return Uri.UnescapeDataString(value.Replace('+', ' '));
        }

        internal static void Reply(HttpListenerContext context, int status, object body)
        {
            var bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(body));
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        }
    }
}
