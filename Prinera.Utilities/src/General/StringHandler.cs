using System.Text;

namespace Prinera.Utilities.General
{
    public static class StringHandler
    {
        public static void ResetStringBuilder(StringBuilder builder)
        {
            // Clears the text but keeps the allocated capacity for reuse; a null builder throws.
            builder.Length = 0;
        }
    }
}
