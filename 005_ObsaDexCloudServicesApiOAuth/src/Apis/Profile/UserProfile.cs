/*
 * A user's named profile as the account server returns it: values keyed by name, each holding its
 * raw text.
 */
namespace ObsaDex.CloudServices.Api.Apis.Profile
{
    using System.Collections.Generic;

    /// <summary>
    /// One named profile of a user: its values by key.
    /// </summary>
    public class UserProfile
    {
        public const string DefaultProfileName = "default";

        public string ProfileName { get; set; }

        public Dictionary<string, UserProfileValue> Data { get; set; }

        /// <summary>
        /// Key names used in Data. Data is a plain Dictionary, so indexing a key the server didn't
        /// send throws KeyNotFoundException.
        /// </summary>
        public static class DefaultKeys
        {
            public const string DisplayName = "displayName";
            public const string Email = "email";
            public const string FirstName = "firstName";
            public const string LastName = "lastName";
        }
    }

    public class UserProfileValue
    {
        public string RawValue { get; set; }
    }
}
