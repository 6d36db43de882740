using System;
using System.Runtime.Serialization;
using Prinera.ClientServerShared.Utilities;

namespace Prinera.ClientServerShared
{
    /// <summary>
    /// Class defines authorization token data structure
    /// </summary>
    [DataContract(Namespace = "http://www.prinera.com/services/namespace/AuthorizationToken")]
    [KnownType(typeof(ClientAuthenticationService.ClientAuthenticationData))]
    public class AuthorizationToken
    {
        #region Fields & properties

        /// <summary>
        /// The Request ID
        /// </summary>
        [DataMember]
        public Guid RequestId { get; set; }

        /// <summary>
        /// The UserId associated with this request
        /// </summary>
        [DataMember]
        public Guid UserId { get; set; }

        /// <summary>
        /// The ClientId associated with this request
        /// </summary>
        [DataMember]
        public Guid ClientId { get; set; }

        /// <summary>
        /// The client cert public key containing the Base64 encoded DER cert
        /// </summary>
        [DataMember]
        public string ClientCertPublicKey { get; set; }

        /// <summary>
        /// The  Signed private key signature of the RequestId (binary data)
        /// </summary>
        [DataMember]
        public Byte[] ClientCertSignature { get; set; }

        /// <summary>
        /// The serialized , encrypted and signed authorization data created by the client
        /// </summary>
        [DataMember]
        public string AuthorizationBlob { get; set; }

        #endregion

        #region constructors

        /// <summary>
        /// Public constructor
        /// </summary>
        public AuthorizationToken()
        {
        }

        /// <summary>
        /// This method checks that all fields are set
        /// </summary>
        public void CheckForNullReferences()
        {
            // Each check throws ArgumentNullException named after the first missing member. Guid
            // members are value types and never null, so an empty Guid passes. AuthorizationBlob
            // is not among the checked members.
            ArgumentHelper.CheckNotNull("ClientCertPublicKey", ClientCertPublicKey);
            ArgumentHelper.CheckNotNull("ClientCertSignature", ClientCertSignature);
            ArgumentHelper.CheckNotNull("ClientId", ClientId);
            ArgumentHelper.CheckNotNull("RequestId", RequestId);
            ArgumentHelper.CheckNotNull("UserId", UserId);
        }

        #endregion
    }
}
