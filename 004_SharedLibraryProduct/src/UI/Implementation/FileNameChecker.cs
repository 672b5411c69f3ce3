using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using SharedLibrary.Product.Services.Clients;
using SharedLibrary.Product.UI.Interfaces;
using SharedLibrary.Product.UI.ViewModels;
using ObsaDex.CloudServices.Api.Apis.Library.Model;

namespace SharedLibrary.Product.UI.Implementation
{
	/// <summary>
	/// Static helpers that check export file names for forbidden characters and ask before
	/// replacing a file that already exists in the library.
	/// </summary>
	public class FileNameChecker
	{
		private const string _charsNotAllowedAtStart = "~";
		private const string _charsNotAllowedAnywhere = @"\/:*?""<>|#%";

        /// <summary>
        /// Returns true when the name is illegal, after showing the list of forbidden characters;
        /// returns false without showing anything.
        /// </summary>
        public static bool IsFilenameIllegalDisplayErrorMessage(string stringToCheck)
        {
            if (IsFilenameIllegal(stringToCheck))
            {
                MessageBox.Show(Resources.Resources.IllegalCharactersFoundErrorMessage + Environment.NewLine + GetIllegalCharactersStringToDisplay(), 
                    Resources.Resources.ExportFileMessageBoxTitle, 
                    MessageBoxButton.OK,
                    MessageBoxImage.Asterisk);
                return true;
            }
            return false;
        }
        
        // Since Illegal characters get filtered from File Name, this is passed the file name rather than the entire path name
		public static bool IsFilenameIllegal(string stringToCheck)
		{
			// Null counts as illegal. An empty string passes both checks below and is reported
			// legal.
			if (stringToCheck == null)
				return true;

            //Make sure the beginning of the string is not ~ (Tilde)
            if (stringToCheck.IndexOfAny(_charsNotAllowedAtStart.ToArray()) == 0)
            {
                // Tilde is rejected only at index 0, so "a~b" passes this check.
                return true;
            }
            //Check if the string has illegal characters
            int test = stringToCheck.LastIndexOfAny(GetIllegalCharacters());
			// Any forbidden character anywhere makes the name illegal, e.g. "a#b" finds '#' at
			// index 1.
			if (test >= 0)
				return true;

			return false;
		}

        /// <summary>
        /// Control characters are dropped because they can't be displayed. Tilde is listed too,
        /// even though it is only banned at the start.
        /// </summary>
        public static string GetIllegalCharactersStringToDisplay()
        {
            // Illegal Filename Chars has the longest set
            List<char> charList = Path.GetInvalidFileNameChars().Where(x => !char.IsControl(x)).ToList();

            // Add the additional illegal chars
            charList.AddRange(_charsNotAllowedAnywhere.ToCharArray());
            charList.AddRange(_charsNotAllowedAtStart.ToCharArray());

            // Get unique entries, even though we only sort one entry away from the defaults
            charList = charList.Distinct().ToList(); 

            // Each character gets a leading space, then the first one is trimmed, e.g. '<','>'
            // gives " < >" and then "< >".
            string output = charList.Aggregate(string.Empty, (strOut, nextChar) => strOut + " " + nextChar).Trim();
            return output;
        }

		/// <summary>
		/// Unlike the display list, this keeps control characters so they are still rejected. Tilde
		/// is left out because it is only banned at the start.
		/// </summary>
		private static char[] GetIllegalCharacters()
		{
			// Illegal Filename Chars has the longest set
            List<char> charList = new List<char>(Path.GetInvalidFileNameChars());

            // Add the additional illegal chars
            charList.AddRange(_charsNotAllowedAnywhere.ToCharArray());

            // Get unique entries, even though we only sort one entry away from the defaults
            return charList.Distinct().ToArray(); 
		}

		/// <summary>
		/// Checks the counterpart for an existing file with the same name and prompts the user before overwriting
		/// </summary>
		/// <param name="servicesProvider"></param>
		/// <param name="sourceFilePath"></param>
		/// <param name="uploadLocation"></param>
		/// <returns> True to proceed, False to cancel work</returns>
		public static bool CheckForExistingFileAndConfirmOverwrite(ILibraryClient servicesProvider, string sourceFilePath, IUploadLocation uploadLocation)
		{
			// The prompt appears only when a matching file exists; true means go ahead.
			return !DoesFileExistAtDestination(servicesProvider, uploadLocation, sourceFilePath) || ShowConfirmFileOverWriteMessage();
		}

        /// <summary>
        /// Checks the counterpart for an existing file with the same name and prompts the user before overwriting
        /// </summary>
        /// <param name="destinationVm"> </param>
        /// <param name="sourceFilePath"></param>
        /// <returns> True to proceed, False to cancel work</returns>
        public static bool CheckForExistingFileAndConfirmOverwrite(CloudDestinationVm destinationVm, string sourceFilePath)
        {
            // Only the children already loaded in the view are searched; the service is not
            // called.
            if (destinationVm.IsFolderSelected)
            {
                // have selected existing folder
                return CheckForExistingFileAndConfirmOverwrite(destinationVm.CurrentFolderSelection.Children, destinationVm.ExportFileName, sourceFilePath);
            }

            var cloudDestControlVm = destinationVm.DestinationControlVm as CloudDestinationControlVm;

            if (cloudDestControlVm != null)
            {
                // Without a folder selection, the children of the tree root are searched. If the
                // control isn't the cloud tree (e.g. the sign-in view is showing) or no root is
                // open, the answer is true without a prompt.
                foreach (var item in cloudDestControlVm.OpenPublishTreeItems)
                {
                    if (item is PublishTreeRootVm)
                    {
                        return CheckForExistingFileAndConfirmOverwrite(item.Children, destinationVm.ExportFileName, sourceFilePath);
                    }
                } 
                
                // Safety Net:
                return true;
            }
            
            return true;
        }

	    private static bool CheckForExistingFileAndConfirmOverwrite(IEnumerable<PublishTreeItemVm> collection, 
            string destinationFileName, string sourceFilePath)
	    {
            return !DoesFileExistAtDestination(collection, destinationFileName, sourceFilePath) || ShowConfirmFileOverWriteMessage();
	    }
        
        private static bool ShowConfirmFileOverWriteMessage()
        {
            return MessageBox.Show(Resources.Resources.PromptToOverwriteFile,
                Resources.Resources.ExportFileMessageBoxTitle,
                MessageBoxButton.YesNo) == MessageBoxResult.Yes;
        }

        /// <summary>
        /// Appends the source extension rather than replacing a different one: "clip" with "a.mp4"
        /// gives "clip.mp4", and "clip.mov" gives "clip.mov.mp4". The comparison is case-sensitive,
        /// so "clip.MP4" becomes "clip.MP4.mp4". An empty source extension leaves the name
        /// unchanged.
        /// </summary>
        public static string EnsureDestinationFileExtensionMatchesSource(string destinationFilename, string sourceFilePath)
        {
            string retval = destinationFilename;

            var sourceFileExtension = Path.GetExtension(sourceFilePath);

            if (Path.GetExtension(retval) != sourceFileExtension)
            {
                retval += sourceFileExtension;
            }
            return retval;
        }

		// true if file exists
		// take in an IUploadLocation object instead of creating one out of destinationid, publishid, and filename
		private static bool DoesFileExistAtDestination(ILibraryClient servicesProvider, IUploadLocation uploadLocation, string sourceFilePath)
		{
            // The extension-adjusted name goes into a new object, so the caller's location is not
            // modified.
            var updatedLocation = new UploadLocation
            {
                DestinationId = uploadLocation.DestinationId,
                PublishId = uploadLocation.PublishId,
                ShareUrl = uploadLocation.ShareUrl,
                TargetFileName = EnsureDestinationFileExtensionMatchesSource(uploadLocation.TargetFileName, sourceFilePath),
                TargetFolderName = uploadLocation.TargetFolderName
            };

			var filter = new Destination {DestinationId = updatedLocation.DestinationId};
			// if targeting root folder, PublishId might be null or Guid.Empty
			var folder = new PublishSummary { FileName = updatedLocation.TargetFileName, PublishId = updatedLocation.PublishId, PublishType = PublishType.Folder };

            // Only File entries count, and names are compared ignoring case, so "Clip.MP4" matches
            // "clip.mp4".
            var docList = servicesProvider.ListNestedPublishes(filter, folder);
            
            foreach (PublishSummary nextDoc in docList.Publishes)
			{
				if (nextDoc.PublishType == PublishType.File && 
                    string.Compare(nextDoc.FileName, updatedLocation.TargetFileName, StringComparison.OrdinalIgnoreCase) == 0)
					return true;
			}

			return false;
		}

        /// <summary>
        /// Only FilePublishVm items count, so a folder with the same name never triggers the
        /// prompt.
        /// </summary>
        private static bool DoesFileExistAtDestination(IEnumerable<PublishTreeItemVm> collection, string destinationFileName, string sourceFileName)
        {
            var updatedTargetFileName = EnsureDestinationFileExtensionMatchesSource(destinationFileName, sourceFileName);
            
            foreach (var nextVm in collection)
            {
                var child = nextVm as FilePublishVm;
                if (child != null && 
                    string.Compare(updatedTargetFileName, child.FileName, StringComparison.OrdinalIgnoreCase) == 0)
                    return true;
            }

            return false;
        }
	}
}
