/*
 * Exercises the metadata layer, where an assembly is read into a TSAssemblyInfo whose dictionaries
 * of classes, enums and struct definitions are keyed by full type name, and AssemblyInfoManager
 * caches those infos and hands them out either as objects or as IntPtr handles that must be
 * released with FreeObjectHandle. The tests check when a cached info is reused and when it is read
 * again: after an unload-all count change, a cache clear, a newer file timestamp or an expired
 * load failure. Further tests cover prefetching of referenced assemblies, call-path resolution,
 * display names, member lookup by name or signature, and help strings. TestHost supplies the
 * shared manager, the sample assembly id and a pair of linked assemblies on disk.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using DotNetAdapterManagedSupport.Tests.Samples;
using Xunit;

namespace DotNetAdapterManagedSupport.Tests
{
    public class MetadataTests
    {
        /// <summary>
        /// Namespace prefix of every sample type, joined to a short name to form the full name the
        /// dictionaries are keyed by.
        /// </summary>
        private const string kSamples = "DotNetAdapterManagedSupport.Tests.Samples.";

        /// <summary>
        /// GetMemberNames fills both lists through its ref parameters, so they start as null; only
        /// the display names are kept. As the member-name test shows, true yields instance members
        /// and false yields constructors and static members.
        /// </summary>
        private static List<string> MemberDisplayNames(TSClassInfo classInfo, bool instanceMembers)
        {
            List<string> signatures = null, displayNames = null;
            classInfo.GetMemberNames(ref signatures, ref displayNames, instanceMembers);
            return displayNames;
        }

        [Fact]
        public void CreateAssemblyInfoReadsTheAssemblysTypes()
        {
            // Reads the file straight through a new retriever, so the result comes from no manager
            // cache.
            TSAssemblyInfo info = new TSMetaDataRetriever().CreateAssemblyInfo(TestHost.SamplesId.mStrongNameOrPath, false);

            Assert.Equal(typeof(SampleClass).Assembly.FullName, info.mFullName);
            // The common namespace sits one level above the samples' namespace; stripping it from
            // "DotNetAdapterManagedSupport.Tests.Samples.SampleClass" leaves the display name
            // "Samples.SampleClass" checked further down.
            Assert.Equal("DotNetAdapterManagedSupport.Tests.", info.mCommonClassNamespace);
            Assert.Contains(kSamples + "SampleClass", info.mClasses.Keys);
            Assert.Contains(kSamples + "SampleEnum", info.mEnums.Keys);
            Assert.Contains(kSamples + "SampleStruct", info.mStructDefs.Keys);
            // Members are keyed by signature, while the prototype string prefixes the return type
            // name: "Add(Int32)" becomes "Int32 Add(Int32)".
            Assert.Equal("Int32 Add(Int32)", info.mClasses[kSamples + "SampleClass"].mMembers["Add(Int32)"].mPrototypeString);
        }

        [Fact]
        public void CachedInfoIsReadAgainAfterUnloadingAllModulesOrClearingTheCache()
        {
            TSAssemblyInfo first = TestHost.ReadSamples();
            // While nothing has changed, the manager hands back the very same cached instance.
            Assert.Same(first, TestHost.ReadSamples());

            // Each info records the unload-all count at creation, so raising the count makes every
            // info cached before the raise stale.
            int count = AssemblyInfoManager.GetUnloadAllModulesCount();
            AssemblyInfoManager.IncrementUnloadAllModulesCount();
            Assert.Equal(count + 1, AssemblyInfoManager.GetUnloadAllModulesCount());

            // The stale info is replaced by a fresh read, and that fresh read is then cached in
            // turn.
            TSAssemblyInfo second = TestHost.ReadSamples();
            Assert.NotSame(first, second);
            Assert.Equal(count + 1, second.mUnloadAllModulesCountWhenCreated); // counted in the configuration AppDomain too
            Assert.Same(second, TestHost.ReadSamples());

            // Clearing the cache forces a fresh read even though the unload-all count is
            // unchanged.
            TestHost.Manager.ClearAssemblyInfoCache();
            Assert.NotSame(second, TestHost.ReadSamples());
        }

        [Fact]
        public void RewrittenAssemblyFileIsReadAgain()
        {
            TSAssemblyId id = new TSAssemblyId(TestHost.WriteLinkedAssemblies()[0], false);
            TSAssemblyInfo first = TestHost.Manager.GetAssemblyInfo_CallFromMetaDataAppDomainOnly(id);
            Assert.Same(first, TestHost.Manager.GetAssemblyInfo_CallFromMetaDataAppDomainOnly(id));

            // Moving the file's write time a minute forward makes the cached info out of date, so
            // the next request reads the file again.
            File.SetLastWriteTimeUtc(id.mStrongNameOrPath, DateTime.UtcNow.AddMinutes(1));
            Assert.NotSame(first, TestHost.Manager.GetAssemblyInfo_CallFromMetaDataAppDomainOnly(id));
        }

        [Fact]
        public void LoadFailureIsRecordedForOneSecond()
        {
            // A new GUID file name in the temp folder names a file that does not exist, so loading
            // it must fail.
            TSAssemblyId id = new TSAssemblyId(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".dll"), false);

            // The first failure surfaces as the raw load error rather than as a
            // ManagedTEException.
            Exception firstFailure = Record.Exception(() => TestHost.Manager.GetAssemblyInfo_CallFromMetaDataAppDomainOnly(id));
            Assert.NotNull(firstFailure);
            Assert.IsNotType<ManagedTEException>(firstFailure);

            // A repeat request within the recorded window gets the stored failure wrapped in a
            // ManagedTEException whose message starts with the first error's text and carries
            // kTEErrorOperationFailed.
            ManagedTEException recorded = Assert.Throws<ManagedTEException>(() => TestHost.Manager.GetAssemblyInfo_CallFromMetaDataAppDomainOnly(id));
            Assert.StartsWith(firstFailure.Message, recorded.Message);
            Assert.Equal((int)TEError.kTEErrorOperationFailed, recorded.ErrorCode);

            // Sleeping 1100 ms outlasts the one-second record, so the next attempt tries the load
            // again and again yields the raw error.
            Thread.Sleep(1100);
            Assert.IsNotType<ManagedTEException>(Record.Exception(() => TestHost.Manager.GetAssemblyInfo_CallFromMetaDataAppDomainOnly(id)));

            // Threads that fail to load the same assembly at once each get a load error.
            TSAssemblyId sharedId = new TSAssemblyId(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".dll"), false);
            // The barrier holds all four threads until each has arrived, so their failing loads of
            // the same path overlap.
            Barrier barrier = new Barrier(4);
            Exception[] failures = new Exception[4];
            Thread[] threads = Enumerable.Range(0, 4).Select(index => new Thread(() =>
            {
                barrier.SignalAndWait();
                failures[index] = Record.Exception(() => TestHost.Manager.GetAssemblyInfo_CallFromMetaDataAppDomainOnly(sharedId));
            })).ToArray();
            Array.ForEach(threads, thread => thread.Start());
            Array.ForEach(threads, thread => thread.Join());
            // IsAssignableFrom fails on null, so every thread must have received an exception, and
            // none of them may be an ArgumentException.
            Assert.All(failures, failure => Assert.IsNotType<ArgumentException>(Assert.IsAssignableFrom<Exception>(failure)));
        }

        [Fact]
        public void OpeningAnAssemblyPrefetchesTheAssembliesItRefersTo()
        {
            string[] paths = TestHost.WriteLinkedAssemblies();
            // Opening through the handle API starts prefetching of referenced assemblies; the
            // handle is released in the finally block.
            IntPtr handle = TestHost.Manager.GetAssemblyInfoAsIntPtr(new TSAssemblyId(paths[0], false));
            try
            {
                Assert.True(TestHost.Manager.GetAssemblyInfo_CallFromMetaDataAppDomainOnly(new TSAssemblyId(paths[0], false)).mExternalAssemblyInfoPrefetchingDone);

                // Reflection reads the private cache dictionary, which is keyed by
                // TSAssemblyId.GetKey().
                var cache = (Dictionary<string, TSAssemblyInfo>)typeof(AssemblyInfoManager).GetField("mAssemblies", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(TestHost.Manager);
                string referencedKey = new TSAssemblyId(paths[1], false).GetKey();
                // The referenced assembly can reach the cache after the call returns, so the loop
                // polls every 100 ms for up to 300 rounds, about 30 seconds.
                for (int wait = 0; wait < 300 && !cache.ContainsKey(referencedKey); ++wait)
                {
                    Thread.Sleep(100);
                }
                Assert.True(cache.ContainsKey(referencedKey));
            }
            finally
            {
                TestHost.Manager.FreeObjectHandle(handle);
            }
        }

        [Fact]
        public void HandleApiReadsAssemblyClassMemberParameterAndTypeInfo()
        {
            AssemblyInfoManager manager = TestHost.Manager;
            // Each handle below is obtained from one taken earlier: assembly, then class, then
            // member, then its parameter and return value, and the struct before its field.
            IntPtr assembly = manager.GetAssemblyInfoAsIntPtr(TestHost.SamplesId);
            IntPtr classInfo = manager.AssemblyInfo_GetClassInfoByName(assembly, kSamples + "SampleClass", true);
            IntPtr member = manager.ClassInfo_GetMemberBySignature(classInfo, "Add(Int32)");
            IntPtr parameter = manager.MemberInfo_GetNthParameterInfo(member, 0);
            IntPtr returnValue = manager.MemberInfo_GetReturnValueInfo(member);
            IntPtr enumInfo = manager.AssemblyInfo_GetEnumInfoByName(assembly, kSamples + "SampleLongEnum", true);
            IntPtr structInfo = manager.AssemblyInfo_GetStructDefInfoByName(assembly, kSamples + "SampleStruct", true);
            IntPtr field = manager.StructDefInfo_GetNthFieldInfo(structInfo, 0);

            Assert.Equal(typeof(SampleClass).Assembly.FullName, manager.AssemblyInfo_GetFullName(assembly));
            Assert.Equal(kSamples + "SampleClass", manager.ClassInfo_GetName(classInfo));
            Assert.True(manager.ClassInfo_HasConstructors(classInfo));
            Assert.True(manager.ClassInfo_HasInstanceMembers(classInfo));
            Assert.Equal(TSDotNetMemberTypes.Method, manager.MemberInfo_GetMemberType(member));
            Assert.Equal("Int32 Add(Int32)", manager.MemberInfo_GetPrototypeString(member));
            Assert.Equal(1, manager.MemberInfo_GetNumParameters(member));
            Assert.Equal("value", manager.ParameterInfo_GetName(parameter));
            // A parameter handle also serves as data type info, so the DataTypeInfo calls accept
            // it.
            Assert.Equal(TSDotNetTypes.Int32, manager.DataTypeInfo_GetTestStandType(parameter));
            Assert.Equal("System.Int32", manager.DataTypeInfo_GetTypeName(returnValue));
            Assert.Equal(TSDotNetTypes.Int64, manager.EnumInfo_GetUnderlyingType(enumInfo));
            // Six entries come from three struct fields, each listed as a Get and a Set; field 0
            // is "X - Get".
            Assert.Equal(6, manager.StructDefInfo_GetNumFields(structInfo));
            Assert.Equal("X - Get", manager.MemberInfo_GetSignature(field));

            // Handles are released in the reverse of the order they were obtained, children before
            // the handles they came from.
            foreach (IntPtr handle in new[] { field, structInfo, enumInfo, returnValue, parameter, member, classInfo, assembly })
            {
                manager.FreeObjectHandle(handle);
            }
        }

        [Fact]
        public void TypeNotInTheAssemblyIsAnErrorNamingIt()
        {
            TSAssemblyInfo info = TestHost.ReadSamples();

            // With true, a lookup of an absent type throws; with false it returns null, as the
            // last assertion shows.
            ManagedTEException classError = Assert.Throws<ManagedTEException>(() => info.GetClassInfoByName("NoSuchClass", true));
            ManagedTEException enumError = Assert.Throws<ManagedTEException>(() => info.GetEnumInfoByName("NoSuchEnum", true));
            ManagedTEException structError = Assert.Throws<ManagedTEException>(() => info.GetStructDefInfoByName("NoSuchStruct", true));

            // The message names both the missing type and the assembly's full name, and the class
            // error carries ErrInvalidArg.
            Assert.Equal("The class 'NoSuchClass' is not included in the assembly '" + info.mFullName + "'.", classError.Message);
            Assert.Equal((int)TEError.ErrInvalidArg, classError.ErrorCode);
            Assert.Equal("The enumeration 'NoSuchEnum' is not included in the assembly '" + info.mFullName + "'.", enumError.Message);
            Assert.Equal("The struct 'NoSuchStruct' is not included in the assembly '" + info.mFullName + "'.", structError.Message);
            Assert.Null(info.GetClassInfoByName("NoSuchClass", false));
        }

        [Fact]
        public void CallPathEndsInTheAssemblyOfTheLastReturnedType()
        {
            string[] paths = TestHost.WriteLinkedAssemblies();
            TSAssemblyId root = new TSAssemblyId(paths[0], false);

            // The path walks class/member pairs starting from the root assembly and yields the
            // assembly of the last member's return type; the method "Next()" and the property
            // getter "Second - Get" both lead into the second linked assembly.
            Assert.Equal(paths[1], TestHost.Manager.GetAssemblyIdForCallPath(root, new[] { "Links.IFirstLink" }, new[] { "Next()" }).mStrongNameOrPath);
            Assert.Equal(paths[1], TestHost.Manager.GetAssemblyIdForCallPath(root, new[] { "Links.IFirstLink" }, new[] { "Second - Get" }).mStrongNameOrPath);
            // "Use Existing Object" returns the class's own type, so the path stays in the root
            // assembly and the root id comes back.
            Assert.Equal(root, TestHost.Manager.GetAssemblyIdForCallPath(root, new[] { "Links.IFirstLink" }, new[] { "Use Existing Object(Links.IFirstLink)" }));
        }

        [Fact]
        public void CallPathThroughAnUnknownOrUncallableMemberIsAnError()
        {
            TSAssemblyInfo info = TestHost.ReadSamples();
            string[] classNames = { kSamples + "SampleClass" };

            // Three ways a path can fail: a member the class lacks, a member returning void, and
            // "GetNumbers()", which the test treats as an array-returning member.
            ManagedTEException unknown = Assert.Throws<ManagedTEException>(() => TestHost.Manager.GetAssemblyIdForCallPath(TestHost.SamplesId, classNames, new[] { "Missing()" }));
            ManagedTEException voidMember = Assert.Throws<ManagedTEException>(() => TestHost.Manager.GetAssemblyIdForCallPath(TestHost.SamplesId, classNames, new[] { "Reset()" }));
            ManagedTEException arrayMember = Assert.Throws<ManagedTEException>(() => TestHost.Manager.GetAssemblyIdForCallPath(TestHost.SamplesId, classNames, new[] { "GetNumbers()" }));

            Assert.Equal("The member 'Missing()' is not part of the class '" + classNames[0] + "' in the assembly '" + info.mFullName + "'.", unknown.Message);
            Assert.Equal("The member 'Reset()' of the class '" + classNames[0] + "' in the assembly '" + info.mFullName + "' does not return an object whose members can be called.", voidMember.Message);
            // Void and array returns share one message that differs only in the member's
            // signature.
            Assert.Equal(voidMember.Message.Replace("Reset()", "GetNumbers()"), arrayMember.Message);
        }

        [Fact]
        public void ClassNamesAreShortenedAndTagged()
        {
            string[] typeNames = null, displayNames = null;
            // Both arrays are filled in step, so a display name and its full type name share an
            // index.
            TestHost.ReadSamples().GetClassNames(ref typeNames, ref displayNames);

            Assert.Contains("Samples.SampleClass", displayNames);
            // Display names drop the common namespace and get tags for structs, interfaces and
            // classes that cannot be created; generics appear in closed form such as <Int32>,
            // never with the backtick arity form.
            Assert.Contains("Samples.SampleStruct (struct)", displayNames);
            Assert.Contains("Samples.IFirst (interface)", displayNames);
            Assert.Contains("Samples.SampleAbstract (not creatable)", displayNames);
            Assert.Contains("Samples.SampleGeneric<Int32>", displayNames);
            Assert.DoesNotContain(displayNames, name => name.StartsWith("Samples.SampleGeneric`", StringComparison.Ordinal));
            Assert.Equal(kSamples + "SampleClass", typeNames[Array.IndexOf(displayNames, "Samples.SampleClass")]);
        }

        [Fact]
        public void MemberNamesListInstanceMembersThenConstructorsAndStaticMembers()
        {
            TSClassInfo sampleClass = TestHost.SampleClass("SampleClass");

            List<string> instanceMembers = MemberDisplayNames(sampleClass, true);
            Assert.Contains("Add(Int32)", instanceMembers);
            Assert.Contains("Add(Double, Double)", instanceMembers);
            Assert.Contains("Name - Get", instanceMembers);
            Assert.Contains("Name - Set", instanceMembers);
            // Level is a field, yet it is listed with a "Set" entry like a property setter.
            Assert.Contains("Level - Set", instanceMembers);
            // Static members such as Count() stay out of the instance list.
            Assert.DoesNotContain("Count()", instanceMembers);

            List<string> staticMembers = MemberDisplayNames(sampleClass, false);
            // The non-instance list begins, in this order, with "Use Existing Object", the
            // constructor and "Create Remote Object", and static members carry the " (static)"
            // tag.
            Assert.Equal(new[] { "Use Existing Object", "SampleClass()", "Create Remote Object" }, staticMembers.Take(3));
            Assert.Contains("Count() (static)", staticMembers);
            Assert.DoesNotContain("Add(Int32)", staticMembers);

            List<string> structMembers = MemberDisplayNames(TestHost.SampleClass("SampleStruct"), false);
            Assert.Equal(new[] { "Use Existing Object", "SampleStruct()", "Create Remote Object" }, structMembers.Take(3));
        }

        [Fact]
        public void InterfaceMembersIncludeInheritedOnesAndMarkClashes()
        {
            TSClassInfo both = TestHost.SampleClass("IBoth");

            List<string> members = MemberDisplayNames(both, true);
            // Members inherited from several base interfaces are merged; a signature reached
            // through more than one base is tagged "(ambiguous)".
            Assert.Contains("Common() (ambiguous)", members);
            Assert.Contains("Shared - Get", members);
            // "Shared" appears exactly once, as its getter.
            Assert.Equal(1, members.Count(name => name.StartsWith("Shared", StringComparison.Ordinal)));
            Assert.True(both.mInstanceMembersCount > 0);
            Assert.Contains("Common() (ambiguous)", MemberDisplayNames(TestHost.SampleClass("IClashes"), true));
        }

        [Fact]
        public void MemberByNameFindsOverloadsAndFallsBackToGetAndSet()
        {
            TSClassInfo sampleClass = TestHost.SampleClass("SampleClass");
            bool ambiguous = false;

            // A plain name shared by overloads returns one of them and sets the ref flag; the flag
            // is assigned on every call, so the unique "Count" clears it again.
            Assert.Equal("Add", sampleClass.GetMemberByMemberName("Add", ref ambiguous).mName);
            Assert.True(ambiguous);
            Assert.Equal("Count()", sampleClass.GetMemberByMemberName("Count", ref ambiguous).mSignature);
            Assert.False(ambiguous);
            // A plain property name resolves to its getter, a field name to its get entry, an
            // explicit " - Set" suffix to the setter, and the class name to its constructor; an
            // unknown name returns null.
            Assert.Equal(TSDotNetMemberTypes.GetProperty, sampleClass.GetMemberByMemberName("Name", ref ambiguous).mMemberType);
            Assert.Equal(TSDotNetMemberTypes.SetField, sampleClass.GetMemberByMemberName("Level - Set", ref ambiguous).mMemberType);
            Assert.Equal(TSDotNetMemberTypes.GetField, sampleClass.GetMemberByMemberName("Level", ref ambiguous).mMemberType);
            Assert.Equal(TSDotNetMemberTypes.Constructor, sampleClass.GetMemberByMemberName("SampleClass", ref ambiguous).mMemberType);
            Assert.Null(sampleClass.GetMemberByMemberName("Missing", ref ambiguous));
            Assert.Equal("Add(Int32)", sampleClass.GetMemberBySignature("Add(Int32)").mSignature);
        }

        [Fact]
        public void MemberThatNeedsAnUnloadableTypeIsFoundByItsPlainName()
        {
            // Mono cannot load a type whose members name a missing assembly, so this member is made as the
            // retriever makes it on the .NET Framework: named with the " {Requires Unloadable Type}" postfix.
            TSClassInfo classInfo = new TSClassInfo(String.Empty);
            // Only mMembersSortedByMemberName is filled, which is enough for
            // IsPossiblyMemberWithUnloadableType to search.
            TSMemberInfo member = new TSMemberInfo();
            member.mName = "Link {Requires Unloadable Type}";
            member.mSignature = member.mName + " - Set";
            member.mMemberType = TSDotNetMemberTypes.SetField;
            member.mUnloadableAssemblyFromWhichATypeIsRequired = "MissingAssembly";
            classInfo.mMembersSortedByMemberName = new List<TSMemberInfo> { member };
            string unloadableAssemblyName = null;

            // The query matches once the postfix is removed from the stored name, and the ref
            // argument receives the assembly that cannot be loaded.
            Assert.True(classInfo.IsPossiblyMemberWithUnloadableType("Link - Set", ref unloadableAssemblyName));
            Assert.Equal("MissingAssembly", unloadableAssemblyName);
            // The plain name without the " - Set" suffix matches as well.
            Assert.True(classInfo.IsPossiblyMemberWithUnloadableType("Link", ref unloadableAssemblyName));
            // The member has only a Set entry, so "Link - Get" does not match, and the ref
            // argument is reset to null.
            Assert.False(classInfo.IsPossiblyMemberWithUnloadableType("Link - Get", ref unloadableAssemblyName));
            Assert.Null(unloadableAssemblyName);
        }

        [Fact]
        public void SignaturesShowArraysByRefAndClosedGenerics()
        {
            TSClassInfo sampleClass = TestHost.SampleClass("SampleClass");

            // Rectangular arrays show as [,], jagged arrays as [][], and by-ref parameters get the
            // "ByRef" suffix.
            Assert.Equal("Int32[,] Grid - Get", sampleClass.GetMemberBySignature("Grid - Get").mPrototypeString);
            Assert.Equal("Int32[][] Jagged - Get", sampleClass.GetMemberBySignature("Jagged - Get").mPrototypeString);
            Assert.Equal("Void Swap(Int32 ByRef, Int32 ByRef)", sampleClass.GetMemberBySignature("Swap(Int32 ByRef, Int32 ByRef)").mPrototypeString);
            Assert.True(sampleClass.GetMemberBySignature("Swap(Int32 ByRef, Int32 ByRef)").mParameters[1].mIsOutOnly);
            // A closed generic return type shows its type argument, and that closed form is itself
            // registered as a class marked fully specified; the open `1 name is not.
            Assert.Equal(kSamples + "SampleGeneric<Int32> Wrapped - Get", sampleClass.GetMemberBySignature("Wrapped - Get").mPrototypeString);
            Assert.True(TestHost.ReadSamples().GetClassInfoByName(kSamples + "SampleGeneric<Int32>", true).mIsFullySpecifiedGeneric);
            Assert.Null(TestHost.ReadSamples().GetClassInfoByName(kSamples + "SampleGeneric`1", false));
        }

        [Fact]
        public void StructFieldsAndEnumValuesKeepTheirDeclaration()
        {
            TSAssemblyInfo info = TestHost.ReadSamples();

            // Fields keep their declaration order, each as a Get entry followed by a Set entry.
            Assert.Equal(new[] { "X - Get", "X - Set", "Label - Get", "Label - Set", "A - Get", "A - Set" },
                         info.GetStructDefInfoByName(kSamples + "SampleStruct", true).mFieldsSortedByOriginalOrder.Select(field => field.mSignature));
            // Enum values are stored in the type their range needs: long for 5000000000, ulong for
            // ulong.MaxValue, and double for the remaining sample enum, whose values 0 and 5
            // become 0.0 and 5.0.
            Assert.Equal(new long[] { 5000000000 }, info.GetEnumInfoByName(kSamples + "SampleLongEnum", true).mEnumValues);
            Assert.Equal(new ulong[] { ulong.MaxValue }, info.GetEnumInfoByName(kSamples + "SampleULongEnum", true).mEnumValues);
            Assert.Equal(new double[] { 0, 5 }, info.GetEnumInfoByName(kSamples + "SampleEnum", true).mEnumValues);
            Assert.Equal(new[] { "First", "Second" }, info.GetEnumInfoByName(kSamples + "SampleEnum", true).mEnumNames);
        }

        [Fact]
        public void HelpStringsComeFromTheXmlDocumentation()
        {
            AssemblyInfoManager manager = TestHost.Manager;
            IntPtr assembly = manager.GetAssemblyInfoAsIntPtr(TestHost.SamplesId);
            IntPtr classInfo = manager.AssemblyInfo_GetClassInfoByName(assembly, kSamples + "SampleClass", true);
            IntPtr structInfo = manager.AssemblyInfo_GetStructDefInfoByName(assembly, kSamples + "SampleStruct", true);
            // Help strings are loaded per class or struct on request; the later reads through
            // TestHost.SampleClass see them, so they reach the cached class info.
            manager.ClassInfo_LoadHelpStringsIfNeeded(classInfo);
            manager.StructDefInfo_LoadHelpStringsIfNeeded(structInfo);
            TSClassInfo sampleClass = TestHost.SampleClass("SampleClass");

            Assert.Equal("A sample class.", manager.ClassInfo_GetHelpString(classInfo));
            Assert.Equal("Adds one.", sampleClass.GetMemberBySignature("Add(Int32)").mHelpString);
            Assert.Equal("The number to add to.", sampleClass.GetMemberBySignature("Add(Int32)").mParameters[0].mHelpString);
            Assert.Equal("The number plus one.", sampleClass.GetMemberBySignature("Add(Int32)").mReturnValue.mHelpString);
            // The type reference in the documentation text is rendered as the type's full name.
            Assert.Equal("Adds two numbers, like DotNetAdapterManagedSupport.Tests.Samples.SampleStruct.", sampleClass.GetMemberBySignature("Add(Double, Double)").mHelpString);
            Assert.Equal("The name.", sampleClass.GetMemberBySignature("Name - Set").mHelpString);
            Assert.Equal("The level.", sampleClass.GetMemberBySignature("Level - Get").mHelpString);
            bool ambiguous = false;
            Assert.Equal("Moves by kind grid, or by null.", sampleClass.GetMemberByMemberName("Move", ref ambiguous).mHelpString);
            // A conversion operator is found by its metadata name op_Implicit.
            Assert.Equal("Converts to a number.", sampleClass.GetMemberByMemberName("op_Implicit", ref ambiguous).mHelpString);
            Assert.Equal("The horizontal position.", TestHost.ReadSamples().GetStructDefInfoByName(kSamples + "SampleStruct", true).GetMemberBySignature("X - Get").mHelpString);

            // Loading for the whole assembly also fills the struct's own class-level help string.
            TestHost.ReadSamples().LoadAllHelpStringsIfNeeded();
            Assert.Equal("A sample struct.", TestHost.SampleClass("SampleStruct").mHelpString);

            foreach (IntPtr handle in new[] { structInfo, classInfo, assembly })
            {
                manager.FreeObjectHandle(handle);
            }
        }
    }
}
