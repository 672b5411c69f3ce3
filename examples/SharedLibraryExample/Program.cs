// The product's side of SharedLibrary.Product against the cloud stand-in (stubs/CloudServer on port
// 8085): its configuration and callbacks, the token from signing in as in SignInExample, and each
// job through its controller - export, import, managing the cloud places, the places to share to,
// choosing a share location and sharing with and without the dialog.
namespace SharedLibraryExample
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Net;
    using System.Text.RegularExpressions;
    using System.Windows.Media;
    using System.Windows.Threading;
    using Identity.Product.Services.Impl.ServerAccess;
    using Identity.Product.Services.Interfaces;
    using ObsaDex.CloudServices.Api.OAuth;
    using SharedLibrary.Product.Services.Controllers;
    using SharedLibrary.Product.UI.Interfaces;

    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            var ui = new ExampleProduct();
            var file = Path.Combine(Path.GetTempPath(), "example.mp4");
            File.WriteAllBytes(file, new byte[256 * 1024]);

            // With a user name and password the controller signs in itself (password grant).
            var export = new ExportController(ui, "ada@example.com", "analytical");
            ui.WaitFor(export.ExportFile(null, file, ui));

            // With the token the product holds.
            var token = SignIn();
            var import = new ImportController(ui, token);
            ui.WaitFor(import.ImportFile(IntPtr.Zero, ui));

            var share = new ShareController(ui, token);
            share.ManageCloudPlaces((System.Windows.Window)null);
            foreach (var place in share.GetCloudPlaces())
            {
                Console.WriteLine("Cloud place: {0}, logo {1}", place.Name, place.LogoLocation);
            }

            if (share.SelectShareLocation(IntPtr.Zero, ui) && share.CheckTargetPath(file, ui.Location))
            {
                share.ShareFileToLocation(file, ui.Location, ui);
                ui.WaitFor(ui.ShareStarted);
            }
            share.ShareFileToLocation(IntPtr.Zero, ui, ui.Location == null ? null : ui.Location.DestinationId, file);
            ui.WaitFor(ui.ShareStarted);
        }

        /// <summary>Signs in as SignInExample does: the code from the sign-in page's redirect, exchanged for a token.</summary>
        private static Identity.Product.Services.Model.Token SignIn()
        {
            IServerAccess server = new ObsaDexServer();
            server.Init(new OAuth2Credentials { ClientIdentifier = "frontend-client", ClientSecret = "frontend-secret" });
            var request = (HttpWebRequest)WebRequest.Create(server.GetSignInUrl());
            request.AllowAutoRedirect = false;
            using (var response = request.GetResponse())
            {
                return server.GetTokenAsync(Regex.Match(response.Headers["Location"], "[?&]code=([^&]+)").Groups[1].Value).Result;
            }
        }

        /// <summary>The product: its configuration, and the three callbacks, which report what they are told.</summary>
        private sealed class ExampleProduct : IUiConfiguration, IProductConfiguration, IExportProductCallback, IImportProductCallback, IShareProductCallback
        {
            private DispatcherFrame _transfer;

            public bool ShowProgressWindows => true;

            public string LanguageCode => "en-US";

            public IProductConfiguration ProductConfiguration => this;

            public string TargetServer => "Production";

            public Color HeaderColor => Colors.SteelBlue;

            public List<string> FileExtensionFilters => new List<string> { ".mp4" };

            public IUploadLocation Location { get; private set; }

            /// <summary>Set by OnShareStarted until the share ends: a share that never starts calls nothing back.</summary>
            public bool ShareStarted { get; private set; }

            /// <summary>A transfer ends through the dispatcher, so it is kept running until a callback ends it.</summary>
            public void WaitFor(bool started)
            {
                if (started)
                {
                    _transfer = new DispatcherFrame();
                    Dispatcher.PushFrame(_transfer);
                }
            }

            public void OnExportStarted(string targetFileName) => Report("Export started", targetFileName);

            public void OnExportProgressChanged(string targetFileName, int progressPercentage) => Report("Export " + progressPercentage + "%", targetFileName);

            public void OnExportCancel(string targetFileName) => End("Export cancelled", targetFileName);

            public void OnExportComplete(string targetFileName) => End("Export complete", targetFileName);

            public void OnImportStarted(string originalFileName) => Report("Import started", originalFileName);

            public void OnImportProgressChanged(string originalFileName, int progressPercentage) => Report("Import " + progressPercentage + "%", originalFileName);

            public void OnImportCancel(string originalFileName) => End("Import cancelled", originalFileName);

            public void OnImportComplete(string originalFileName, string downloadedFilePath) => End("Imported to " + downloadedFilePath, originalFileName);

            public void OnShareLocationSelected(IUploadLocation uploadLocation)
            {
                Location = uploadLocation;
                Report("Share location: destination " + uploadLocation.DestinationId + ", folder '" + uploadLocation.TargetFolderName + "'", uploadLocation.TargetFileName);
            }

            public void OnShareStarted(string targetFileName)
            {
                ShareStarted = true;
                Report("Share started", targetFileName);
            }

            public void OnShareProgressChanged(string targetFileName, int progressPercentage) => Report("Share " + progressPercentage + "%", targetFileName);

            public void OnShareCancel(string targetFileName) => End("Share cancelled", targetFileName);

            public void OnShareComplete(string targetFileName, string shareUrl) => End("Shared at " + shareUrl, targetFileName);

            private static void Report(string what, string fileName) => Console.WriteLine("{0}: {1}", what, fileName);

            private void End(string what, string fileName)
            {
                Report(what, fileName);
                ShareStarted = false;
                _transfer.Continue = false;
            }
        }
    }
}
