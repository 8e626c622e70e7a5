/*
 * Builds paths for the local data files, all rooted at DatabaseFolder, which is the user's
 * Documents folder unless a subclass overrides it. Per-user files are named by the SHA1 string
 * that IEncrypter produces from the user key. GetCreatedDataXmlForAllUsers lists the top-level
 * .xml files in that folder minus the server, shared and app option files, leaving the per-user
 * database files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SelveVia.Enums;
using SelveVia.Interfaces;

namespace SelveVia.IO
{
	public class PathManager : IPathManager
	{
		/// <summary>
		/// Virtual, and every other path here is combined from it, so overriding it moves them all.
		/// </summary>
		public virtual string DatabaseFolder
		{
			get
			{
				return Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
			}
		}

		public string LocalAppOptionsPath
		{
			get
			{
				return Path.Combine(DatabaseFolder, "appoptions.xml");
			}
		}

		/// <summary>
		/// Return the path to the local Db for a particular user
		/// </summary>
		public virtual string GetLocalUserDataDbPathFor(string userKey)
		{
			if (string.IsNullOrEmpty(userKey))
			{
				throw new ArgumentException("The userKey cannot be null or empty");
			}

			// Hashed without case folding, so "Bob" and "bob" get different database files but the
			// same settings file.
			string encryptedUserkey = Container.Get<IEncrypter>().EncryptStringToSha1(userKey);

			return Path.Combine(this.DatabaseFolder, encryptedUserkey + ".xml");
		}

		/// <summary>
		/// Return the path to the settings file for a particular user
		/// </summary>
		public string GetLocalUserSpecificSettingsPathFor(string userKey)
		{
			if (string.IsNullOrEmpty(userKey))
			{
				throw new ArgumentException("The userKey cannot be null or empty");
			}

			// Lowercasing before hashing makes the settings file name independent of the case of
			// userKey.
			userKey = userKey.ToLowerInvariant();

			string encryptedUserkey = Container.Get<IEncrypter>().EncryptStringToSha1(userKey);

			return Path.Combine(this.DatabaseFolder, "Settings", encryptedUserkey + ".json");
		}

		public  string GetLocalServerDataDbPath(ServerDataType serverDataType)
		{
			// Only the All file sits directly in DatabaseFolder; Assets and Documents go in a
			// ServerData subfolder, and any other value throws.
			switch (serverDataType)
			{
				case ServerDataType.All:
					return Path.Combine(DatabaseFolder, "serverdata.xml");
				case ServerDataType.Assets:
					return Path.Combine(DatabaseFolder, "ServerData", "assets.xml");
				case ServerDataType.Documents:
					return Path.Combine(DatabaseFolder, "ServerData", "documents.xml");
				default:
					throw new NotImplementedException("Need to handle " + serverDataType.ToString());

			}
		}

		public virtual string LocalSharedUserPath
		{
			get
			{
				return Path.Combine(this.DatabaseFolder, "shareddata.xml");
			}
		}

		public virtual IEnumerable<string> GetCreatedDataXmlForAllUsers()
		{
			var result = new List<string>();

			// GetFiles is not recursive, so files under Settings and ServerData are not included.
			if (Directory.Exists(DatabaseFolder))
			{
				result.AddRange(Directory.GetFiles(DatabaseFolder));
				// List.Remove matches exact strings, which works because GetFiles prefixes names
				// with DatabaseFolder just as Path.Combine does.
				result.Remove(this.GetLocalServerDataDbPath(ServerDataType.All));
				result.Remove(this.LocalSharedUserPath);
				result.Remove(this.LocalAppOptionsPath);
				// Runs last and drops every non-.xml file such as last.crash, comparing the
				// extension case-insensitively.
				result.RemoveAll(s => !s.ToLowerInvariant().EndsWith(".xml"));
			}

			return result;
		}

		public string LastCrashFileName
		{
			get
			{
				return Path.Combine(DatabaseFolder, "last.crash");
			}
		}
	}
}
