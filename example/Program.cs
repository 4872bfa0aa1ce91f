/*
 * Loads one assembly through the adapter's managers and prints its full name, then each class with
 * its display name and help string, followed by that class's members in two passes
 * (instanceMembers true, then false), each with its prototype and help string. Every assembly,
 * class and member info is reached through an IntPtr handle, and each is freed in a finally block
 * once it has been printed. The exit code is 2 on wrong usage, 1 when anything throws (only the
 * message goes to standard error), and 0 otherwise.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using DotNetAdapterManagedSupport;

// Does the host's part, as the TestStand engine and its .NET adapter do: reads an assembly for the
// adapter's configuration and prints its classes and members with their help strings.
// Usage: dotnet run --project example -- <assembly path or strong name>
internal static class Program
{
    private static int Main(string[] arguments)
    {
        if (arguments.Length != 1)
        {
            Console.Error.WriteLine("Usage: dotnet run --project example -- <assembly path or strong name>");
            return 2;
        }

        // A name with a folder or a file extension is a path; anything else is a strong name.
        string assembly = arguments[0];
        // For example, "System.Xml" has no slash and no .dll or .exe ending, so it is a strong
        // name, while "lib.DLL" is a path, because the ending is matched case-insensitively.
        bool isStrongName = assembly.IndexOfAny(new[] { '/', '\\' }) < 0 && !assembly.EndsWith(".dll", StringComparison.OrdinalIgnoreCase) && !assembly.EndsWith(".exe", StringComparison.OrdinalIgnoreCase);

        TSAppDomainManager.InitializeSingleton(null);
        AssemblyInfoManager.InitializeSingleton(null);
        AssemblyInfoManager manager = AssemblyInfoManager.GetManager();

        try
        {
            // Paths are made absolute against the current directory; strong names are passed
            // unchanged.
            IntPtr assemblyInfo = manager.GetAssemblyInfoAsIntPtr(new TSAssemblyId(isStrongName ? assembly : Path.GetFullPath(assembly), isStrongName));
            try
            {
                // Runs once for the whole assembly, before any class or member help string is read
                // below.
                manager.AssemblyInfo_LoadAllHelpStringsIfNeeded(assemblyInfo);
                Console.WriteLine(manager.AssemblyInfo_GetFullName(assemblyInfo));

                // The IntPtr is a GCHandle whose target is the TSAssemblyInfo. Both arrays are
                // filled by ref in parallel, so typeNames[i] pairs with classDisplayNames[i].
                string[] typeNames = null, classDisplayNames = null;
                ((TSAssemblyInfo)GCHandle.FromIntPtr(assemblyInfo).Target).GetClassNames(ref typeNames, ref classDisplayNames);
                for (int classIndex = 0; classIndex < typeNames.Length; ++classIndex)
                {
                    IntPtr classInfo = manager.AssemblyInfo_GetClassInfoByName(assemblyInfo, typeNames[classIndex], true);
                    try
                    {
                        PrintClass(manager, classInfo, classDisplayNames[classIndex]);
                    }
                    finally
                    {
                        // This runs even if PrintClass throws; the exception then passes through
                        // the outer finally, which frees the assembly handle, and reaches the
                        // catch below.
                        manager.FreeObjectHandle(classInfo);
                    }
                }
            }
            finally
            {
                manager.FreeObjectHandle(assemblyInfo);
            }
        }
        catch (Exception exception)
        {
            Console.Error.WriteLine(exception.Message);
            return 1;
        }

        return 0;
    }

    private static void PrintClass(AssemblyInfoManager manager, IntPtr classInfo, string displayName)
    {
        Console.WriteLine();
        Console.WriteLine(displayName + HelpText(manager.ClassInfo_GetHelpString(classInfo)));

        foreach (bool instanceMembers in new[] { true, false })
        {
            // Reset on each pass and filled by ref: signatures serve as lookup keys, and display
            // names are only printed.
            List<string> signatures = null, memberDisplayNames = null;
            ((TSClassInfo)GCHandle.FromIntPtr(classInfo).Target).GetMemberNames(ref signatures, ref memberDisplayNames, instanceMembers);
            for (int memberIndex = 0; memberIndex < signatures.Count; ++memberIndex)
            {
                IntPtr memberInfo = manager.ClassInfo_GetMemberBySignature(classInfo, signatures[memberIndex]);
                try
                {
                    Console.WriteLine("    " + memberDisplayNames[memberIndex]);
                    Console.WriteLine("        " + manager.MemberInfo_GetPrototypeString(memberInfo) + HelpText(manager.MemberInfo_GetHelpString(memberInfo)));
                }
                finally
                {
                    manager.FreeObjectHandle(memberInfo);
                }
            }
        }
    }

    private static string HelpText(string helpString)
    {
        // For example, " Gets x.\n" gives "  // Gets x."; null or "" gives nothing, but "  " is
        // not empty and gives "  // " with nothing after it.
        return string.IsNullOrEmpty(helpString) ? string.Empty : "  // " + helpString.Trim();
    }
}
