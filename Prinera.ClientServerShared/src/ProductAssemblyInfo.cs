using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Prinera.ClientServerShared
{
    public static class ProductAssemblyInfo
    {
        #region Assembly Attributes

        public const string AssemblyConfiguration = "RELEASE";

        // Major version.
        private const string major = "4";
        public static string MajorVersionDigit { get { return major; }}
        
        // Small version number in major version: for example in 4.71.1.1233, .71 is the small version.
        private const string minor = "70";
        public static string MinorVersionDigit { get { return minor; } }

        private const string build = "0";
        public static string BuildVersionDigit { get { return build; } }
        
        private const string revision = "0";

        public const string MainVersion = major + "." + minor + ".0." + revision;
        public const string MainVersionVisualStudio = major + "." + minor + ".0.*";

        public const string ProductName = "Prinera";
        public const string CompanyName = "Prinera Inc.";
        public const string Copyright = "Copyright © 2013 Prinera Inc,\r\nAll rights reserved.";
        public const string AssemblyDescription = @"Except where otherwise noted, all of the documentation and software included in the Prinera application is copyrighted by Prinera Inc. This software is provided under the terms of Prinera Inc. Software License Agreement, a copy of which is supplied in the Prinera's Guide provided with this software. In no event shall Prinera Inc. be liable for any consequential, special, indirect, incidental, or punitive damages whatsoever from the use of this software.";

        #endregion
    }
}
