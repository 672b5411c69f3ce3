/*
 * Checks FileNameChecker's rules for names and extensions, and its look for an existing file
 * before upload, on a destination created through StandInLibrary. The private existence check is
 * reached by reflection so each PublishId case can be asserted without the overwrite prompt.
 */
namespace FrontEnd.Tests.SharedLibrary
{
    using System;
    using System.Reflection;
    using global::SharedLibrary.Product.Services.Clients;
    using global::SharedLibrary.Product.UI.Implementation;
    using global::SharedLibrary.Product.UI.Interfaces;
    using Xunit;

    public class FileNameCheckerTests
    {
        [Fact]
        public void NamesWithForbiddenCharactersOrALeadingTildeAreIllegal()
        {
            // null counts as illegal, and so do a leading tilde, '#' and ':'. A tilde after the
            // first character, a space and a dot are accepted.
            Assert.True(FileNameChecker.IsFilenameIllegal(null));
            Assert.True(FileNameChecker.IsFilenameIllegal("~draft"));
            Assert.True(FileNameChecker.IsFilenameIllegal("a#b"));
            Assert.True(FileNameChecker.IsFilenameIllegal("a:b"));
            Assert.False(FileNameChecker.IsFilenameIllegal("a~b c.mp4"));
        }

        [Fact]
        public void TheSourceExtensionIsAppendedUnlessTheNameHasIt()
        {
            // Only the source's extension counts, whatever its directory. "clip.mov" against a
            // .mp4 source keeps its own extension and gets ".mp4" appended, giving "clip.mov.mp4".
            Assert.Equal("clip.mp4", FileNameChecker.EnsureDestinationFileExtensionMatchesSource("clip", @"c:\a.mp4"));
            Assert.Equal("clip.mp4", FileNameChecker.EnsureDestinationFileExtensionMatchesSource("clip.mp4", "a.mp4"));
            Assert.Equal("clip.mov.mp4", FileNameChecker.EnsureDestinationFileExtensionMatchesSource("clip.mov", "a.mp4"));
        }

        [Fact]
        public void AnExistingFileIsFoundInTheRootOrAFolderWithoutAPrompt()
        {
            var client = StandInLibrary.Client();
            var destination = StandInLibrary.AddDestination("Drive");
            // The first publish of the new destination is used as a folder that does not hold the
            // file.
            var folderId = client.ListPublishes(destination).Publishes[0].PublishId;
            StandInLibrary.Publish(client, destination, Guid.Empty.ToString(), "Clip.MP4", new byte[] { 1 });

            // The check FileNameChecker runs before it prompts for an overwrite.
            var exists = typeof(FileNameChecker).GetMethod("DoesFileExistAtDestination", BindingFlags.NonPublic | BindingFlags.Static, null,
                new[] { typeof(ILibraryClient), typeof(IUploadLocation), typeof(string) }, null);
            Func<string, bool> existsIn = publishId => (bool)exists.Invoke(null, new object[]
            {
                client, new UploadLocation { DestinationId = destination.DestinationId, PublishId = publishId, TargetFileName = "clip" }, "source.mp4"
            });
            // The file was published with Guid.Empty as its parent. A null or empty PublishId
            // finds it just as that id does, and the folder's id does not. TargetFileName "clip"
            // with source "source.mp4" matches "Clip.MP4", so the extension comes from the source
            // and case is ignored.
            Assert.True(existsIn(null));
            Assert.True(existsIn(""));
            Assert.True(existsIn(Guid.Empty.ToString()));
            Assert.False(existsIn(folderId));

            // No such file: the answer is "go ahead", with no prompt.
            Assert.True(FileNameChecker.CheckForExistingFileAndConfirmOverwrite(client, "source.mp4",
                new UploadLocation { DestinationId = destination.DestinationId, PublishId = folderId, TargetFileName = "clip" }));
        }
    }
}
