/*
 * Holds a user's upload settings and sign-in data, and saves them as an indented XML file through
 * DataContractSerializer. PreferencesManager keeps one shared Preferences instance. Directory must
 * be assigned first, because its setter is the only place the file path is built. Read then loads
 * the file or falls back to defaults, and Write saves the current instance back. Serialization is
 * opt-in, so only members marked DataMember reach the file.
 */
using System;
using System.Collections.Generic;
using System.Deployment.Internal;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Xml;
using Dropbox.Properties;


namespace Dropbox
{
	using System;
	/// <summary>
	/// An empty namespace keeps the XML elements free of a contract namespace.
	/// </summary>
	[DataContract(Namespace = "")]
	public class Preferences
	{
		/// <summary>
		/// These defaults apply only to objects built here. DataContractSerializer does not run
		/// this constructor when reading, so members missing from the file keep their CLR defaults
		/// (null, false, 0) instead.
		/// </summary>
		public Preferences()
		{
			SetDefaults();
			PreviousUsers = new List<Int64>();
		}

		/// <summary>
		/// Resets the account and folder settings but leaves PreviousUsers alone, so the list of
		/// users who signed in survives ClearPreferences.
		/// </summary>
		public void SetDefaults()
		{
			AccessToken = "";
			UserSecret = "";
			UploadFolderPath = "/";
			UploadFolderName = Resources.RootFolderName;
			PromptForSettings = true;
			UserEmail = "";
			UserId = 0;
			FirstRun = true;

		}


		/// <summary>
		/// With EmitDefaultValue false, a member holding its type default (FirstRun = false, UserId
		/// = 0) is not written. Reading the file back leaves that member at the same default, so
		/// the value still round-trips.
		/// </summary>
		[DataMember(IsRequired = false, EmitDefaultValue = false)]
		public string AccessToken { get; set; }

		[DataMember(IsRequired = false, EmitDefaultValue = false)]
		public string UserSecret { get; set; }

		[DataMember(IsRequired = false, EmitDefaultValue = false)]
		public string UploadFolderPath { get; set; }

		[DataMember(IsRequired = false, EmitDefaultValue = false)]
		public string UploadFolderName { get; set; }

		[DataMember(IsRequired = false, EmitDefaultValue = false)]
		public bool PromptForSettings { get; set; }

		[DataMember(IsRequired = false, EmitDefaultValue = false)]
		public bool FirstRun { get; set; }

		[DataMember(IsRequired = false, EmitDefaultValue = false)]
		public string UserEmail { get; set; }

		[DataMember(IsRequired = false, EmitDefaultValue = false)]
		public long UserId { get; set; }

		List<long> _previousUsers;
		[DataMember(IsRequired = false, EmitDefaultValue = false)]
		public List<long> PreviousUsers
		{
			get
			{
				// Created lazily because a file without a PreviousUsers element leaves the backing
				// field null after deserialization.
				return _previousUsers ?? (_previousUsers = new List<long>());
			}
			set
			{
				_previousUsers = value;
			}
		}

		/// <summary>
		/// The filename for this preferences object.
		/// </summary>
		public string FileName { get; set; }

		public bool CurrentUserHasLoggedInBefore
		{
			get
			{
				// After SetDefaults, UserId is 0, which matches only if 0 itself was added to the
				// list.
				return PreviousUsers.Contains(UserId);
			}
		}


	}//End class Preferences

	public static class PreferencesManager
	{
		private const string XmlFileName = "DropboxSettings.xml";
		private static string _pathWithFileName;
		private static string _directory;
		public static string Directory
		{
		  get{return _directory;}
		  set 
		  { 
		      _directory = value;
		      // Rebuilds the full path on every assignment; for example, "C:\Data" gives
		      // "C:\Data\DropboxSettings.xml".
		      _pathWithFileName = Path.Combine(_directory, XmlFileName);
		  }
		}
		public static Preferences Preferences { get; private set; }

		public static void Read()
		{
			// Any failure while opening or parsing, such as a corrupt file, is swallowed and
			// replaced with a fresh default Preferences, so a bad file resets the settings instead
			// of throwing.
			try
			{
				if (File.Exists(_pathWithFileName))
				{
					var ser = new DataContractSerializer(typeof(Preferences));
					using (Stream fileStream = File.Open(_pathWithFileName, FileMode.Open, FileAccess.Read))
					{
						Preferences = ser.ReadObject(fileStream) as Preferences;

					}
				}
				else
				{
					Preferences = new Preferences();
				}



			}
			catch
			{
			    Preferences = new Preferences();
			}

		}

		public static bool Write()
		{
			// Only a null Preferences, meaning Write was called before Read, raises an exception.
			// I/O and serialization errors return false instead.
			if (Preferences == null)
			{
				throw new InvalidOperationException(Resources.ErrorCannotWritePreferences);
			}
			try
			{
				// Entitize writes newlines inside values as character entities so they survive
				// reading back.
				var settings = new XmlWriterSettings() { Indent = true, NewLineHandling = NewLineHandling.Entitize };
				var ser = new DataContractSerializer(typeof(Preferences));

				if (!System.IO.Directory.Exists(Directory))
				{
					System.IO.Directory.CreateDirectory(Directory);
				}

				// FileMode.Create truncates any existing file before the new XML is written.
				using (Stream fileStream = File.Open(_pathWithFileName, FileMode.Create, FileAccess.Write))
				{

					using (XmlWriter w = XmlWriter.Create(fileStream, settings))
					{
						ser.WriteObject(w, Preferences);
					}
				}
				return true;
			}
			catch
			{
				return false;
			}
		}



		/// <summary>
		/// Deletes the user's "account" information so
		/// that when login is attempted again the user will be
		/// prompted to authorize SnagIt and to select a
		/// upload folder.  Currently this is called when
		/// the user signs out.
		/// </summary>
		public static void ClearPreferences()
		{
			// Needs Read to have run first. The result of Write is ignored, so a failed save
			// leaves the old values on disk while memory holds the defaults.
			Preferences.SetDefaults();
			Write();
		}


	}


}
