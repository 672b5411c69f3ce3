namespace SharedLibrary.Product.UI.Implementation
{
    using System.IO;
    using ObsaDex.CloudServices.Api.Apis.Library.Model;
    using SharedLibrary.Product.Services.NativeInterop;

    /// <summary>Whether the temp folder's drive has room for a number of copies of a file.</summary>
    public static class DiskSpaceChecker
    {
        public static bool TempFolderHasSpaceForCopy(string file, int copies)
        {
            return TempFolderHasSpace(new FileInfo(file).Length, copies);
        }

        public static bool TempFolderHasSpaceForCopy(PublishDetail publishDetail, int copies)
        {
            return TempFolderHasSpace(publishDetail.Size, copies);
        }

        /// <summary>A drive whose free space cannot be read counts as full.</summary>
        private static bool TempFolderHasSpace(long size, int copies)
        {
            ulong available, total, free;
            return NativeMethods.GetDiskFreeSpaceEx(Path.GetTempPath(), out available, out total, out free)
                && available >= (ulong)size * (ulong)copies;
        }
    }
}
