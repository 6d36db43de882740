/*
 * Moves the partner's settings between raw string key/value pairs and the shared AppSettings
 * singleton. DeSerialize copies twelve known keys into AppSettings and ignores any other key, and
 * Serialize reads the same twelve keys back out as pairs. Init and DeSerialize both set
 * MV_MAX_CAMS to 3, so the camera limit is fixed no matter what was loaded, and Serialize never
 * writes it out.
 */
using System.Collections.Generic;
using Prinera.Contracts;
using Prinera.Contracts.Interfaces.AppConfig;
using Microsoft.Practices.ObjectBuilder2;

namespace PartnerExtensions.Ixnelix.AppConfig
{
    public class ConfigurationManager : IConfigManager
    {
        public void Init()
        {
            // Fixed camera limit; DeSerialize sets the same value again at its end.
            AppSettings.Instance["MV_MAX_CAMS"] = 3;
        }

        public void DeSerialize(IEnumerable<KeyValuePair<string, string>> rawSettings)
        {
            // ForEach is the ObjectBuilder2 extension over IEnumerable, and pairs are handled in
            // order, so with a duplicate key the last accepted value wins.
            rawSettings.ForEach(x =>
                                    {
                                        switch (x.Key)
                                        {
                                            case "IXNELIX_UPLOAD_SERVER_URL":
                                            case "IXNELIX_UPLOAD_USERNAME":
                                            case "IXNELIX_UPLOAD_CATEGORY":
                                            case "IXNELIX_UPLOAD_PASSWORD":
                                            case "IXNELIX_KS_TOKEN":
                                            case "IXNELIX_APPHOST":
                                            case "IXNELIX_APPURI":
                                            case "IXNELIX_ENTRYURL":
                                            case "IXNELIX_UPDATE_URL":
                                            case "IXNELIX_LICENSETYPE":
                                                // Null or empty values are skipped and the earlier
                                                // stored value is kept; e.g. ("IXNELIX_APPHOST", "")
                                                // leaves the previous host in place.
                                                if (!string.IsNullOrEmpty(x.Value))
                                                    AppSettings.Instance[x.Key] = x.Value;
                                                break;
                                            // Stored unconditionally, so a null or empty value
                                            // here does overwrite the folder name.
                                            case "IXNELIX_DROPFOLDER_NAME":
                                                AppSettings.Instance[x.Key] = x.Value;
                                                break;
                                            // Unlike the keys above, a null or empty value
                                            // overwrites the stored URL with an empty string, so
                                            // null never reaches AppSettings for this key.
                                            case "IXNELIX_SVC_URL":
                                                    if (!string.IsNullOrEmpty(x.Value))
                                                        AppSettings.Instance[x.Key] = x.Value;
                                                    else
                                                        AppSettings.Instance[x.Key] = "";
                                                break;
                                        }
                                    });
            // Reapplied after the loop so the limit is 3 after every load, even if Init was not
            // called first.
            AppSettings.Instance["MV_MAX_CAMS"] = 3;
        }

        /// <summary>
        /// Returns the same twelve keys DeSerialize accepts, in a fixed order, each with the value
        /// AppSettings currently holds; MV_MAX_CAMS is left out.
        /// </summary>
        public IEnumerable<KeyValuePair<string, string>> Serialize()
        {
            return new []{
                          new KeyValuePair<string, string>("IXNELIX_UPLOAD_SERVER_URL", AppSettings.Instance.GetValue<string>("IXNELIX_UPLOAD_SERVER_URL")),
                          new KeyValuePair<string, string>("IXNELIX_UPLOAD_USERNAME", AppSettings.Instance.GetValue<string>("IXNELIX_UPLOAD_USERNAME")),
                          new KeyValuePair<string, string>("IXNELIX_UPLOAD_CATEGORY", AppSettings.Instance.GetValue<string>("IXNELIX_UPLOAD_CATEGORY")),
                          new KeyValuePair<string, string>("IXNELIX_UPLOAD_PASSWORD", AppSettings.Instance.GetValue<string>("IXNELIX_UPLOAD_PASSWORD")),
                          new KeyValuePair<string, string>("IXNELIX_DROPFOLDER_NAME", AppSettings.Instance.GetValue<string>("IXNELIX_DROPFOLDER_NAME")),  
                          new KeyValuePair<string, string>("IXNELIX_SVC_URL", AppSettings.Instance.GetValue<string>("IXNELIX_SVC_URL")), 
                          new KeyValuePair<string, string>("IXNELIX_KS_TOKEN", AppSettings.Instance.GetValue<string>("IXNELIX_KS_TOKEN")),
                          new KeyValuePair<string, string>("IXNELIX_UPDATE_URL", AppSettings.Instance.GetValue<string>("IXNELIX_UPDATE_URL")),              
                          new KeyValuePair<string, string>("IXNELIX_APPHOST", AppSettings.Instance.GetValue<string>("IXNELIX_APPHOST")),
                          new KeyValuePair<string, string>("IXNELIX_APPURI", AppSettings.Instance.GetValue<string>("IXNELIX_APPURI")),
                          new KeyValuePair<string, string>("IXNELIX_ENTRYURL", AppSettings.Instance.GetValue<string>("IXNELIX_ENTRYURL")),
                          new KeyValuePair<string, string>("IXNELIX_LICENSETYPE", AppSettings.Instance.GetValue<string>("IXNELIX_LICENSETYPE")),
            };
        }
    }
}
