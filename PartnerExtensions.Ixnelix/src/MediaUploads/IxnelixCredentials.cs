/*
 * Carries the upload server details and account values for an upload. The user name, password and
 * ks are kept exactly as passed in and are decrypted under the current Windows user's data
 * protection scope each time their property is read. Because of this, the constructor must receive
 * the encrypted forms, and a value that fails to decrypt only surfaces when its property is read.
 */
using System;
using System.Security.Cryptography;
using Prinera.Contracts.Utilities;

namespace PartnerExtensions.Ixnelix.MediaUploads
{
    public class IxnelixCredentials
    {
        private readonly string _pwd;
        private readonly string _ks;
        private readonly string _username;


        public IxnelixCredentials(string serverUrl, string dropFolder, int port, string user, string password, string ks, string category, string userEmail)
        {
            _pwd = password;
            _username = user;
            _ks = ks;
            this.Port = port;
            // Trailing slashes collapse to exactly one: "in", "in/" and "in//" all become "in/"; a
            // null dropFolder throws NullReferenceException.
            this.DropFolder = dropFolder.TrimEnd(new[]{'/'}) + "/";
            this.ServerUrl = serverUrl;
            this.Category = category;
            this.UserEmail = userEmail;
        }

        public string ServerUrl { get; private set; }

        public string DropFolder { get; private set; }

        public int Port { get; private set; }

        public string User
        {
            get { 
                return StringProtecter.Decrypt(_username, DataProtectionScope.CurrentUser);
            }
        }

        public string Password
        {
            get
            {
                return StringProtecter.Decrypt(_pwd, DataProtectionScope.CurrentUser);
            }
        }

        public string KS
        {
            get
            {
                return StringProtecter.Decrypt(_ks, DataProtectionScope.CurrentUser);
            }
        }

        public string Category { get; private set; }

        public string UserEmail { get; private set; }
    }
}
