using System;
using Prinera.Utilities.Localization;

namespace Prinera.UI.Core.MediaManager
{
    /// <summary>
    /// This class provides exact message that will describe what has happened.
    /// </summary>
    public class InformationMessage : IInformationMessage
    {
        /// <summary>
        /// Try for InternalException message type
        /// </summary>
        public InformationMessageType MessageType
        {
            get { return this._infoMessageType; }
        }

        /// <summary>
        /// Try for message
        /// </summary>
        public string Message
        {
            get { return this._message; }
        }

        /// <summary>
        /// Try for ExceptionObject
        /// </summary>
        public Exception ExceptionObject { get; set; }

        #region Public methods

        /// <summary>
        /// Constructor for the InformationMessage class.
        /// </summary>
        /// <param name="messageType">MessageType</param>
        /// <param name="message">Message</param>
        public InformationMessage(InformationMessageType messageType, string message)
        {
            // Only this constructor sets the message text.
            _infoMessageType = messageType;
            _message = message;
        }

        /// <summary>
        /// Constructor for the InformationMessage class with InformationMessageType, Exception as argument
        /// </summary>
        /// <param name="messageType">MessageType to set</param>
        /// <param name="exception">Exception object to set</param>
        public InformationMessage(InformationMessageType messageType, Exception exception)
        {
            // Message keeps its default empty string here, and the detail is carried in
            // ExceptionObject.
            _infoMessageType = messageType;
            this.ExceptionObject = exception;
        }

        /// <summary>
        /// Static method Get the message for enum InformationMessageKey.
        /// </summary>
        /// <param name="infoMessageKey">Enum Message key</param>
        /// <returns>Information Message as string</returns>
        public static string GetMessage(InformationMessageKey infoMessageKey)
        {
            // The empty string is the result returned for ShowFullmode.
            string message = string.Empty;

            // Specially handling this case in UI as it is a success event
            if (InformationMessageKey.ShowFullmode == infoMessageKey) return message;

            try
            {
                // The enum member name is the localization key, so renaming a member changes which
                // text is looked up.
                message = LocalizationManager.GetValue(infoMessageKey.ToString());
            }
            catch
            {
                // If the lookup throws, a generic fallback text is used instead; a failure in this
                // lookup is not caught.
                message = LocalizationManager.GetValue("InfoMessageNotFound");
            }

            return message;
        }
        #endregion

        #region Pravate declarations
        private InformationMessageType _infoMessageType;
        private string _message = string.Empty;
        #endregion
    }
}
