/*
 * Follows the InnerException chain to its end and returns the deepest exception, or the argument
 * itself when it has none.
 */
using System;

namespace Prinera.Utilities.General
{
    public static class ExceptionHandler
    {
        public static Exception GetInnerMostException(Exception exception)
        {
            while (exception.InnerException != null)
            {
                exception = exception.InnerException;
            }
            return exception;
        }
    }
}
