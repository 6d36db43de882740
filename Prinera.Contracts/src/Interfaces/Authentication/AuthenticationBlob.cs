/*
 * Pairs an authentication result with extra named values of any type, held as an array of
 * key/value pairs.
 */
using System.Collections.Generic;

namespace Prinera.Contracts.Interfaces.Authentication
{
    public class AuthenticationBlob
    {
        public AuthenticationResult Result { get; set; }
        public KeyValuePair<string, object>[] AuthData { get; set; }
    }
}
