using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel;
using Prinera.ClientServerShared.ClientAuthenticationService;
using Prinera.ClientServerShared.MediaService.DataContracts;
using Prinera.ClientServerShared.Utilities;

namespace Prinera.ClientServerShared.ServiceResponse
{
    /// <summary>
    /// The error portion of the response
    /// </summary>
    [DataContract(Namespace = "http://www.prinera.com/services/namespace/ServiceError")]
    public class ServiceError
    {
        #region Fields

        /// <summary>
        /// Returned error code. Must be set to "0" for success responses.
        /// </summary>
        [DataMember]
        public int Code;

        /// <summary>
        /// The human readable error message
        /// </summary>
        [DataMember]
        public string Details;

        #endregion

        /// <summary>
        /// Format error. 
        /// </summary>
        /// <param name="exception"></param>
        /// <param name="errorCode"></param>
        /// <returns></returns>
        public static ServiceError FormatErrorResponse(Exception exception, int errorCode)
        {
            //Compose error response
            var errorObject = new ServiceError();

            //assign all the error fields
            if (exception != null)
            {
                // Code 0 means success, so a zero errorCode becomes -1. An exception therefore
                // never yields a success code.
                errorObject.Code = errorCode != 0 ? errorCode : -1;
                // The stack trace goes into Details, so it reaches whoever receives the response.
                errorObject.Details = "Exception message: " + exception.Message + Environment.NewLine + "Stack: " + exception.StackTrace;
            }

            // With a null exception the object keeps Code 0 and a null Details, which reads as a
            // success response.
            return errorObject;
        }
    }


    /// <summary>
    /// Class defines the object for response message from the service call
    /// </summary>
    [MessageContract]
    [KnownType(typeof(List<MediaResponse>))]
    [KnownType(typeof(MediaResponse))]
    [KnownType(typeof(MediaMetadata))]
    [KnownType(typeof(List<Recipient>))]
    [KnownType(typeof(List<RecipientGroup>))]
    [KnownType(typeof(List<string>))]
    [KnownType(typeof(AuthorizationToken))]
    public class SimpleServiceResponseMessage
    {
        #region Fields
        /// <summary>
        /// The error detail
        /// </summary>
        [MessageHeader(MustUnderstand = true)]
        public ServiceError ReturnError;

        #endregion
        #region Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        public SimpleServiceResponseMessage()
        {
            // A new message always carries a ReturnError header with Code 0. The MustUnderstand
            // header then exists even on success.
            ReturnError = new ServiceError();
        }
        #endregion

    }

    /// <summary>
    /// Message contract variant. The payload travels as a MustUnderstand header next to
    /// ReturnError, not in the body.
    /// </summary>
    [MessageContract]
    public class ServiceResponseMessage<T> : SimpleServiceResponseMessage
    {
        #region Fields
        /// <summary>
        /// The response
        /// </summary>
        [MessageHeader(MustUnderstand = true)]
        public T ResponsePayloadObject;
        
        #endregion

        #region Methods

        /// <summary>
        /// Get full wrapper service object from XML response 
        /// </summary>
        /// <param name="xmlResponse">XML response</param>
        /// <returns>service response object</returns>
        public static ServiceResponseMessage<T> GetFullServiceResponseObject(string xmlResponse)
        {

            // Any failure, including malformed XML or a type mismatch, is swallowed here. Callers
            // must treat null as failure.
            try
            {
                return Serialization.DeSerializeXMLWithContractSerializer<ServiceResponseMessage<T>>(xmlResponse);
            }
            catch (Exception)
            {
                //exception, intetionaly shadowed
            }

            return null;
        }

        /// <summary>
        /// Get response payload from XML response 
        /// </summary>
        /// <param name="xmlResponse">XML response</param>
        /// <returns>service response object</returns>
        public static T GetPayloadFromXMLResponse(string xmlResponse)
        {

            try
            {
              // If deserialization yields null, reading the payload throws inside the try and ends
              // in default(T).
              return Serialization.DeSerializeXMLWithContractSerializer<ServiceResponseMessage<T>>(xmlResponse).ResponsePayloadObject;
            }
            catch (Exception)
            {
                //exception, intetionaly shadowed
            }

            // For a value-type T, failure returns the type's zero value, which cannot be told
            // apart from a real zero payload.
            return default(T);
        }

        /// <summary>
        /// Get payload of a single object passed in the response ignoring the wrapper
        /// </summary>
        /// <param name="xmlResponse"></param>
        /// <returns></returns>
        public static T GetPayloadAsXMLResponse(string xmlResponse)
        {

            try
            {
                // The XML root must be T's own contract with no response wrapper around it.
                return Serialization.DeSerializeXMLWithContractSerializer<T>(xmlResponse);
            }
            catch (Exception)
            {
                //exception, intetionaly shadowed
            }

            return default(T);
        }

        #endregion
    }


    /// <summary>
    /// Class defines the object for response message from the service call
    /// </summary>
    /// <typeparam name="T">The original response that will be passed back to the client</typeparam>
    [DataContract(Namespace = "http://www.prinera.com/services/namespace/ServiceResponse")]
    public class ServiceResponse<T> : SimpleServiceResponse
    {
        #region Fields
        /// <summary>
        /// The response
        /// </summary>
        [DataMember]
        public T ResponsePayloadObject;
        #endregion

        #region Methods

        /// <summary>
        /// Get full wrapper service object from XML response 
        /// </summary>
        /// <param name="xmlResponse">XML response</param>
        /// <returns>service response object</returns>
        public static ServiceResponse<T> GetFullServiceResponseObject(string xmlResponse)
        {

            try
            {
                // Data contract variant. It follows the same rules as the message form: errors are
                // swallowed and null is returned.
                return Serialization.DeSerializeXMLWithContractSerializer<ServiceResponse<T>>(xmlResponse);
            }
            catch (Exception)
            {
                //exception, intetionaly shadowed
            }

            return null;
        }

        /// <summary>
        /// Get response payload from XML response 
        /// </summary>
        /// <param name="xmlResponse">XML response</param>
        /// <returns>service response object</returns>
        public static T GetPayloadFromXMLResponse(string xmlResponse)
        {

            try
            {
                // A null wrapper throws inside the try and comes back as default(T).
                return Serialization.DeSerializeXMLWithContractSerializer<ServiceResponse<T>>(xmlResponse).ResponsePayloadObject;
            }
            catch (Exception)
            {
                //exception, intetionaly shadowed
            }

            return default(T);
        }

        /// <summary>
        /// Get payload of a single object passed in the response ignoring the wrapper
        /// </summary>
        /// <param name="xmlResponse"></param>
        /// <returns></returns>
        public static T GetPayloadAsXMLResponse(string xmlResponse)
        {

            try
            {
                // The XML must hold a bare T, not a ServiceResponse<T>.
                return Serialization.DeSerializeXMLWithContractSerializer<T>(xmlResponse);
            }
            catch (Exception)
            {
                //exception, intetionaly shadowed
            }

            return default(T);
        }
        #endregion
    }
    /// <summary>
    /// Class defines the object for response message from the service call
    /// </summary>
    [DataContract(Namespace = "http://www.prinera.com/services/namespace/SimpleServiceResponse")]
    [KnownType(typeof(List<string>))]
    [KnownType(typeof(List<MediaResponse>))]
    [KnownType(typeof(List<Recipient>))]
    [KnownType(typeof(List<RecipientGroup>))]
    [KnownType(typeof(MediaResponse))]
    [KnownType(typeof(MediaMetadata))]
    [KnownType(typeof(UserRegisterResponse))]
    [KnownType(typeof(AuthorizationToken))]
    public class SimpleServiceResponse
    {
        #region Fields
        /// <summary>
        /// The error detail
        /// </summary>
        [DataMember]
        public ServiceError Error;

        #endregion
        #region Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        public SimpleServiceResponse()
        {
            // DataContractSerializer does not run constructors, so a deserialized response has
            // whatever Error the XML held, possibly null.
            Error = new ServiceError();
        }
        #endregion

        #region Methods
        /// <summary>
        /// Get response payload from XML response 
        /// </summary>
        /// <param name="xmlResponse">XML response</param>
        /// <returns>service response object</returns>
        public static SimpleServiceResponse GetResponseObject(string xmlResponse)
        {
            try
            {
                // Returns null on any deserialization failure.
                return Serialization.DeSerializeXMLWithContractSerializer<SimpleServiceResponse>(xmlResponse);
            }
            catch (Exception)
            {
                //exception, intetionaly shadowed
            }

            return null;
        }
        #endregion
    }
}
