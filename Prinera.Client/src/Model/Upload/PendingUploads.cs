/*
 * Persists the list of pending upload session strings in PendingUploads.xml under the user working
 * directory through one shared instance. The first read of Instance, under a lock, loads the file,
 * or creates an empty list and writes it at once. Save writes the shared instance back to the same
 * path.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using Prinera.ClientServerShared;
using Prinera.Contracts;
using Prinera.Client.ViewModel.Base;

namespace Prinera.Client.Model.Upload
{
    [Serializable]
    public class PendingUploads : LocalStorageModelObject<PendingUploads>
    {
        private static readonly object _sync = new object();
        
        private static PendingUploads _instance = null;
        /// <summary>
        /// Set only in CreateInstance, so it holds a path only after Instance has been read once.
        /// </summary>
        private static string _file;
        private const string Filename = "PendingUploads.xml";

        public string[] Sessions { get; set; }

        /// <summary>
        /// Writes the static _instance, not necessarily this object, to the stored path.
        /// </summary>
        public void Save()
        {
            SaveToFile(_file, _instance);
        }

        [XmlIgnore] 
        public static PendingUploads Instance
        {
            get
            {
                // The lock ensures that concurrent first reads create and load the instance only
                // once.
                lock (_sync)
                {
                    if (_instance == null)
                    {
                        CreateInstance();
                    }
                }
                return _instance;
            }
        }

        private static void CreateInstance()
        {
            _file = Path.Combine(AppSettings.Instance.UserWorkingDirectory, Filename);

            if (File.Exists(_file))
            {
                _instance = LoadFromFile(_file, new PendingUploads());
            }
            else
            {
                // A missing file yields an empty array, not null, and the file is written
                // immediately so it exists for later loads.
                _instance = new PendingUploads
                {
                    Sessions = new string[]{}
                };
                SaveToFile(_file, _instance);
            }
        }
    }
}
