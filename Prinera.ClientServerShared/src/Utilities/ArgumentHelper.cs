/*
 * Guard methods that throw ArgumentNullException for null values and ArgumentOutOfRangeException
 * for empty strings or arrays. Each public check first validates the parameter name it was given,
 * through CheckNotNullOrEmpty, and then passes the null test to CheckNotNullInternal.
 */
using System;

namespace Prinera.ClientServerShared.Utilities
{
    /// <summary>
    ///  This class provides some common argument checking.
    /// </summary>
    public static class ArgumentHelper
    {
        public delegate void ObjectNullReferenceChecker();
        #region Public static interface

        public static void CheckNotNullOrEmpty(string paramName, string value)
        {
            //the parameter name is really shouldn't be empty
            CheckNotNullInternal("paramName", paramName);
            if (paramName.Length == 0)
            {
                throw new ArgumentOutOfRangeException("paramName", "The string parameter's name passed is empty.");
            }

            CheckNotNullInternal(paramName, value);
            // Whitespace counts as empty, so a value of "  " trims to length 0 and throws.
            if (value.Trim().Length == 0)
            {
                throw new ArgumentOutOfRangeException(paramName, "The string parameter's value passed is empty.");
            }
        }

        public static void CheckArrayNotNullOrEmpty<T>(string paramName, T[] array)
        {
            CheckNotNullOrEmpty("paramName", paramName);

            CheckNotNullInternal(paramName, array);
            if (array.Length == 0)
            {
                throw new ArgumentOutOfRangeException(paramName, "The array parameter's value passed is empty.");
            }
        }

        /// <summary>
        /// For value types such as Guid, boxing means the value is never null, so only the name
        /// check can fail.
        /// </summary>
        public static void CheckNotNull<T>(string paramName, T value)
        {
            // The name is checked under the label "paramName", so a blank name raises an exception
            // that names "paramName" rather than the caller's parameter.
            CheckNotNullOrEmpty("paramName", paramName);

            CheckNotNullInternal(paramName, value);
        }

        public static void CheckNotNullShallowObject<T>(string objectName, T obj, ObjectNullReferenceChecker nullChecker)
        {
            CheckNotNull(objectName, obj);

            // The callback runs only after obj has passed its null check, so it can test the
            // object's inner members.
            if (nullChecker != null)
            {
                nullChecker();
            }
        }

        #endregion

        #region private methods

        private static void CheckNotNullInternal(string paramName, object value)
        {
            if (value == null)
            {
                throw new ArgumentNullException(paramName);
            }
        }

        #endregion
    }
}
