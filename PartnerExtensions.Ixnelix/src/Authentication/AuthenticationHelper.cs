/*
 * Decides whether the app may start, using either a config fetched through a launch URI or a
 * config already stored in settings. Authenticate first looks for a launch URI in the
 * IXNELIX_CONFIG_URL setting, then in the first command-line argument. If it finds one, it
 * Base64-decodes the address behind an ixnelix-lc protocol tag, downloads the config from that
 * address and returns the config's key/value data with the result. If there is no launch URI, it
 * loads the stored config, tries to refresh and save it, and sets a flag when the license changed.
 * Failures are logged and returned as a Failed result rather than thrown.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using Prinera.Contracts;
using Prinera.Contracts.Interfaces;
using Prinera.Contracts.Interfaces.Authentication;

namespace PartnerExtensions.Ixnelix.Authentication
{
    public class AuthenticationHelper : IAuthenticateUser
    {
        public void Init()
        {
        }

        public AuthenticationBlob Authenticate()
        {
            ILogger aLogger = Prinera.Contracts.Utilities.DependencyInjector.Resolve<ILogger>();

            string appUri = AppSettings.Instance.GetValue<string>("IXNELIX_CONFIG_URL");

            if (string.IsNullOrEmpty(appUri))
            {
                // Element 0 of GetCommandLineArgs is the program itself, so a launch URI, if any,
                // is at index 1.
                string[] cmdLnParams = Environment.GetCommandLineArgs();
                if (cmdLnParams.Length >= 2)
                {
                    appUri = cmdLnParams[1].Trim();
                    // Any active profile is logged out only when the URI comes from the command
                    // line; a URI from the setting does not trigger this.
                    if (AppSettings.Instance.HasActiveProfile())
                        AppSettings.Instance.Logout();                    
                }
            }

            if (!string.IsNullOrEmpty(appUri))
            {
                string[] PROTO_TAG_LIST = new[] {"ixnelix-lc://", "ixnelix-lc:"};

                string configListingUri = String.Empty;                
                string arg = appUri.Trim().Trim(new char[] { '/' });               

                try
                {
                    if (arg.StartsWith(PROTO_TAG_LIST[0], StringComparison.InvariantCultureIgnoreCase))
                    {
                        configListingUri = Encoding.UTF8.GetString(Convert.FromBase64String(arg.Substring(PROTO_TAG_LIST[0].Length))); ;
                    }
                    else if (arg.StartsWith(PROTO_TAG_LIST[1], StringComparison.InvariantCultureIgnoreCase))
                    {
                        configListingUri = Encoding.UTF8.GetString(Convert.FromBase64String(arg.Substring(PROTO_TAG_LIST[1].Length)));
                    }
                }
                catch (Exception e)
                {
                    // Text that is not valid Base64 throws here; the address is cleared so the
                    // check below returns Failed.
                    aLogger.LogError("Failed to parse protocol parameters", e);
                    configListingUri = string.Empty;
                }

                // Also reached when the argument carries neither protocol tag, since the address
                // then stays empty.
                if (string.IsNullOrEmpty(configListingUri))
                {
                    aLogger.Log("Auth: Protocol parameters are null / empty / invalid. Authentication cannot proceed.");
                    return new AuthenticationBlob { Result = AuthenticationResult.Failed };
                }

                ConfigXml config;
                try
                {
                    // A plain GET of the decoded address; a malformed URI, a network error or an
                    // unparsable response all land in the catch below.
                    string response = new StreamReader(WebRequest.Create(new Uri(configListingUri)).GetResponse().GetResponseStream()).ReadToEnd();
                    
                    config = ConfigXml.ParseConfigXml(response.Trim());
                }
                catch (Exception e)
                {
                    aLogger.LogError("Auth: Interaction with config service failed", e);
                    return new AuthenticationBlob { Result = AuthenticationResult.Failed };
                }

                aLogger.Log("Auth: Service responded with implicit authentication.");

                try
                {
                    // No settings are written on this path; the caller receives the config values
                    // as AuthData.
                    if (!config.IsValid)
                    {
                        aLogger.Log("Auth: Config doesn't have required details");                        
                        return new AuthenticationBlob { Result = AuthenticationResult.Failed };
                    }
                    
                    var data = config.ToKeyValue();

                    return new AuthenticationBlob {Result = AuthenticationResult.Success, AuthData = data };
                }
                catch (Exception e)
                {
                    aLogger.LogError("Auth: Parsing config response failed", e);
                    return new AuthenticationBlob { Result = AuthenticationResult.Failed };
                }
            }

            // Reached only when neither the setting nor the command line gave a launch URI.
            aLogger.Trace("Auth: App not invoked via protocol. Checking stored creds");

            //bring coehrence for lite and full version
            try
            {
                ConfigXml prevConfig = ConfigXml.FromSettings();
                // Captured before the refresh so that a license change can be detected afterwards.
                string prevLicense = prevConfig.clientLicense;

                try 
	            {	        
		            // If the refresh throws, prevConfig keeps the stored version and the checks
		            // below use it; if only Save throws, the refreshed but unsaved config is used.
		            prevConfig = prevConfig.GetRefreshedConfig();

		            prevConfig.Save();
		
		            aLogger.Log("Config has been refreshed");
	            }
	            catch (Exception rex)
	            {
                    aLogger.LogError("Auth: Couldn't refresh config", rex);
	            }

                if (!prevConfig.IsValid)
                {
                    aLogger.Log("ERROR - Auth: Stored config doesn't have enough details to proceed");
                    return new AuthenticationBlob { Result = AuthenticationResult.Failed };
                }

                // A license code that differs after the refresh sets a persisted flag, which is
                // saved at once.
                if (prevLicense != prevConfig.clientLicense)
                {
                    AppSettings.Instance["IXNELIX_LICENSE_MSG"] = true;
                    AppSettings.Instance.Save();
                }
                
                aLogger.Log("Auth: Stored / Refreshed creds sufficient to proceed");
                // Unlike the protocol path, no AuthData is attached to this result.
                return new AuthenticationBlob { Result = AuthenticationResult.Success };

            }
            catch (Exception e)
            {
                aLogger.LogError("Auth: Config is invalid", e);
                return new AuthenticationBlob { Result = AuthenticationResult.Failed };
            }
        }

        /// <summary>
        /// Clears only the four upload credential settings and does not call Save; other Ixnelix
        /// keys stay set.
        /// </summary>
        public void Logout()
        {
            AppSettings.Instance["IXNELIX_UPLOAD_PASSWORD"] = null;
            AppSettings.Instance["IXNELIX_UPLOAD_USERNAME"] = null;
            AppSettings.Instance["IXNELIX_UPLOAD_CATEGORY"] = null;
            AppSettings.Instance["IXNELIX_UPLOAD_SERVER_URL"] = null;
        }
    }
}
