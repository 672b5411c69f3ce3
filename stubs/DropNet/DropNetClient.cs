// Stand-in for the DropNet client library (not served). Instead of the cloud service it keeps the
// files in a local folder; settings are environment variables:
//   DROPNET_ROOT   the folder that holds the files (default: <temp>/DropNet)
//   DROPNET_EMAIL  the account's e-mail (default: <user name>@localhost)
//   DROPNET_UID    the account's id (default: 1)
//   DROPNET_QUOTA  the account's quota in bytes (default: 2147483648)
// Upload sessions are kept in the folder's ".dropnet" subfolder. The service's
// authorisation web page is not rebuilt: a request token counts as authorised.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using DropNet.Exceptions;
using DropNet.Helpers;
using DropNet.Models;
using RestSharp;

namespace DropNet.Helpers
{
    public static class StoreSettings
    {
        public static string Root
        {
            get { return Environment.GetEnvironmentVariable("DROPNET_ROOT") ?? Path.Combine(Path.GetTempPath(), "DropNet"); }
        }

        public static string Email
        {
            get { return Environment.GetEnvironmentVariable("DROPNET_EMAIL") ?? Environment.UserName + "@localhost"; }
        }

        public static long Number(string name, long fallback)
        {
            long value;
            return long.TryParse(Environment.GetEnvironmentVariable(name), out value) ? value : fallback;
        }
    }
}

namespace DropNet
{
    public class DropNetClient
    {
        const string StoreFolder = ".dropnet";
        readonly string _root;

        /// <summary>
        /// apiKey and appSecret are ignored here, while the real DropNet client keeps them to sign
        /// its requests to the service.
        /// </summary>
        public DropNetClient(string apiKey, string appSecret)
        {
            _root = StoreSettings.Root;
            Directory.CreateDirectory(Path.Combine(_root, StoreFolder, "uploads"));
        }

        public DropNetClient(string apiKey, string appSecret, string userToken, string userSecret)
            : this(apiKey, appSecret)
        {
            UserLogin = new UserLogin { Token = userToken, Secret = userSecret };
        }

        public UserLogin UserLogin { get; set; }

        /// <summary>
        /// A request token, for the authorisation page.
        /// </summary>
        public UserLogin GetToken()
        {
            return UserLogin = NewLogin();
        }

        /// <summary>
        /// Exchanges the request token for an access token.
        /// </summary>
        public UserLogin GetAccessToken()
        {
            if (UserLogin == null)
                throw new DropboxRestException("No request token");
            return UserLogin = NewLogin();
        }

        static UserLogin NewLogin()
        {
            return new UserLogin { Token = Guid.NewGuid().ToString("N"), Secret = Guid.NewGuid().ToString("N") };
        }

        public AccountInfo AccountInfo()
        {
            // Every file outside the .dropnet subfolder counts toward normal, and shared stays 0,
            // whereas the service reports the bytes in shared folders under shared.
            var used = new DirectoryInfo(_root).GetFiles("*", SearchOption.AllDirectories)
                .Where(f => !IsStoreFile(f.FullName)).Sum(f => f.Length);
            return new AccountInfo
            {
                email = StoreSettings.Email,
                uid = StoreSettings.Number("DROPNET_UID", 1),
                quota_info = new QuotaInfo { quota = StoreSettings.Number("DROPNET_QUOTA", 2147483648), normal = used }
            };
        }

        public MetaData GetMetaData(string path)
        {
            return GetMetaData(path, null, true, false);
        }

        /// <summary>
        /// A folder comes with its contents. The local store keeps no hashes, media info or deleted
        /// entries, so hash, includeDeleted and includeMediaInfo change nothing.
        /// </summary>
        public MetaData GetMetaData(string path, string hash, bool includeDeleted, bool includeMediaInfo)
        {
            var entry = Entry(path);
            if (entry == null)
                throw new DropboxRestException("Path '" + path + "' not found");
            if (entry.Is_Dir)
                entry.Contents = Directory.GetFileSystemEntries(LocalPath(entry.Path))
                    .Where(p => !IsStoreFile(p))
                    .Select(p => Entry(Combine(entry.Path, Path.GetFileName(p))))
                    .ToList();
            return entry;
        }

        public MetaData CreateFolder(string path)
        {
            var local = LocalPath(path);
            if (File.Exists(local) || Directory.Exists(local))
                throw new DropboxRestException("Path '" + path + "' already exists");
            Directory.CreateDirectory(local);
            return Entry(path);
        }

        public ChunkedUpload StartChunkedUpload(byte[] data)
        {
            var upload = new ChunkedUpload { UploadId = Guid.NewGuid().ToString("N") };
            return AppendChunkedUpload(upload, data);
        }

        public ChunkedUpload AppendChunkedUpload(ChunkedUpload upload, byte[] data)
        {
            using (var stream = new FileStream(UploadPath(upload), FileMode.Append))
            {
                if (stream.Position != upload.Offset)
                    throw new DropboxRestException("Wrong offset");
                stream.Write(data, 0, data.Length);
                return new ChunkedUpload { UploadId = upload.UploadId, Offset = stream.Position };
            }
        }

        public MetaData CommitChunkedUpload(ChunkedUpload upload, string path, bool overwrite)
        {
            var local = LocalPath(path);
            if (Directory.Exists(local))
                throw new DropboxRestException("Cannot write to '" + path + "'");
            // As the service does, missing parent folders are created.
            Directory.CreateDirectory(Path.GetDirectoryName(local));
            // With overwrite false and a file already at the path, File.Move throws IOException;
            // the service instead stores the upload under a renamed path such as "test (1).txt".
            if (overwrite)
                File.Delete(local);
            File.Move(UploadPath(upload), local);
            return Entry(path);
        }

        /// <summary>
        /// The link is the stored file's own address, so it opens the file.
        /// </summary>
        public ShareResponse GetShare(string path, bool shortUrl)
        {
            if (Entry(path) == null)
                throw new DropboxRestException("Path '" + path + "' not found");
            // shortUrl is ignored, whereas the service returns a shortened link when it is true.
            return new ShareResponse { Url = new Uri(LocalPath(path)).AbsoluteUri };
        }

        public void DeleteAsync(string path, Action<IRestResponse> success, Action<DropboxException> failure)
        {
            ThreadPool.QueueUserWorkItem(state =>
            {
                var local = LocalPath(path);
                if (Directory.Exists(local))
                    Directory.Delete(local, true);
                else if (File.Exists(local))
                    File.Delete(local);
                else
                {
                    failure(new DropboxRestException("Path '" + path + "' not found"));
                    return;
                }
                // success gets an empty OK response, while the real call passes the service's
                // reply, whose body holds the deleted entry's metadata.
                success(new RestResponse { StatusCode = HttpStatusCode.OK, ResponseStatus = ResponseStatus.Completed });
            });
        }

        MetaData Entry(string path)
        {
            path = Normalize(path);
            var local = LocalPath(path);
            var isDir = Directory.Exists(local);
            if (!isDir && !File.Exists(local))
                return null;
            var info = isDir ? (FileSystemInfo)new DirectoryInfo(local) : new FileInfo(local);
            return new MetaData
            {
                Name = path == "/" ? "" : info.Name,
                Path = path,
                Is_Dir = isDir,
                ModifiedDate = info.LastWriteTimeUtc
            };
        }

        static string Normalize(string path)
        {
            return "/" + (path ?? "").Trim('/');
        }

        static string Combine(string folder, string name)
        {
            return folder.TrimEnd('/') + "/" + name;
        }

        string LocalPath(string path)
        {
            return Path.Combine(_root, Normalize(path).Substring(1).Replace('/', Path.DirectorySeparatorChar));
        }

        bool IsStoreFile(string localPath)
        {
            return localPath.StartsWith(Path.Combine(_root, StoreFolder));
        }

        string UploadPath(ChunkedUpload upload)
        {
            return Path.Combine(_root, StoreFolder, "uploads", upload.UploadId);
        }
    }
}
