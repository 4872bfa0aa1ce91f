/*
 * Helpers shared across the adapter. Fixed-arity GetRString overloads fill the unused format
 * arguments with null and forward to the overload that takes five format strings. Wrappers throw
 * ManagedTEException with a TEError cast to int. IsDevBuild checks for a marker file in the
 * installation's Bin folder, and two methods return fixed platform and configuration subdirectory
 * names.
 */
using System;
using System.IO;

namespace DotNetAdapterManagedSupport
{
    partial class ManagedToUnmanagedUtilities
    {
        public static string GetRString(string sectionName, string tagName)
        {
            return GetRString(sectionName, tagName, null, null, null, null, null);
        }

        public static string GetRString(string sectionName, string tagName, string formatString1)
        {
            return GetRString(sectionName, tagName, formatString1, null, null, null, null);
        }

        public static string GetRString(string sectionName, string tagName, string formatString1, string formatString2)
        {
            return GetRString(sectionName, tagName, formatString1, formatString2, null, null, null);
        }

        public static string GetRString(string sectionName, string tagName, string formatString1, string formatString2, string formatString3)
        {
            return GetRString(sectionName, tagName, formatString1, formatString2, formatString3, null, null);
        }

        public static string GetRString(string sectionName, string tagName, string formatString1, string formatString2, string formatString3, string formatString4)
        {
            return GetRString(sectionName, tagName, formatString1, formatString2, formatString3, formatString4, null);
        }

        public static void ThrowManagedTEException(string description, TEError errorCode, Exception innerException)
        {
            // Always throws, but the return type is void, so a caller that needs a value on every
            // path still needs its own throw or return after the call.
            throw new ManagedTEException(description, (int)errorCode, innerException);
        }

        public static void ThrowManagedTEException(string description, TEError errorCode)
        {
            throw new ManagedTEException(description, (int)errorCode);
        }

        public static bool IsDevBuild()
        {
            // If the environment variable is not defined, ExpandEnvironmentVariables leaves the
            // token unchanged, so the path is resolved relative to the current directory and the
            // check normally returns false.
            return File.Exists(Path.Combine(Environment.ExpandEnvironmentVariables("%TestStand%"), "Bin", "DEV BUILD BEACON (Do not delete or install).txt"));
        }

        public static string GetPlatformSubdirectory()
        {
            // Always return the Win32 string, even in the 64-bit version of the engine!
            return "Win32";
        }

        public static string GetConfigurationSubdirectory()
        {
            // This is a constant, so any path built from it always uses the Release folder.
            return "Release";
        }
    }
}
