/*
 * Turns a legacy XML settings file, when one exists in the user working directory, into a new
 * AppSettings profile and reorganizes media stored under the old layout. PerformDataMigration
 * reads the legacy fields, creates and loads a profile keyed by the stored email, copies mapped
 * settings, and saves. It then optionally passes the blobs and media metadata to an
 * IClientDataMigration extension. After the legacy file is renamed or deleted, MigrateMedia moves
 * each XML-keyed group of media files into its own folder. Failures after the logger is resolved
 * are logged and swallowed, so the caller sees no exception from the migration body.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Prinera.Contracts;
using Prinera.Contracts.Interfaces;

namespace Prinera.Client.Utilities
{
    public class DataMigration
    {
        public static void PerformDataMigration()
        {
            // The presence of this file is the only trigger. Once it is renamed or deleted below,
            // later calls do nothing.
            string legacySettingsFile = Path.Combine(AppSettings.Instance.UserWorkingDirectory, "PrineraSettings.xml");
            
            IClientDataMigration clientDataMigration;
            ILogger logger = AppComposer.Resolve<ILogger>();
  
            // The extension is optional. Any exception from resolving it leaves it null, and both
            // extension steps below are skipped.
            try
            {
                clientDataMigration = AppComposer.Resolve<IClientDataMigration>();
            }
            catch (Exception)
            {
                clientDataMigration = null;
            }


            if (File.Exists(legacySettingsFile))
            {
                try
                {
                    logger.Log("Legacy Settings found. Migrating data");

                    XDocument doc = null;

                    using (StreamReader streReader = new StreamReader(legacySettingsFile, true))
                    {
                        doc = XDocument.Load(streReader);
                    }

                    // Every element must exist. A missing one makes .Value throw, and the outer
                    // catch logs it and abandons the rest of the migration.
                    var legacySettings = new
                    {
                        UserEmail = doc.Root.Element("UserEmail").Value,
                        Force720PResolution = doc.Root.Element("Force720PResolution").Value,
                        CameraOutputResolution = doc.Root.Element("CameraOutputResolution").Value,
                        MediaStorageLocation = doc.Root.Element("MediaStorageLocation").Value,
                        DeleteMediaAfterUpload = doc.Root.Element("DeleteMediaAfterUpload").Value,
                        UseBaselineCapture = doc.Root.Element("UseBaselineCapture").Value,
                        SuppressEditMediaIntroduction = doc.Root.Element("SuppressEditMediaIntroduction").Value,
                        ProductDefinitionEncryptedBlob = doc.Root.Element("ProductDefinitionEncryptedBlob").Value,
                        UserRegistrationBlob = doc.Root.Element("UserRegistrationBlob").Value,
                    };

                    logger.Log("Parsed legacy settings");
                    logger.Log("Creating profile for existing users");

                    // The profile is created and saved, then loaded, before any of the keys below
                    // are written.
                    AppSettings.Instance.CreateProfile(legacySettings.UserEmail);
                    AppSettings.Instance.Save();
                    AppSettings.Instance.LoadProfileData(legacySettings.UserEmail);

                    AppSettings.Instance[ "CAMERA_RESOLUTION" ] =  Convert.ToInt32(legacySettings.CameraOutputResolution);
                    // True maps to -1 and false to -2. Text that Convert.ToBoolean can't parse
                    // throws into the outer catch.
                    AppSettings.Instance[ "MV_CAM_1_RES"] = Convert.ToBoolean(legacySettings.Force720PResolution) ? -1 : -2;
                    AppSettings.Instance[ "DELETE_UPLOADED" ] = Convert.ToBoolean(legacySettings.DeleteMediaAfterUpload);
                    AppSettings.Instance[ "USE_BASELINE" ] = Convert.ToBoolean(legacySettings.UseBaselineCapture);
                    // Inverted: a legacy suppress flag of true becomes SHOW_EDIT_INTRO false.
                    AppSettings.Instance["SHOW_EDIT_INTRO"] = !Convert.ToBoolean(legacySettings.SuppressEditMediaIntroduction);
                    // Backslashes are trimmed from both ends of both paths, so "D:\Work\Media\"
                    // and "D:\Work\Media" compare equal; case is ignored too. Only a folder that
                    // differs from the default is stored as MEDIA_STORAGE_LOCATION.
                    string defaultFolder = Path.Combine(new[] { Path.Combine(AppSettings.Instance.UserWorkingDirectory, "Media") }).Trim('\\');
                    string legacySettingsFolder = legacySettings.MediaStorageLocation.Trim('\\');
                    if (!string.Equals(legacySettingsFolder, defaultFolder, StringComparison.InvariantCultureIgnoreCase))
                    {
                        AppSettings.Instance["MEDIA_STORAGE_LOCATION"] = legacySettings.MediaStorageLocation;
                    }
                    AppSettings.Instance.Save();
                    logger.Log("Profile created & saved successfully for " + legacySettings.UserEmail);

                    // The blobs are handed over as raw strings. Settings are saved again only when
                    // the extension reports success.
                    if (clientDataMigration != null)
                    {
                        logger.Log("Extension found to migrate profile data. Attempting now.");
                        bool status = clientDataMigration.MigrateProfileData(new Dictionary<string, string>
                        {
                            {"ProductDefinitionEncryptedBlob", legacySettings.ProductDefinitionEncryptedBlob},
                            {"UserRegistrationBlob", legacySettings.UserRegistrationBlob}
                        });
                        if (!status)
                        {
                            logger.Log("Extension failed to migrate profile data. Extension profile data will be ignored");
                        }
                        else
                        {
                            AppSettings.Instance.Save();
                        }
                    }

                    logger.Log("Backing up legacy settings file and deleting it");
                    // Renaming with an "_b" suffix keeps a backup. If the move fails, for instance
                    // because the backup name already exists, the file is deleted instead so the
                    // File.Exists trigger won't fire again.
                    try
                    {
                        File.Move(legacySettingsFile, legacySettingsFile + "_b");
                    }
                    catch (Exception ex)
                    {
                        logger.LogError("Failed to take backup of old settings", ex);
                        File.Delete(legacySettingsFile);
                    }

                    // Media is reorganized only when the legacy folder holds XML files. A missing
                    // folder makes GetFiles throw into the outer catch.
                    if (Directory.GetFiles(legacySettings.MediaStorageLocation, "*.xml").Any())
                    {
                        logger.Log("Migrating media files into proper folder structure");
                        MigrateMedia(legacySettings.MediaStorageLocation, AppSettings.Instance.GetValue<string>("MEDIA_STORAGE_LOCATION"));
                        logger.Log("Success: Migrated media files into proper folder structure");
                    }

                    // Metadata migration runs after the media moves and targets the destination
                    // folder.
                    if (clientDataMigration != null)
                    {
                        logger.Log("Migrating media metadata");
                        clientDataMigration.MigrateMetadata(AppSettings.Instance.GetValue<string>("MEDIA_STORAGE_LOCATION"));
                        logger.Log("Migrated media metadata");
                    }

                    logger.Log("Client Migration was success.. Whoopie!");
                }
                catch (Exception ex)
                {
                    logger.LogError("Error migrating client data", ex);
                }
            }
        }

        /// <summary>
        /// Each XML file name without its extension is a key. Non-XML files whose names start with
        /// that key move into destFolder\key, and the XML file itself moves to the root of
        /// destFolder. Example: with keys "clip1" and "clip10", the pattern "clip1*.*" also matches
        /// "clip10.mp4", and the Where filter drops it because it starts with the longer key
        /// "clip10". File.Move throws if the target already exists, and that exception propagates
        /// to the caller.
        /// </summary>
        private static void MigrateMedia(string sourceFolder, string destFolder)
        {
            string[] files = Directory.GetFiles(sourceFolder, "*.xml");
            string[] keys = files.Select(x => Path.GetFileNameWithoutExtension(x)).ToArray();

            foreach (string key in keys)
            {
                string destFolderPath = Path.Combine(destFolder, key);
                // The key folder is created even if no non-XML files belong to it.
                if (!Directory.Exists(destFolderPath)) Directory.CreateDirectory(destFolderPath);
                // Files are listed afresh for each key, so files already moved under an earlier
                // key are not seen again.
                string[] strings = Directory.GetFiles(sourceFolder, key + "*.*")
                    .Where(f => !keys.Any(k => k.Length > key.Length && k.StartsWith(key, StringComparison.OrdinalIgnoreCase)
                        && Path.GetFileName(f).StartsWith(k, StringComparison.OrdinalIgnoreCase)))
                    .ToArray();
                foreach (var file in strings)
                {
                    string ext = Path.GetExtension(file);
                    if (!string.Equals(".xml", ext, StringComparison.InvariantCultureIgnoreCase))
                    {
                        string destPath = Path.Combine(destFolderPath, Path.GetFileName(file));
                        File.Move(file, destPath);
                    }
                    else
                    {
                        string destPath = Path.Combine(destFolder, Path.GetFileName(file));
                        File.Move(file, destPath); 
                    }
                }
            }
        }
    }
}
