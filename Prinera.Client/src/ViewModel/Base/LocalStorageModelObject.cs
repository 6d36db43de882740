/*
 * Loads and saves objects of type T as XML text files. Loading falls back to a caller-supplied
 * default whenever it can't produce an object.
 */
using System;
using System.IO;
using System.Text;
using Prinera.Utilities.General;
using Prinera.Utilities.Localization;

namespace Prinera.Client.ViewModel.Base
{
    public class LocalStorageModelObject<T> : StorableModelObject
    {
        public static T LoadFromFile(string objectFilePath, T defaultSettings)
        {
            string ifilePathText = LocalizationManager.GetValue("S_LocalStorageModelObjectFfilePathText");
            ArgumentHelper.CheckNotNull(ifilePathText, objectFilePath);

            string fileContent;

            // Any read failure, such as a missing file or denied access, returns defaultSettings
            // without logging.
            try
            {
                fileContent = File.ReadAllText(objectFilePath);
            }
            catch (Exception)
            {
                return defaultSettings;
            }

            T retVal = BasicXMLSerialization.DeSerializeXML<T>(fileContent);
            // A null deserialization result also falls back to the default. Exceptions thrown by
            // DeSerializeXML are not caught here.
            if (retVal == null)
            {
                retVal = defaultSettings;
            }
            return retVal;
        }

        public static void SaveToFile(string objectFilePath, T objectToSave)
        {
            string objFilePathText = LocalizationManager.GetValue("S_LocalStorageModelObjectObjectFilePathText");
            ArgumentHelper.CheckNotNull(objFilePathText, objectFilePath);

            string objToSaveText = LocalizationManager.GetValue("S_LocalStorageModelObjectObjectToSaveText");
            ArgumentHelper.CheckNotNull(objToSaveText, objectToSave);

            string content = BasicXMLSerialization.SerializeXML<T>(objectToSave);
            // Overwrites any existing file with UTF-8 text. Write errors propagate to the caller.
            File.WriteAllText(objectFilePath, content, Encoding.UTF8);
        }
    }
}
