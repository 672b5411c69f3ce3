/*
 * Tests the Dropbox add-in's preferences, OAuth helper, folder manager, upload settings view model
 * and request retry against a DropNet client whose folder tree lives under the directory that
 * DROPNET_ROOT names. The constructor points that variable and PreferencesManager.Directory at a
 * fresh temp folder, then reads the (missing) preferences, and Dispose deletes the folder. Tests
 * reach the store through Store, and through SignedInClient, which builds a client with user token
 * and secret already set. The folder and settings tests therefore go straight to folder calls
 * without the OAuth flow.
 */
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Threading;
using Dropbox;
using DropNet;
using DropNet.Exceptions;
using Xunit;

namespace FrontEnd.Tests.Dropbox
{
    /// <summary>
    /// The add-in over the DropNet replacement, each test with its own store and preferences
    /// folder. One class, so that the add-in's static state is not shared between parallel tests.
    /// </summary>
    public class DropboxTests : IDisposable
    {
        /// <summary>
        /// xUnit makes one instance per test, and each instance takes a new GUID, so every test
        /// starts with an empty store and no preferences file.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "dropbox-tests-" + Guid.NewGuid().ToString("N"));

        public DropboxTests()
        {
            // These variables are process-wide. The sign-in test expects this email and the id 42
            // back as the saved user, after SaveLoginInfo.
            Environment.SetEnvironmentVariable("DROPNET_ROOT", Path.Combine(_dir, "store"));
            Environment.SetEnvironmentVariable("DROPNET_EMAIL", "ann@example.test");
            Environment.SetEnvironmentVariable("DROPNET_UID", "42");
            // Directory has to be set before Read, which loads from it. With no file there,
            // Preferences comes back as the defaults that AssertDefaults checks.
            PreferencesManager.Directory = Path.Combine(_dir, "prefs");
            PreferencesManager.Read();
        }

        public void Dispose()
        {
            // The folder only exists once a test has written to the store or preferences, for
            // example not in the RequestManager tests, hence the check.
            if (Directory.Exists(_dir))
                Directory.Delete(_dir, true);
        }

        private string Store(string path)
        {
            return Path.Combine(_dir, "store", path);
        }

        private static DropNetClient SignedInClient()
        {
            return new DropNetClient("key", "secret", "token", "token-secret");
        }

        [Fact]
        public void PreferencesAreWrittenAndReadBack()
        {
            // Write is expected to return true on success. After Read, Preferences is fetched
            // again rather than reusing the old reference.
            var prefs = PreferencesManager.Preferences;
            prefs.AccessToken = "token";
            prefs.PromptForSettings = false;
            prefs.FirstRun = false;
            prefs.UploadFolderPath = "/Shots";
            prefs.UserId = 42;
            prefs.PreviousUsers.Add(42);
            Assert.True(PreferencesManager.Write());

            PreferencesManager.Read();

            prefs = PreferencesManager.Preferences;
            Assert.Equal("token", prefs.AccessToken);
            Assert.False(prefs.PromptForSettings);
            Assert.False(prefs.FirstRun);
            Assert.Equal("/Shots", prefs.UploadFolderPath);
            // This is expected true because the saved UserId, 42, is in PreviousUsers.
            Assert.True(prefs.CurrentUserHasLoggedInBefore);
        }

        [Fact]
        public void MissingOrBrokenPreferencesGiveDefaults()
        {
            AssertDefaults(PreferencesManager.Preferences);

            Directory.CreateDirectory(PreferencesManager.Directory);
            // A truncated XML document: Read is expected to fall back to defaults, as for a
            // missing file, and not to throw.
            File.WriteAllText(Path.Combine(PreferencesManager.Directory, "DropboxSettings.xml"), "<Preferences><AccessToken>");
            PreferencesManager.Read();

            AssertDefaults(PreferencesManager.Preferences);
        }

        private static void AssertDefaults(Preferences prefs)
        {
            // The defaults are an empty token, the root "/" as upload folder, prompting and first
            // run both on, and no previous users.
            Assert.Equal("", prefs.AccessToken);
            Assert.Equal("/", prefs.UploadFolderPath);
            Assert.True(prefs.PromptForSettings);
            Assert.True(prefs.FirstRun);
            Assert.Empty(prefs.PreviousUsers);
        }

        [Fact]
        public void SigningOutClearsTheAccountButKeepsPreviousUsers()
        {
            var prefs = PreferencesManager.Preferences;
            prefs.AccessToken = "token";
            prefs.UserEmail = "ann@example.test";
            prefs.UserId = 42;
            prefs.PreviousUsers.Add(42);

            // Reading after ClearPreferences shows that the cleared account was written to the
            // file. PreviousUsers still holds 42, while token, email and id are reset to "" and 0.
            PreferencesManager.ClearPreferences();
            PreferencesManager.Read();

            prefs = PreferencesManager.Preferences;
            Assert.Equal("", prefs.AccessToken);
            Assert.Equal("", prefs.UserEmail);
            Assert.Equal(0, prefs.UserId);
            Assert.Equal(new long[] { 42 }, prefs.PreviousUsers);
        }

        [Fact]
        public void StoredTokenAuthenticatesAndLoginInfoIsSaved()
        {
            // Fresh default preferences hold no token, so a helper built on them is not
            // authenticated.
            Assert.False(new OAuthHelper(PreferencesManager.Preferences).IsAuthenticated);

            var helper = new OAuthHelper(PreferencesManager.Preferences);
            // GetToken fetches a request token. SaveLoginInfo is then expected to trade it for a
            // different access token and store token, secret, email and id in Preferences.
            var requestToken = helper.Client.GetToken().Token;
            helper.SaveLoginInfo();

            var prefs = PreferencesManager.Preferences;
            Assert.NotEqual("", prefs.AccessToken);
            Assert.NotEqual(requestToken, prefs.AccessToken);
            Assert.NotEqual("", prefs.UserSecret);
            Assert.Equal("ann@example.test", prefs.UserEmail);
            Assert.Equal(42, prefs.UserId);

            // A second helper built only from the saved preferences is authenticated, and its
            // client carries the stored token.
            var stored = new OAuthHelper(prefs);
            Assert.True(stored.IsAuthenticated);
            Assert.Equal(prefs.AccessToken, stored.Client.UserLogin.Token);
        }

        [Fact]
        public void FolderHierarchyListsTheFoldersWithTheirPathsAndLeavesOutFiles()
        {
            var client = SignedInClient();
            client.CreateFolder("/Shots");
            File.WriteAllText(Store("a.png"), "a");
            // a.png is written straight into the store root, so the single child of "/" also shows
            // that files are left out of the hierarchy.
            DropboxFolderManager.Instance.Initialize(client);

            var roots = DropboxFolderManager.Instance.GetFullDriveHierarchy();

            var root = Assert.Single(roots);
            Assert.Equal("/", root.Id);
            var folder = Assert.Single(root.Items);
            Assert.Equal("Shots", folder.Name);
            Assert.Equal("/Shots", folder.Id);
        }

        [Fact]
        public void ObsaDexFolderIsMadeOnlyForAFirstTimeUser()
        {
            DropboxFolderManager.Instance.Initialize(SignedInClient());
            var prefs = PreferencesManager.Preferences;
            prefs.UserId = 42;
            prefs.PreviousUsers.Add(42);

            // With the user's id in PreviousUsers, the call returns false and creates nothing.
            // After Clear, the user counts as new: the folder appears in the store and becomes the
            // upload folder, by path and by name.
            Assert.False(DropboxFolderManager.Instance.CreateAndSelectObsaDexFolder());
            Assert.False(Directory.Exists(Store("ObsaDex")));

            prefs.PreviousUsers.Clear();
            Assert.True(DropboxFolderManager.Instance.CreateAndSelectObsaDexFolder());
            Assert.True(Directory.Exists(Store("ObsaDex")));
            Assert.Equal("/ObsaDex", prefs.UploadFolderPath);
            Assert.Equal("ObsaDex", prefs.UploadFolderName);
        }

        [Fact]
        public void UploadSettingsOnFirstRunPickTheObsaDexFolderAndDropInvalidCharacters()
        {
            var client = SignedInClient();
            DropboxFolderManager.Instance.Initialize(client);
            PreferencesManager.Preferences.UserId = 42;

            // The name "a/b:c?" is expected to become "abc", with '/', ':' and '?' dropped.
            var vm = new DropboxUploadSettingsVm(true, client, "a/b:c?");
            // Folders load on another thread. Polling at most 100 times at 50 ms gives it about
            // five seconds before the asserts.
            for (var i = 0; i < 100 && !vm.DoneLoadingFolders; i++)
                Thread.Sleep(50);

            Assert.Equal("abc", vm.FileName);
            Assert.True(vm.DoneLoadingFolders);
            Assert.Equal("ObsaDex", vm.FolderName);
            // Reading back from disk shows that the view model wrote the first-run choices, not
            // just changed them in memory.
            PreferencesManager.Read();
            Assert.False(PreferencesManager.Preferences.FirstRun);
            Assert.Equal("/ObsaDex", PreferencesManager.Preferences.UploadFolderPath);
            Assert.True(PreferencesManager.Preferences.CurrentUserHasLoggedInBefore);

            // Background work runs in the add-in's UI culture, not a fixed one.
            CultureInfo culture = null;
            // The event lets the test wait up to five seconds for the background delegate. WaitOne
            // returns false on timeout, which fails the assert.
            var done = new ManualResetEvent(false);
            AsyncHelper.Invoke(() => { culture = Thread.CurrentThread.CurrentUICulture; done.Set(); });
            Assert.True(done.WaitOne(5000));
            Assert.Equal(CultureInfo.CurrentUICulture, culture);
        }

        [Fact]
        public void RequestSucceedsAfterAWebException()
        {
            var calls = 0;

            // The first call throws a WebException and the second returns normally, so DoRequest
            // is expected to retry once, report true, and leave calls at 2.
            var ok = RequestManager.DoRequest(() =>
            {
                if (++calls == 1)
                    throw new WebException("timeout");
            });

            Assert.True(ok);
            Assert.Equal(2, calls);
        }

        [Fact]
        public void RefusedRequestIsRethrown()
        {
            var calls = 0;

            // Metadata for a path that is not in the store gives a DropboxRestException. It is not
            // retried: the action runs once and the exception reaches the caller.
            Assert.Throws<DropboxRestException>(() => RequestManager.DoRequest(() =>
            {
                calls++;
                SignedInClient().GetMetaData("/missing");
            }));
            Assert.Equal(1, calls);
        }
    }
}
