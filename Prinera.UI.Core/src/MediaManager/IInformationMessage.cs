using System;

namespace Prinera.UI.Core.MediaManager
{
    /// <summary>
    /// This Interface contains methods and properties related to InformationMessage class
    /// </summary>
    public interface IInformationMessage
    {
        #region Properties
        /// <summary>
        /// Gets the message string
        /// </summary>
        string Message { get; }

        /// <summary>
        /// Gets the message type
        /// </summary>
        InformationMessageType MessageType { get; }

        /// <summary>
        /// Sets and gets the Exception object
        /// </summary>
        Exception ExceptionObject { get; set; }

        #endregion
    }
}
