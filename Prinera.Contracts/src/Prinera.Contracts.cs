/*
 * Keeps the program's settings in one shared in-memory key/value store and saves per-user copies
 * of them in an XML file under the user's working directory. The static constructor builds the
 * single Instance and seeds it with constants, defaults and deployment values.
 * CheckProfileSettings must run next, because it fixes the file path and makes sure the file
 * parses. Each profile operation reloads the file, decrypts the root element's text into a
 * <Profiles> element, edits it, and writes it back encrypted as the root's text. A profile holds
 * an App section, copied to and from the store, and an Extension section, exchanged with
 * IConfigManager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.IO;
using System.Security.Cryptography;
using Microsoft.Practices.ObjectBuilder2;

using Prinera.Contracts.Utilities;
using Prinera.Contracts.Deployment;
using Prinera.Contracts.Interfaces.AppConfig;
using Prinera.Contracts.Interfaces.Authentication;
using Prinera.Contracts.Interfaces;

namespace Prinera.Contracts
{
    /// <summary>
    /// Singleton class. 
    /// Elements are accessed as: AppSettings.Instance["SomeElement"]; AppSettings.Instance.GetValue<bool>("SomeElement")
    /// </summary>
    public class AppSettings    
    {
        #region Fields
        /// <summary>
        /// Every setting lives here under its string key as a boxed string, int or bool. Readers
        /// must know the stored type, since GetValue&lt;T&gt; unboxes directly and an int read as
        /// bool comes back false.
        /// </summary>
        private Dictionary<string, object> _store = new Dictionary<string, object>();
        /// <summary>
        /// Full path of the profile file. It stays null until CheckProfileSettings sets it, so
        /// every profile method depends on that call happening first.
        /// </summary>
        private string _profileSettingsFile;
        /// <summary>
        /// Keys the indexer refuses to set. LoadAppSettings fills slots 0 to 2 and writes those
        /// keys straight into _store. The other slots stay null, so a null key also matches and is
        /// refused.
        /// </summary>
        private readonly string[] _constants = new string[30];

        private const string AppSettingsFileName = "AppSettings.xml";
        /// <summary>
        /// Joined with UserWorkingDirectory in CheckProfileSettings to form the profile file path.
        /// </summary>
        private const string ProfileSettingsFileName = "ProfileSettings.xml";
        #endregion

        #region Constructors
        /// <summary>
        /// Runs once, before the first use of any static member, so Instance is built as soon as
        /// the class is touched. If loading fails, Instance is left null instead of the exception
        /// escaping.
        /// </summary>
        static AppSettings()
        {
            LoadAppSettings();
        }

        /// <summary>
        /// A new object starts with an empty store and no constants; only Instance is seeded.
        /// GetDefaultProfileXml uses a separate instance as a scratch holder for defaults.
        /// </summary>
        public AppSettings()
		{	
		}
        #endregion

        #region Public Methods
        /// <summary>
        /// Gets AppSetting value by key - not strongly typed - requires casting
        /// </summary>
        /// <param name="key">AppSettings key</param>
        /// <returns>AppSettings Value</returns>
        public object this[string key]
        {
            get
            {
                // A missing key yields null instead of throwing, but a null key still throws from
                // ContainsKey.
                if (!_store.ContainsKey(key)) return null;
                return _store[key];
            }
            set
            {
                // Protected keys are refused before the write. Otherwise the value is added or
                // replaced with no type check, so a later GetValue<T> asking for a different type
                // returns default.
                if (_constants.Contains(key)) throw new InvalidOperationException("This cannot be set");
                _store[key] = value;
            }
        }

        /// <summary>
        /// Obtains app setting value by key, strongly typed
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="key">AppSettings key</param>
        /// <returns>A strongly typed value or default(T) if the value not found.</returns>
        public T GetValue<T>(string key)
        {
            try
            {
                // Unboxing needs the exact stored type. For example, the int 0 under
                // SCREEN_RESOLUTION read as GetValue<long> or GetValue<bool> fails the cast.
                return (T)_store[key];
            }
            catch
            {
                // Any failure (a missing key, a null key or a type mismatch) is swallowed and
                // default(T) returned. So false, 0 or null can mean either a real stored value or
                // no value at all.
                return default(T);
            }
        }

        /// <summary>
        /// Create empty ProfileSettings.xml
        /// </summary>
        public void CreateProfileSettings()
        {
            try
            {
                // Writes a bare <Settings> root with no text, which GetProfileElement reads as no
                // profiles. An existing file is overwritten.
                File.WriteAllText(_profileSettingsFile, "<Settings></Settings>");
            }
            catch(Exception ex)
            {
                // Failures, including a null path before CheckProfileSettings has run, are logged
                // and not rethrown, so the caller gets no signal that the file was not written.
                DependencyInjector.Resolve<ILogger>().LogError("ProfileSettings", ex);
            }
        }

        /// <summary>
        /// If working directory is defined then a ProfileSettings.xml will exists in working directory
        /// if this file does not exists or if format is corrupt it will be recreated 
        /// </summary>
        /// <exception cref="Exception">If working directory does not exists</exception>  
        public void CheckProfileSettings()
        {
            // A null or empty working directory throws a plain Exception. A missing directory is
            // created, so the later file write has a parent.
            if (!string.IsNullOrEmpty(UserWorkingDirectory))
            {
                // is the directory exists if not create it
                if (!Directory.Exists(UserWorkingDirectory))
                {
                    Directory.CreateDirectory(UserWorkingDirectory);
                }
            }
            else
            {
                throw new Exception("User's Working Directory is not known.");
            }
            // Sets the path that every other profile method reads; this is the only place it is
            // assigned.
            _profileSettingsFile = Path.Combine(UserWorkingDirectory, ProfileSettingsFileName);
            if (!File.Exists(_profileSettingsFile))
            {
                CreateProfileSettings();
            }
            else
            {
                try
                {
                    // Loading only checks that the file is well-formed XML. The encrypted contents
                    // are not decrypted here, so an undecryptable profile list is handled later by
                    // GetProfileElement.
                    XDocument document = XDocument.Load(_profileSettingsFile);
                    if (document.Root == null)
                        throw new FileFormatException("Error parsing Profile settings, doc root element is null");
                }
                catch (Exception ex)
                {
                    // Any load failure replaces the file with an empty one, dropping every stored
                    // profile.
                    DependencyInjector.Resolve<ILogger>().LogError("ProfileSettings", ex);
                    CreateProfileSettings();
                }
            }
        }

        /// <summary>
        /// Goes through profiles and loads the first active profile
        /// </summary>
        /// <returns>Falses if their is no active profile</returns>
        /// <exception cref="InvalidDataException">If profile is corrupt</exception>
        public bool LoadProfileData()
        {
            // The file is read fresh on every call, so edits saved by other profile methods are
            // seen, while changes held only in memory are not.
            var document = XDocument.Load(_profileSettingsFile);
            // GetProfileElement yields an empty <Profiles> when the root text is empty or cannot
            // be decrypted and parsed. In that case no profile is active and the method returns
            // false.
            var profileData = GetProfileElement(document.Root).Elements().ToArray();
            
            // if we don't have any active profiles
            if (!profileData.Any(x => x.Attribute("Active") != null && x.Attribute("Active").Value == "true")) return false;

            // get first active profile
            var activeData = profileData.First(x => x.Attribute("Active") != null && x.Attribute("Active").Value == "true");
            // The Active match is exact and case-sensitive, so only the text "true" counts. The
            // first such profile is taken, and if it has no App child this throws instead of
            // moving on to the next active one.
            if (activeData.Element("App") == null)
                throw new InvalidDataException("Profile information is corrupt"); //fatal

            // load app data
            activeData.Element("App").Elements().ForEach(x =>
            {
                // Each App child is copied into Instance under its element name and converted
                // according to the group it falls in. Names not listed are skipped and keep their
                // current value in the store.
                switch (x.Name.ToString())
                {
                    case "USER_EMAIL":
                    case "CUSTOMER_ID":
                    case "PARTNER_EXTENSION":
                    case "MEDIA_STORAGE_LOCATION":
                    case "APP_USER_AUTH_DATA":
                    case "PREF_MIC":
                    case "PREF_CAM":
                    case "MV_CAM_1":
                    case "MV_CAM_2":
                    case "MV_CAM_3":
                    case "MV_PPT_FILE":
                    case "MV_MIC":
                    case "LICENSE_ACCESSCODE":
                    case "LICENSE_ORG":
                    case "LICENSE_PRODUCT":
                    case "PRINERA_VIMEO_TOKEN":
                    case "PRINERA_YOUTUBE_TOKEN":
                        // String settings are stored as the raw element text, so an empty element
                        // gives an empty string.
                        Instance[x.Name.ToString()] = x.Value;
                        break;
                    case "MV_REC_SCREEN":
                    case "MV_SCREEN_HQ":
                    case "MV_REC_PPT":
                    case "MV_REC_AUDIO":
                        // Convert.ToBoolean accepts "true" or "false" in any case, matching what
                        // GetProfileXml writes. Any other text throws FormatException out of the
                        // method, and values copied before it stay in the store.
                        Instance[x.Name.ToString()] = Convert.ToBoolean(x.Value);
                        break;
                    case "MV_CAM_1_RES":
                    case "MV_CAM_2_RES":
                    case "MV_CAM_3_RES":
                    case "MV_CAM_1_RES_STR":
                    case "MV_CAM_2_RES_STR":
                    case "MV_CAM_3_RES_STR":
                    case "MV_SCREEN_IX":
                    case "CAMERA_RESOLUTION":
                        // Integer settings throw FormatException on empty or non-numeric text, for
                        // example an empty MV_CAM_1_RES element.
                        Instance[x.Name.ToString()] = Convert.ToInt32(x.Value);
                        break;
                    case "SCREEN_RESOLUTION":
                        // Only the text "0" maps to 0; any other text, such as "2" or an empty
                        // string, becomes 1.
                        Instance[x.Name.ToString()] = x.Value == "0" ? 0 : 1;
                        break;
                    case "APP_USER_RECORD_TIME_LIMIT":
                        Instance[x.Name.ToString()] = Convert.ToInt32(x.Value);
                        break;
                    case "DELETE_UPLOADED":
                    case "USE_BASELINE":
                    case "MIX_AUDIO":
                    case "SHOW_EDIT_INTRO":
                    case "APP_CAN_DISBALE_EDIT_BRANDING":
                    case "APP_DONT_SCREEN_AREA_MSG":
                    case "APP_SHOW_UPDATE_NOTICE":
                        Instance[x.Name.ToString()] = Convert.ToBoolean(x.Value);
                        break;
                }
            });

            // load ext data
            var data = GetExtensionData(activeData);
            // Extension name/value pairs go to IConfigManager after the App values are in place.
            DependencyInjector.Resolve<IConfigManager>().DeSerialize(data);

            // True means the active profile's App values now sit in Instance and its extension
            // data has been handed over.
            return true;
        }

        /// <summary>
        /// Goes through profiles and loads the given profile
        /// </summary>
        /// <returns>Falses if their is no profile for the user</returns>
        /// <exception cref="InvalidDataException">If profile is corrupt</exception>
        public bool LoadProfileData(string user)
        {
            // Works like the parameterless overload, but picks the first profile whose
            // App/USER_EMAIL text equals user exactly, active or not. The Active flag is left
            // unchanged.
            var document = XDocument.Load(_profileSettingsFile);
            var profileData = GetProfileElement(document.Root).Elements().ToArray();

            // if we don't have any profiles
            if (!profileData.Any(x => x.Element("App").Element("USER_EMAIL") != null && x.Element("App").Element("USER_EMAIL").Value == user)) return false;

            // get the user's profile
            var activeData = profileData.First(x => x.Element("App").Element("USER_EMAIL") != null && x.Element("App").Element("USER_EMAIL").Value == user);
            if (activeData.Element("App") == null)
                throw new InvalidDataException("Profile information is corrupt"); //fatal

            // load app data
            activeData.Element("App").Elements().ForEach(x =>
            {
                // The conversions match the parameterless overload case for case. A change to one
                // switch needs the same change in the other and in GetProfileXml.
                switch (x.Name.ToString())
                {
                    case "USER_EMAIL":
                    case "CUSTOMER_ID":
                    case "PARTNER_EXTENSION":
                    case "MEDIA_STORAGE_LOCATION":
                    case "APP_USER_AUTH_DATA":
                    case "PREF_MIC":
                    case "PREF_CAM":
                    case "MV_CAM_1":
                    case "MV_CAM_2":
                    case "MV_CAM_3":
                    case "MV_PPT_FILE":
                    case "MV_MIC":
                    case "LICENSE_ACCESSCODE":
                    case "LICENSE_ORG":
                    case "LICENSE_PRODUCT":
                    case "PRINERA_VIMEO_TOKEN":
                    case "PRINERA_YOUTUBE_TOKEN":
                        Instance[x.Name.ToString()] = x.Value;
                        break;
                    case "MV_REC_SCREEN":
                    case "MV_SCREEN_HQ":
                    case "MV_REC_PPT":
                    case "MV_REC_AUDIO":
                        Instance[x.Name.ToString()] = Convert.ToBoolean(x.Value);
                        break;
                    case "MV_CAM_1_RES":
                    case "MV_CAM_2_RES":
                    case "MV_CAM_3_RES":
                    case "MV_CAM_1_RES_STR":
                    case "MV_CAM_2_RES_STR":
                    case "MV_CAM_3_RES_STR":
                    case "MV_SCREEN_IX":
                    case "CAMERA_RESOLUTION":
                        Instance[x.Name.ToString()] = Convert.ToInt32(x.Value);
                        break;
                    case "SCREEN_RESOLUTION":
                        Instance[x.Name.ToString()] = x.Value == "0" ? 0 : 1;
                        break;
                    case "APP_USER_RECORD_TIME_LIMIT":
                        Instance[x.Name.ToString()] = Convert.ToInt32(x.Value);
                        break;
                    case "DELETE_UPLOADED":
                    case "USE_BASELINE":
                    case "MIX_AUDIO":
                    case "SHOW_EDIT_INTRO":
                    case "APP_CAN_DISBALE_EDIT_BRANDING":
                    case "APP_DONT_SCREEN_AREA_MSG":
                    case "APP_SHOW_UPDATE_NOTICE":
                        Instance[x.Name.ToString()] = Convert.ToBoolean(x.Value);
                        break;
                }
            });
            // load ext data
            var data = GetExtensionData(activeData);
            DependencyInjector.Resolve<IConfigManager>().DeSerialize(data);

            return true;
        }

        /// <summary>
        /// Kind of check to see if we need login
        /// </summary>
        /// <returns></returns>
        public bool HasActiveProfile()
        {
            // Reads and decrypts the file and looks only at the Active attribute; no settings are
            // loaded.
            var document = XDocument.Load(_profileSettingsFile);
            var profiles = GetProfileElement(document.Root).Elements().ToArray();

            // An empty or undecryptable file gives false, since GetProfileElement returns no
            // profiles.
            return profiles.Any(x => x.Attribute("Active") != null && x.Attribute("Active").Value == "true");
        }

        /// <summary>
        /// Removes active profile
        /// </summary>
        /// <exception cref="InvalidOperationException">It the profile does not exist</exception>  
        public void RemoveActiveProfile()
        {
            var document = XDocument.Load(_profileSettingsFile);
            var profilesElement = GetProfileElement(document.Root);
            // The existence check uses the current USER_EMAIL from Instance. So this throws when
            // that user has no profile, even if some other profile is active.
            var profiles = profilesElement.Elements().ToArray();

            // if we don't have any profiles
            if (!profiles.Any(x => x.Element("App").Element("USER_EMAIL") != null && x.Element("App").Element("USER_EMAIL").Value == Instance.GetValue<string>("USER_EMAIL"))) throw new InvalidOperationException("Profile doesn't exist");

            // set all to false
            profilesElement.Elements().ForEach(x => x.RemoveAttributes());
            // Every profile has all its attributes stripped, so none stays active. Setting
            // Root.Value replaces the root's child nodes with one text node holding the encrypted
            // list, which is the form GetProfileElement reads back.
            document.Root.Value = GetEncryptedProfiles(profilesElement);
            // Overwrites the whole file. If encryption fails it throws first, so the file keeps
            // its previous contents.
            document.Save(_profileSettingsFile);
        }

        /// <summary>
        /// Checks if user profile exits
        /// </summary>
        /// <returns></returns>
        public bool UserProfileExists()
        {
            // Looks up the current USER_EMAIL held in Instance. After InitDefaults that value is
            // empty, so it matches only a profile saved with an empty email element.
            var document = XDocument.Load(_profileSettingsFile);
            var profiles = GetProfileElement(document.Root).Elements().ToArray();

            return profiles.Any(x => x.Element("App").Element("USER_EMAIL") != null && x.Element("App").Element("USER_EMAIL").Value == Instance.GetValue<string>("USER_EMAIL"));
        }

        /// <summary>
        /// Checks if user profile exits
        /// </summary>
        /// <returns></returns>
        public bool UserProfileExists(string user)
        {
            // Case-sensitive exact match on the given address.
            var document = XDocument.Load(_profileSettingsFile);
            var profiles = GetProfileElement(document.Root).Elements().ToArray();

            return profiles.Any(x => x.Element("App").Element("USER_EMAIL") != null && x.Element("App").Element("USER_EMAIL").Value == user);
        }

        /// <summary>
        /// If the profiles exists make it the active one
        /// </summary>
        /// <exception cref="InvalidOperationException">If there is no profile to switch to</exception>
        public void SetActiveProfile()
        {
            // The profile to activate is chosen by the current USER_EMAIL in Instance.
            var document = XDocument.Load(_profileSettingsFile);
            var profilesElement = GetProfileElement(document.Root);
            var profiles = profilesElement.Elements().ToArray();

            // if we don't have any profiles
            if (!profiles.Any(x => x.Element("App").Element("USER_EMAIL") != null && x.Element("App").Element("USER_EMAIL").Value == Instance.GetValue<string>("USER_EMAIL")))
                throw new InvalidOperationException("Profile doesn't exist");

            // set all to false
            profilesElement.Elements().ForEach(x => x.RemoveAttributes());
            // profiles holds the same XElement objects as the tree, so setting the attribute here
            // changes the profile inside profilesElement that is then encrypted. Clearing first
            // leaves only this profile active, and RemoveAttributes also drops any other attribute
            // a profile had.
            profiles.First(x => x.Element("App").Element("USER_EMAIL") != null && x.Element("App").Element("USER_EMAIL").Value == Instance.GetValue<string>("USER_EMAIL")).SetAttributeValue("Active", "true");
            document.Root.Value = GetEncryptedProfiles(profilesElement);
            document.Save(_profileSettingsFile);
        }

        /// <summary>
        /// If the profile exists make it the active one
        /// </summary>
        /// <param name="user"></param>
        /// <exception cref="InvalidOperationException">If there is no profile to switch to</exception>
        public void SetActiveProfile(string user)
        {
            var document = XDocument.Load(_profileSettingsFile);
            var profilesElement = GetProfileElement(document.Root);            
            var profiles = profilesElement.Elements().ToArray();

            // if we don't have any profiles
            if (!profiles.Any(x => x.Element("App").Element("USER_EMAIL") != null && x.Element("App").Element("USER_EMAIL").Value == user))
                throw new InvalidOperationException("Profile doesn't exist");

            // set all to false
            profilesElement.Elements().ForEach(x => x.RemoveAttributes());
            // Same steps as the parameterless overload with the given address; after saving,
            // exactly one profile carries Active="true".
            profiles.First(x => x.Element("App").Element("USER_EMAIL") != null && x.Element("App").Element("USER_EMAIL").Value == user).SetAttributeValue("Active", "true");
            document.Root.Value = GetEncryptedProfiles(profilesElement);
            document.Save(_profileSettingsFile);
        }

        /// <summary>
        /// Save ProfileSetting.xml
        /// </summary>
        public void Save()
        {
            // Writes the in-memory settings back to the current user's profile, creating one when
            // none matches USER_EMAIL.
            var document = XDocument.Load(_profileSettingsFile);
            var profilesElement = GetProfileElement(document.Root);
            var profiles = profilesElement.Elements().ToArray();

            // CreateProfile reloads the file itself and throws if a matching profile exists. It
            // runs only when this check found none.
            if (!profiles.Any(x => x.Element("App").Element("USER_EMAIL") != null && x.Element("App").Element("USER_EMAIL").Value == Instance.GetValue<string>("USER_EMAIL")))
            {
                // if user does not have a profile create it
                CreateProfile();
            }
            else
            {
                // This lookup reads App/USER_EMAIL from each profile in turn until one matches, so
                // the profiles it reaches need both elements.
                var userProfile = profiles.First(x => x.Element("App").Element("USER_EMAIL").Value == Instance.GetValue<string>("USER_EMAIL"));
                // Extension values come from IConfigManager now, not from the file, so Save
                // records whatever the config manager currently holds.
                var extentionData = DependencyInjector.Resolve<IConfigManager>().Serialize().Select(x => new XElement(x.Key, x.Value)).ToArray();

                var appData = GetProfileXml();

                // RemoveNodes drops the old App and Extension children but keeps attributes, so an
                // Active flag survives the save.
                userProfile.RemoveNodes();
                userProfile.Add(new XElement("App", appData));
                userProfile.Add(new XElement("Extension", extentionData));
                document.Root.Value = GetEncryptedProfiles(profilesElement);
                document.Save(_profileSettingsFile);
            }
        }

        /// <summary>
        /// Create profile based on current values stored in AppSettings, AppSettings must be configured correctly
        /// </summary>
        /// <exception cref="InvalidOperationException">If Profile already exists</exception>        
        public void CreateProfile()
        {
            var document = XDocument.Load(_profileSettingsFile);
            // MEDIA_STORAGE_LOCATION is replaced with a new directory path before the duplicate
            // check. The in-memory value therefore changes even when the method then throws.
            Instance["MEDIA_STORAGE_LOCATION"] = GetMediaDir();
            var profilesElement = GetProfileElement(document.Root);
            var profiles = profilesElement.Elements().ToArray();            

            // if the profile already exists
            if (profiles.Any(x => x.Element("App").Element("USER_EMAIL").Value == Instance.GetValue<string>("USER_EMAIL"))) throw new InvalidOperationException("Profile already exists");

            // Extension values are taken from the config manager's current state, turned into one
            // element per key.
            var ext = DependencyInjector.Resolve<IConfigManager>().Serialize().Select(x => new XElement(x.Key, x.Value)).ToArray();
            var app = GetProfileXml();

            // adding new profile information
            profilesElement.Add(new XElement("Profile", new XElement("App", app), new XElement("Extension", ext)));
            // The new profile has no Active attribute, so HasActiveProfile does not count it until
            // SetActiveProfile marks it.
            document.Root.Value = GetEncryptedProfiles(profilesElement);
            document.Save(_profileSettingsFile);
        }

        /// <summary>
        /// Create profile for the given user based on default values
        /// </summary>
        /// <exception cref="InvalidOperationException">If Profile already exists</exception>        
        public void CreateProfile(string user)
        {
            // Builds the profile for user from default values instead of the store, so the current
            // session's settings in Instance are not changed.
            var document = XDocument.Load(_profileSettingsFile);
            var profilesElement = GetProfileElement(document.Root);
            var profiles = profilesElement.Elements().ToArray();

            // if the profile already exists
            if (profiles.Any(x => x.Element("App").Element("USER_EMAIL").Value == user)) throw new InvalidOperationException("Profile already exists");

            // Extension values still come from the current IConfigManager state, and
            // GetDefaultProfileXml copies the license values from Instance, so those parts follow
            // the current session.
            var ext = DependencyInjector.Resolve<IConfigManager>().Serialize().Select(x => new XElement(x.Key, x.Value)).ToArray();
            var app = GetDefaultProfileXml(user);

            // adding new profile information
            profilesElement.Add(new XElement("Profile", new XElement("App", app), new XElement("Extension", ext)));
            document.Root.Value = GetEncryptedProfiles(profilesElement);
            document.Save(_profileSettingsFile);
        }

        /// <summary>
        /// Logsout the current user and clears the local properties
        /// </summary>
        public void Logout()
        {
            DependencyInjector.Resolve<IAuthenticateUser>().Logout();
            // Save comes first because it makes sure a profile for USER_EMAIL exists, which
            // RemoveActiveProfile requires. It must also run before InitDefaults clears
            // USER_EMAIL, or the values would be saved under an empty address.
            Instance.Save();
            RemoveActiveProfile();
            // Resets this object's per-user values. Keys InitDefaults does not set, such as the
            // presentation and deployment entries, keep their values.
            InitDefaults();
        }

        #endregion

        #region Static Methods
        /// <summary>
        /// Create the singleton instance and configure its default settings
        /// </summary>
        private static void LoadAppSettings()
        {
            try
            {
                // Instance is assigned before anything else so the following lines can reach its
                // private fields through it.
                Instance = new AppSettings();
                Instance._constants[0] = "PRESENTATION_SLIDE_FOLDER";
                Instance._constants[1] = "PRESENTATION_METADATA_FILE";
                Instance._constants[2] = "PARTNER_EXTENSION";

                // These keys are written straight into _store because the indexer refuses keys
                // listed in _constants.
                Instance._store["PRESENTATION_METADATA_FILE"] ="Capture.xml";
                Instance._store["PRESENTATION_SLIDE_FOLDER"] = "Slides";
                Instance.InitDefaults();

                // always need this
                var settings = DependencyInjector.Resolve<IDeploymentSettings>();
                // PARTNER_EXTENSION is protected by _constants once set here, while
                // RESOURCE_ASSEMBLY is not protected and can still be overwritten through the
                // indexer.
                Instance._store["PARTNER_EXTENSION"] = settings.ExtensionLibrary;
                Instance._store["RESOURCE_ASSEMBLY"] = settings.ResourceLibrary;

            }
            catch (Exception ex)
            {
                DependencyInjector.Resolve<ILogger>().LogError("AppSettings", ex);
                // A failure in any step leaves Instance null, so every later use of Instance has
                // to allow for that.
                Instance = null;
            }
        }
        #endregion
        
        
        #region Properties
        /// <summary>
        /// AppSetting Singleton Instance
        /// </summary>
        public static AppSettings Instance { get; private set; }

        /// <summary>
        /// User's working directory, typically under the user's local application data folder
        /// </summary>
        public string UserWorkingDirectory { get; set; }
        #endregion

        #region Private Methods
        /// <summary>
        /// Snapshots the shared Instance store, not this object, into App elements for the file. A
        /// key never set, or stored under another type, is written as its default. For example,
        /// PREF_MIC is not set by InitDefaults, so it gives a null string and an empty element,
        /// while a missing bool becomes "false".
        /// </summary>
        private List<XElement> GetProfileXml()
        {
            return new List<XElement>
                {
                    //profile
                    new XElement("USER_EMAIL", Instance.GetValue<string>("USER_EMAIL")),
                    new XElement("CUSTOMER_ID", Instance.GetValue<string>("CUSTOMER_ID")),
                    new XElement("PREF_MIC", Instance.GetValue<string>("PREF_MIC")),
                    new XElement("PREF_CAM", Instance.GetValue<string>("PREF_CAM")),
                    new XElement("SCREEN_RESOLUTION", Instance.GetValue<int>("SCREEN_RESOLUTION")),
                    new XElement("CAMERA_RESOLUTION", Instance.GetValue<int>("CAMERA_RESOLUTION")),
                    new XElement("DELETE_UPLOADED", Instance.GetValue<bool>("DELETE_UPLOADED")),
                    new XElement("USE_BASELINE", Instance.GetValue<bool>("USE_BASELINE")),
                    new XElement("MIX_AUDIO", Instance.GetValue<bool>("MIX_AUDIO")),
                    new XElement("SHOW_EDIT_INTRO", Instance.GetValue<bool>("SHOW_EDIT_INTRO")),
                    new XElement("MEDIA_STORAGE_LOCATION", Instance.GetValue<string>("MEDIA_STORAGE_LOCATION")),
                    new XElement("APP_USER_RECORD_TIME_LIMIT", Instance.GetValue<int>("APP_USER_RECORD_TIME_LIMIT")),
                    new XElement("APP_USER_AUTH_DATA", Instance.GetValue<string>("APP_USER_AUTH_DATA")),
                    new XElement("APP_CAN_DISBALE_EDIT_BRANDING", Instance.GetValue<bool>("APP_CAN_DISBALE_EDIT_BRANDING")),
                    new XElement("APP_DONT_SCREEN_AREA_MSG", Instance.GetValue<bool>("APP_DONT_SCREEN_AREA_MSG")),
                    new XElement("APP_SHOW_UPDATE_NOTICE", Instance.GetValue<bool>("APP_SHOW_UPDATE_NOTICE")),
                    new XElement("PRINERA_VIMEO_TOKEN", Instance.GetValue<string>("PRINERA_VIMEO_TOKEN")),
                    new XElement("PRINERA_YOUTUBE_TOKEN", Instance.GetValue<string>("PRINERA_YOUTUBE_TOKEN")),
                    //multi-cam
                    new XElement("MV_CAM_1", Instance.GetValue<string>("MV_CAM_1")),
                    new XElement("MV_CAM_2", Instance.GetValue<string>("MV_CAM_2")),
                    new XElement("MV_CAM_3", Instance.GetValue<string>("MV_CAM_3")),
                    new XElement("MV_CAM_1_RES", Instance.GetValue<int>("MV_CAM_1_RES")),
                    new XElement("MV_CAM_2_RES", Instance.GetValue<int>("MV_CAM_2_RES")),
                    new XElement("MV_CAM_3_RES", Instance.GetValue<int>("MV_CAM_3_RES")),
                    new XElement("MV_CAM_1_RES_STR", Instance.GetValue<int>("MV_CAM_1_RES_STR")),
                    new XElement("MV_CAM_2_RES_STR", Instance.GetValue<int>("MV_CAM_2_RES_STR")),
                    new XElement("MV_CAM_3_RES_STR", Instance.GetValue<int>("MV_CAM_3_RES_STR")),
                    new XElement("MV_REC_SCREEN", Instance.GetValue<bool>("MV_REC_SCREEN")),
                    new XElement("MV_SCREEN_HQ", Instance.GetValue<bool>("MV_SCREEN_HQ")),
                    new XElement("MV_SCREEN_IX", Instance.GetValue<int>("MV_SCREEN_IX")),
                    new XElement("MV_REC_PPT", Instance.GetValue<bool>("MV_REC_PPT")),
                    new XElement("MV_PPT_FILE", Instance.GetValue<string>("MV_PPT_FILE")),
                    new XElement("MV_MIC", Instance.GetValue<string>("MV_MIC")),
                    new XElement("MV_REC_AUDIO", Instance.GetValue<bool>("MV_REC_AUDIO")),
                    new XElement("MV_MAX_CAMS", Instance.GetValue<int>("MV_MAX_CAMS")),
                    //license
                    new XElement("LICENSE_ACCESSCODE", Instance.GetValue<string>("LICENSE_ACCESSCODE")),
                    new XElement("LICENSE_ORG", Instance.GetValue<string>("LICENSE_ORG")),
                    new XElement("LICENSE_PRODUCT", Instance.GetValue<string>("LICENSE_PRODUCT"))
                };
            
        }

        /// <summary>
        /// Fills a throwaway AppSettings with GetDefaults so the shared store is not touched; the
        /// object initializer can set the private _store because it runs inside the class. The
        /// media location is a fresh path from GetMediaDir, and the license entries are copied from
        /// Instance.
        /// </summary>
        private List<XElement> GetDefaultProfileXml(string user)
        {
            var app = new AppSettings {_store = GetDefaults()};
            var mediaLocation = GetMediaDir();
            return new List<XElement>
                {
                    //profile
                    new XElement("USER_EMAIL", user),
                    new XElement("CUSTOMER_ID", app.GetValue<string>("CUSTOMER_ID")),
                    new XElement("PREF_MIC", app.GetValue<string>("PREF_MIC")),
                    new XElement("PREF_CAM", app.GetValue<string>("PREF_CAM")),
                    new XElement("SCREEN_RESOLUTION", app.GetValue<int>("SCREEN_RESOLUTION")),
                    new XElement("CAMERA_RESOLUTION", app.GetValue<int>("CAMERA_RESOLUTION")),
                    new XElement("DELETE_UPLOADED", app.GetValue<bool>("DELETE_UPLOADED")),
                    new XElement("USE_BASELINE", app.GetValue<bool>("USE_BASELINE")),
                    new XElement("MIX_AUDIO", app.GetValue<bool>("MIX_AUDIO")),
                    new XElement("SHOW_EDIT_INTRO", app.GetValue<bool>("SHOW_EDIT_INTRO")),
                    new XElement("MEDIA_STORAGE_LOCATION", mediaLocation),
                    new XElement("APP_USER_RECORD_TIME_LIMIT", app.GetValue<int>("APP_USER_RECORD_TIME_LIMIT")),
                    new XElement("APP_USER_AUTH_DATA", app.GetValue<string>("APP_USER_AUTH_DATA")),
                    new XElement("APP_CAN_DISBALE_EDIT_BRANDING", app.GetValue<bool>("APP_CAN_DISBALE_EDIT_BRANDING")),
                    new XElement("APP_DONT_SCREEN_AREA_MSG", app.GetValue<bool>("APP_DONT_SCREEN_AREA_MSG")),
                    //multi-cam
                    new XElement("MV_CAM_1", app.GetValue<string>("MV_CAM_1")),
                    new XElement("MV_CAM_2", app.GetValue<string>("MV_CAM_2")),
                    new XElement("MV_CAM_3", app.GetValue<string>("MV_CAM_3")),
                    new XElement("MV_CAM_1_RES", app.GetValue<int>("MV_CAM_1_RES")),
                    new XElement("MV_CAM_2_RES", app.GetValue<int>("MV_CAM_2_RES")),
                    new XElement("MV_CAM_3_RES", app.GetValue<int>("MV_CAM_3_RES")),
                    new XElement("MV_CAM_1_RES_STR", app.GetValue<int>("MV_CAM_1_RES_STR")),
                    new XElement("MV_CAM_2_RES_STR", app.GetValue<int>("MV_CAM_2_RES_STR")),
                    new XElement("MV_CAM_3_RES_STR", app.GetValue<int>("MV_CAM_3_RES_STR")),
                    new XElement("MV_REC_SCREEN", app.GetValue<bool>("MV_REC_SCREEN")),
                    new XElement("MV_SCREEN_HQ", app.GetValue<bool>("MV_SCREEN_HQ")),
                    new XElement("MV_SCREEN_IX", app.GetValue<int>("MV_SCREEN_IX")),
                    new XElement("MV_REC_PPT", app.GetValue<bool>("MV_REC_PPT")),
                    new XElement("MV_PPT_FILE", app.GetValue<string>("MV_PPT_FILE")),
                    new XElement("MV_MIC", app.GetValue<string>("MV_MIC")),
                    new XElement("MV_REC_AUDIO", app.GetValue<bool>("MV_REC_AUDIO")),
                    new XElement("MV_MAX_CAMS", app.GetValue<int>("MV_MAX_CAMS")),
                    //license
                    new XElement("LICENSE_ACCESSCODE", Instance.GetValue<string>("LICENSE_ACCESSCODE")),
                    new XElement("LICENSE_ORG", Instance.GetValue<string>("LICENSE_ORG")),
                    new XElement("LICENSE_PRODUCT", Instance.GetValue<string>("LICENSE_PRODUCT"))
                };

        }

        /// <summary>
        /// Overwrites the per-user keys in this object's store with their starting values; it is
        /// called at startup and on logout. GetDefaults returns the same values for new profiles,
        /// so the two lists have to be kept in step.
        /// </summary>
        private void InitDefaults()
        {
            _store["USER_EMAIL"] = string.Empty;
            _store["CUSTOMER_ID"] = string.Empty;
            _store["SCREEN_RESOLUTION"] = 0;
            _store["CAMERA_RESOLUTION"] = 0;
            _store["DELETE_UPLOADED"] = false;
            _store["USE_BASELINE"] = false;
            _store["MIX_AUDIO"] = false;
            _store["SHOW_EDIT_INTRO"] = true;
            // Media goes to a fixed folder under the system temp path until a profile supplies its
            // own location.
            _store["MEDIA_STORAGE_LOCATION"] = Path.Combine(Path.GetTempPath(), "PrineraTemp");
            _store["APP_USER_AUTH_DATA"] = string.Empty;
            // Seconds; the partner's own default for a plan without a limit is two hours.
            _store["APP_USER_RECORD_TIME_LIMIT"] = 7200;
            _store["APP_CAN_DISBALE_EDIT_BRANDING"] = false;
            _store["APP_DONT_SCREEN_AREA_MSG"] = false;
            _store["MV_CAM_1"] = string.Empty;
            _store["MV_CAM_2"] = string.Empty;
            _store["MV_CAM_3"] = string.Empty;
            _store["MV_CAM_1_RES"] = -2;
            _store["MV_CAM_2_RES"] = -2;
            _store["MV_CAM_3_RES"] = -2;
            _store["MV_CAM_1_RES_STR"] = 0;
            _store["MV_CAM_2_RES_STR"] = 0;
            _store["MV_CAM_3_RES_STR"] = 0;
            _store["MV_REC_SCREEN"] = true;
            _store["MV_SCREEN_HQ"] = false;
            _store["MV_SCREEN_IX"] = 0;
            _store["MV_REC_PPT"] = false;
            _store["MV_PPT_FILE"] = string.Empty;
            _store["MV_MIC"] = string.Empty;
            _store["MV_REC_AUDIO"] = true;
            _store["MV_MAX_CAMS"] = 1;
            // Stored as a string, not an int, so it must be read with GetValue<string>.
            _store["LICENSE_ACCESSCODE"] = "-1";
            _store["LICENSE_ORG"] = "";
            _store["LICENSE_PRODUCT"] = "";
        }

        /// <summary>
        /// Returns a new dictionary on each call, so GetDefaultProfileXml can hand it to a scratch
        /// instance without sharing state.
        /// </summary>
        private Dictionary<string, object> GetDefaults()
        {
            return new Dictionary<string, object>
            {
                {"USER_EMAIL", string.Empty},
                {"CUSTOMER_ID", string.Empty},
                {"SCREEN_RESOLUTION", 0},
                {"CAMERA_RESOLUTION", 0},
                {"DELETE_UPLOADED", false},
                {"USE_BASELINE", false},
                {"MIX_AUDIO", false},
                {"SHOW_EDIT_INTRO", true},
                {"MEDIA_STORAGE_LOCATION", Path.Combine(Path.GetTempPath(), "PrineraTemp")},
                {"APP_USER_AUTH_DATA", string.Empty},
                {"APP_USER_RECORD_TIME_LIMIT", 7200},
                {"APP_CAN_DISBALE_EDIT_BRANDING", false},
                {"APP_DONT_SCREEN_AREA_MSG", false},
                {"MV_CAM_1", string.Empty},
                {"MV_CAM_2", string.Empty},
                {"MV_CAM_3", string.Empty},
                {"MV_CAM_1_RES", -2},
                {"MV_CAM_2_RES", -2},
                {"MV_CAM_3_RES", -2},
                {"MV_CAM_1_RES_STR", 0},
                {"MV_CAM_2_RES_STR", 0},
                {"MV_CAM_3_RES_STR", 0},
                {"MV_REC_SCREEN", true},
                {"MV_SCREEN_HQ", false},
                {"MV_SCREEN_IX", 0},
                {"MV_REC_PPT", false},
                {"MV_PPT_FILE", string.Empty},
                {"MV_MIC", string.Empty},
                {"MV_REC_AUDIO", true},
                {"MV_MAX_CAMS", 1},
                //license
                {"LICENSE_ACCESSCODE", "-1"},
                {"LICENSE_ORG", ""},
                {"LICENSE_PRODUCT", ""}
            };
        }

        /// <summary>
        /// Turns each child of the profile's Extension element into a name/text pair. A profile
        /// without Extension gives an empty array, and ToArray keeps the result independent of
        /// later changes to the XML.
        /// </summary>
        private IEnumerable<KeyValuePair<string, string>> GetExtensionData(XElement profileElement)
        {
            var element = profileElement.Element("Extension");
            if (element == null) return new KeyValuePair<string, string>[] {};
            
            return element.Elements().Select(x => new KeyValuePair<string, string>(x.Name.ToString(), x.Value.ToString())).ToArray();
        }

        /// <summary>
        /// The &lt;Profiles&gt; element is stored as encrypted text in the document root, not as
        /// child XML. An empty root, a decryption failure or unparsable plaintext all return a new
        /// empty &lt;Profiles&gt;, so a damaged list looks like no profiles and the next write
        /// replaces it.
        /// </summary>
        private XElement GetProfileElement(XElement profileNode)
        {
            // if we don't have any profiles, return blank
            if (!string.IsNullOrEmpty(profileNode.Value))
            {
                // newer methods of encryption, if the exceptions occur the pass through
                try { return XElement.Parse(Decrypt(profileNode.Value)); }
                catch (Exception) { }
            }
            // The returned element is detached from the document, so callers must write it back
            // through GetEncryptedProfiles and Root.Value for edits to reach the file.
            return new XElement("Profiles");
        }

        /// <summary>
        /// Turns the &lt;Profiles&gt; element back into encrypted text for the root. A
        /// &lt;Profiles&gt; element with no children gives an empty string. A failed
        /// encryption throws, so the caller does not save the file.
        /// </summary>
        private string GetEncryptedProfiles(XElement profileNode)
        {
            if (profileNode.HasElements)
            {
                // newer methods of encryption, exceptions go on to the caller
                return Encrypt(profileNode.ToString());
            }
            return string.Empty;
        }

        private string GetMediaDir()
        {
            // Starts from the working directory. An app.cfg in the process's current directory
            // whose MediaLocation exists, or can be created, takes its place.
            var location = Instance.UserWorkingDirectory;

            try
            {
                // In case the media location is cached we will deal by overriding it
                // first check if file exists
                if (File.Exists("app.cfg"))                
                {
                    // Read errors, parse errors and creation failures are all swallowed, so the
                    // working directory is kept whenever the override cannot be used.
                    var appCfg = AppCfg.Parse(File.ReadAllText("app.cfg"));
                    if (!string.IsNullOrEmpty(appCfg.MediaLocation))
                    {
                        try
                        {
                            // does the location exist, try to create it if not, pass through not critical
                            if (!Directory.Exists(appCfg.MediaLocation))
                                Directory.CreateDirectory(appCfg.MediaLocation);
                        }
                        catch { }

                        // double check, the app has to use it, but not critical, pass through
                        if (Directory.Exists(appCfg.MediaLocation)) location = appCfg.MediaLocation;
                    }
                }
            }
            catch { }

            // A new GUID on each call gives every profile its own folder, for example <working
            // dir>\Media\<guid>. A null working directory with no override makes Path.Combine
            // throw here, outside the try.
            return Path.Combine(location, "Media", Guid.NewGuid().ToString());
        }

        public string Encrypt(string value)
        {
            // Every saved profile list passes through here, encrypted by StringProtecter with
            // DataProtectionScope.CurrentUser.
            return StringProtecter.Encrypt(value, DataProtectionScope.CurrentUser);
        }

        public string Decrypt(string value)
        {
            // Uses the same scope as Encrypt. GetProfileElement treats any exception from it as
            // meaning there are no profiles.
            return StringProtecter.Decrypt(value, DataProtectionScope.CurrentUser);
        }
        #endregion

    }
}
