/*
 * Gathers the members that a .NET interface exposes, including those of every interface it
 * inherits, turns two kinds of file-load failure into adapter errors, and compares an assembly's
 * version with a file's. GetAllMembersForInterface walks the interface and its bases from most
 * derived to least. It builds member infos through CreateMethodOrConstructorTSMemberInfo and
 * CreatePropertyTSMemberInfos, settles clashes that GetMatchingMemberKeys finds, and caches each
 * result per interface in mCachedInterfaceMembers. HandleKnownFileLoadExceptions throws a
 * ManagedTEException, with a message from GetRString, for two HRESULTs. AssemblyVersionMatches
 * reads a file's assembly version without loading the assembly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

namespace DotNetAdapterManagedSupport
{
    public partial class AssemblyInfoRetriever
    {
        /// <summary>
        /// HRESULTs that HandleKnownFileLoadExceptions matches against a FileLoadException;
        /// unchecked lets a literal above Int32.MaxValue be stored as the negative int that an
        /// HRESULT is.
        /// </summary>
        private const int kHResultLoadFromRemoteSource = unchecked((int)0x80131515);
        private const int kHResultDefinitionMismatch = unchecked((int)0x80131040);

        /// <summary>
        /// Returns the methods and properties of an interface and of every interface it inherits, keyed by signature.
        /// A member that an inherited interface redeclares hides the base interface's member; members that match
        /// across unrelated interfaces are all marked ambiguous.
        /// </summary>
        private Dictionary<string, TSMemberInfo> GetAllMembersForInterface(Type interfaceType)
        {
            Dictionary<string, TSMemberInfo> result;
            // A cached result is handed out as the same dictionary object, so a caller that
            // changes it also changes every later result for this interface.
            if (mCachedInterfaceMembers.TryGetValue(interfaceType, out result))
            {
                return result;
            }

            result = new Dictionary<string, TSMemberInfo>();
            var declaringInterfaces = new Dictionary<string, Type>();
            var interfaceTypes = new List<Type>();
            interfaceTypes.Add(interfaceType);
            interfaceTypes.AddRange(interfaceType.GetInterfaces());
            // An interface that derives from another also inherits all of that one's interfaces,
            // plus the base itself, so it has more and sorts first. Example: IC : IB and IB : IA
            // give counts 2, 1 and 0, and the order IC, IB, IA. interfaceType itself always comes
            // first, while interfaces with equal counts come in no set order.
            interfaceTypes.Sort((first, second) => second.GetInterfaces().Length.CompareTo(first.GetInterfaces().Length));  // Derived interfaces before their bases.

            foreach (Type currentInterface in interfaceTypes)
            {
                var members = new List<TSMemberInfo>();
                foreach (MethodInfo methodInfo in currentInterface.GetMethods())
                {
                    // Members are built against interfaceType, the interface asked for, not the
                    // one that declares them; a null result leaves the method out.
                    TSMemberInfo memberInfo = CreateMethodOrConstructorTSMemberInfo(interfaceType, methodInfo, null);
                    if (memberInfo != null)
                    {
                        members.Add(memberInfo);
                    }
                }
                foreach (PropertyInfo propertyInfo in currentInterface.GetProperties())
                {
                    members.AddRange(CreatePropertyTSMemberInfos(interfaceType, propertyInfo));
                }

                foreach (TSMemberInfo memberInfo in members)
                {
                    bool hidden = false;
                    // Each member already kept that GetMatchingMemberKeys pairs with this one is
                    // judged by where its interface sits relative to currentInterface.
                    foreach (string matchingKey in GetMatchingMemberKeys(result, memberInfo))
                    {
                        Type matchingInterface = declaringInterfaces[matchingKey];
                        // A match from the same interface also lands here, since an interface is
                        // assignable from itself, so the later member is dropped.
                        if (currentInterface.IsAssignableFrom(matchingInterface))
                        {
                            hidden = true;      // Redeclared by a derived interface.
                        }
                        else if (matchingInterface.IsAssignableFrom(currentInterface))
                        {
                            result.Remove(matchingKey);     // This one redeclares it.
                        }
                        else
                        {
                            // Unrelated interfaces: both members are flagged. Example: IA and IB
                            // each declare void M(), and IC : IA, IB. The M of whichever of IA and
                            // IB is read first is kept. The other M matches it, both are marked
                            // ambiguous, and the second is not added because its signature key is
                            // taken.
                            result[matchingKey].mIsAmbiguous = true;
                            memberInfo.mIsAmbiguous = true;
                        }
                    }

                    // The first member read under a signature keeps the key, and its
                    // declaringInterfaces entry is what later matches are checked against.
                    if (!hidden && !result.ContainsKey(memberInfo.mSignature))
                    {
                        result.Add(memberInfo.mSignature, memberInfo);
                        declaringInterfaces[memberInfo.mSignature] = currentInterface;
                    }
                }
            }

            // Add would throw on a duplicate key; this point is reached only after the cache
            // lookup above missed.
            mCachedInterfaceMembers.Add(interfaceType, result);
            return result;
        }

        /// <summary>
        /// Throws a ManagedTEException that explains the load failures it knows; returns for the others.
        /// </summary>
        private static void HandleKnownFileLoadExceptions(FileLoadException fileLoadException, string strongNameOrPath, [MarshalAs(UnmanagedType.U1)] bool isStrongName)
        {
            string tagName;
            // Only the two HRESULTs below lead to a throw; for any other code the method returns
            // and the caller must deal with the exception.
            switch (TSUtilities.GetHRForExceptionWithoutSideEffects(fileLoadException))
            {
                case kHResultLoadFromRemoteSource:
                    tagName = "LOAD_ASM_FROM_REMOTE_SOURCE";
                    break;
                case kHResultDefinitionMismatch:
                    tagName = "LOAD_ASM_DEFINITION_MISMATCH";
                    break;
                default:
                    return;
            }

            // The FileLoadException is passed on as the inner exception, and strongNameOrPath is
            // the only argument for the ERR_DESCR text.
            ManagedToUnmanagedUtilities.ThrowManagedTEException(
                ManagedToUnmanagedUtilities.GetRString("ERR_DESCR", tagName, strongNameOrPath),
                TEError.TE_MP_ENGINE_FAILED_TO_LOAD_ASM,
                fileLoadException
            );
        }

        /// <summary>
        /// True when an assembly file exists at filePath and its version is the version of the assembly.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private static bool AssemblyVersionMatches(Assembly assembly, string filePath)
        {
            // A missing file counts as a mismatch, not an error.
            if (!File.Exists(filePath))
            {
                return false;
            }

            try
            {
                // GetAssemblyName reads the file's metadata without loading it into the AppDomain,
                // and == on Version compares the component values. Exceptions other than
                // BadImageFormatException propagate to the caller.
                return AssemblyName.GetAssemblyName(filePath).Version == assembly.GetName().Version;
            }
            catch (BadImageFormatException)
            {
                return false;   // Not an assembly.
            }
        }
    }
}
