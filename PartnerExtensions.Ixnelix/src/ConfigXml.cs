/*
 * Holds the partner connection settings as a value type that moves between three places: an XML
 * document read by ParseConfigXml, the application settings store read by FromSettings and written
 * by Save, and a key/value array from ToKeyValue. The ks field is plain text in memory but is
 * encrypted for the current Windows user whenever it goes to settings. GetRefreshedConfig builds a
 * URL from appHost, appUri and ks, downloads a new XML document and parses it into a fresh
 * instance. The current instance is left untouched, and storing the result is up to the caller
 * through Save.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Xml.Serialization;
using Prinera.Contracts;
using Prinera.Contracts.Utilities;

namespace PartnerExtensions.Ixnelix
{
    /// <summary>
    /// XmlRoot makes the serializer expect a root element named config, and each public field maps
    /// to a child element of the same name.
    /// </summary>
    [Serializable, XmlRoot(ElementName = "config")]
    public struct ConfigXml
    {
        public string ks;
        public string apiks;
        public string appHost;
        public string appUri;
        public string partnerId;
        public string serviceUrl;
        public string entryUrl;
        public string categoryId;
        public string clientUpdateUrl;
        public string clientLicense;
        public int recordingLimit;
        /// <summary>
        /// A nested struct, so the user id is read from a userId element inside an appUser element.
        /// </summary>
        public AppUser appUser;

        public struct AppUser
        {
            public string userId;
        }

        /// <summary>
        /// True only when seven fields are non-empty: ks, appHost, appUri, partnerId, entryUrl,
        /// appUser.userId and clientUpdateUrl; serviceUrl, categoryId, apiks, clientLicense and
        /// recordingLimit are not checked.
        /// </summary>
        public bool IsValid
        {
            get
            {
                return !string.IsNullOrEmpty(this.ks) && !string.IsNullOrEmpty(this.appHost) &&
                       !string.IsNullOrEmpty(this.appUri) &&
                       !string.IsNullOrEmpty(this.partnerId)
                       && !string.IsNullOrEmpty(this.entryUrl) &&
                       !string.IsNullOrEmpty(this.appUser.userId) && !string.IsNullOrEmpty(this.clientUpdateUrl);
            }
        }

        /// <summary>
        /// Plain concatenation with no separator added, so appUri needs its own leading slash:
        /// appHost "H", appUri "/u" and ks "abc" give "H/u?ks=abc".
        /// </summary>
        private string RefreshUrl
        {
            get { return this.appHost + this.appUri + "?ks=" + this.ks; }
        }

        public static ConfigXml ParseConfigXml(string xml)
        {
            XmlSerializer deserializer = new XmlSerializer(typeof (ConfigXml));
            using (StringReader sr = new StringReader(xml))
            {
                // Deserialize throws InvalidOperationException for malformed XML or a root other
                // than config; GetRefreshedConfig wraps that.
                ConfigXml temp = (ConfigXml) deserializer.Deserialize(sr);
                // A missing or empty license element becomes "0", so this method never returns an
                // empty clientLicense.
                if (string.IsNullOrEmpty(temp.clientLicense))
                {
                    temp.clientLicense = "0";
                }

                //If the Ixnelix based recording limit is set to zero, default to 2 hours.
                if (temp.recordingLimit == 0) {
                  temp.recordingLimit = 7200;
                }
                else {
                  //If it is provide in minutes, convert it to seconds
                  temp.recordingLimit = temp.recordingLimit * 60;
                }

                // recordingLimit leaves here in seconds: an element value of 90 becomes 5400, and
                // 0 or a missing element becomes 7200.
                return temp;
            }
        }

        /// <summary>
        /// Reads the same eleven keys that Save writes. apiks is not stored and comes back empty,
        /// and recordingLimit is taken as stored, without the conversion that ParseConfigXml
        /// applies.
        /// </summary>
        public static ConfigXml FromSettings()
        {
            ConfigXml result = new ConfigXml()
                                   {
                                       apiks = "",
                                       ks =
                                           AppSettings.Instance.GetValue<string>(
                                               CustomKeys.IxnelixToken),
                                       serviceUrl =
                                           AppSettings.Instance.GetValue<string>(
                                               CustomKeys.ServiceUrl),
                                       categoryId =
                                           AppSettings.Instance.GetValue<string>(
                                               CustomKeys.UploadCategory),
                                       appHost =
                                           AppSettings.Instance.GetValue<string>(
                                               CustomKeys.AppHost),
                                       appUri =
                                           AppSettings.Instance.GetValue<string>(
                                               CustomKeys.AppUri),
                                       entryUrl =
                                           AppSettings.Instance.GetValue<string>(
                                               CustomKeys.EntryUrl),
                                               clientUpdateUrl =  AppSettings.Instance.GetValue<string>(
                                               CustomKeys.UpdateUrl),
                                       partnerId =
                                           AppSettings.Instance.GetValue<string>(
                                               "CUSTOMER_ID"),
                                       clientLicense =
                                           AppSettings.Instance.GetValue<string>(
                                               CustomKeys.ClientLicenseType),
                                       appUser =
                                           new AppUser()
                                               {
                                                   userId =
                                                       AppSettings.Instance.GetValue<string>(
                                                           "USER_EMAIL"),

                                               },
                                       recordingLimit = AppSettings.Instance.GetValue<int>("APP_USER_RECORD_TIME_LIMIT")
                                   };

            // The token is stored encrypted under the current user's data protection scope; when
            // the setting is empty, decryption is skipped and ks stays empty.
            if (!string.IsNullOrEmpty(result.ks))
            {
                result.ks = StringProtecter.Decrypt(result.ks, DataProtectionScope.CurrentUser);
            }

            return result;
        }



        public ConfigXml GetRefreshedConfig ()
        {
            // These are the three fields RefreshUrl is built from; without them the request URL
            // would be incomplete.
            if (string.IsNullOrEmpty(this.ks) || string.IsNullOrEmpty(this.appHost) || string.IsNullOrEmpty(this.appUri))
            {
                throw new Exception("Invalid data. Cannot fetch updated token");
            }

            // WebRequest.Create picks a handler from the URL scheme, so appHost must begin with a
            // supported scheme; errors from Create are raised before the try block and are not
            // wrapped.
            WebRequest request = WebRequest.Create(RefreshUrl);
            string result;

            try
            {
                WebResponse response = request.GetResponse();
                StreamReader sr = new StreamReader(response.GetResponseStream());
                result = sr.ReadToEnd();
            }
            catch (Exception ex)
            {
                // Network and parse failures get different messages so the caller can tell them
                // apart, and the original exception is kept as InnerException.
                throw new Exception("HTTP Error when fetching updated token", ex);
            }

            try
            {
                return ParseConfigXml(result);
            }
            catch (Exception ex)
            {
                throw new Exception("Error when serializing config xml", ex);
            }
        }

        /// <summary>
        /// Writes the same eleven keys as ToKeyValue, with ks encrypted again; the store's own Save
        /// is called once, after every key is set.
        /// </summary>
        public void Save()
        {
            AppSettings.Instance[CustomKeys.IxnelixToken] = StringProtecter.Encrypt(this.ks, DataProtectionScope.CurrentUser);
            AppSettings.Instance[CustomKeys.UploadCategory] = categoryId;
            AppSettings.Instance[CustomKeys.ServiceUrl] = serviceUrl;
            AppSettings.Instance[CustomKeys.UpdateUrl] = clientUpdateUrl;
            AppSettings.Instance[CustomKeys.EntryUrl] = entryUrl;
            AppSettings.Instance[CustomKeys.AppHost] = appHost;
            AppSettings.Instance[CustomKeys.AppUri] = appUri;
            AppSettings.Instance[CustomKeys.ClientLicenseType] = clientLicense;
            AppSettings.Instance["USER_EMAIL"] = appUser.userId;
            AppSettings.Instance["CUSTOMER_ID"] = partnerId;
            AppSettings.Instance["APP_USER_RECORD_TIME_LIMIT"] = recordingLimit;
            AppSettings.Instance.Save();
        }

        /// <summary>
        /// Returns the same eleven entries that Save writes, including the encrypted ks, without
        /// touching the settings store.
        /// </summary>
        public KeyValuePair<string, object>[] ToKeyValue()
        {
            return new[]
                       {
                           new KeyValuePair<string, object>(CustomKeys.IxnelixToken,
                                                            StringProtecter.Encrypt(this.ks, DataProtectionScope.CurrentUser)),
                           new KeyValuePair<string, object>(CustomKeys.UploadCategory, categoryId),
                           new KeyValuePair<string, object>(CustomKeys.ServiceUrl, serviceUrl),
                            new KeyValuePair<string, object>(CustomKeys.UpdateUrl, clientUpdateUrl),
                           new KeyValuePair<string, object>(CustomKeys.EntryUrl, entryUrl),
                           new KeyValuePair<string, object>(CustomKeys.AppHost, appHost),
                           new KeyValuePair<string, object>(CustomKeys.AppUri, appUri),
                           new KeyValuePair<string, object>(CustomKeys.ClientLicenseType, clientLicense),
                           new KeyValuePair<string, object>("USER_EMAIL", appUser.userId),
                           new KeyValuePair<string, object>("CUSTOMER_ID", partnerId),
                           new KeyValuePair<string, object>("APP_USER_RECORD_TIME_LIMIT", recordingLimit)
                       };
        }

    }
}
