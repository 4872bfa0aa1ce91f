/*
 * Exercises the runtime side and shared utilities: RuntimeAssemblyInfoManager caches
 * TSAssemblyInfo objects that hold loaded Type objects and add class infos as they are looked up,
 * while Module1 maps member data types to struct and enum infos, enum representations, array
 * element types and numeric arrays. ManagedToUnmanagedUtilities fills resource strings from a
 * strings file found next to the library and throws ManagedTEException, whose error code survives
 * crossing into another AppDomain. TSUtilities walks array indices and maps .NET types to
 * TSDotNetTypes values. Several tests create child AppDomains, so they rely on the .NET Framework
 * AppDomain API.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using DotNetAdapterManagedSupport.Tests.Samples;
using Xunit;

namespace DotNetAdapterManagedSupport.Tests
{
    public class RuntimeAndUtilityTests
    {
        /// <summary>
        /// Namespace prefix of every sample type, joined to a short name to form the keys used
        /// below.
        /// </summary>
        private const string kSamples = "DotNetAdapterManagedSupport.Tests.Samples.";

        /// <summary>
        /// Static so that AppDomain.DoCallBack can run it in another domain without marshalling a
        /// target object.
        /// </summary>
        private static void ThrowEngineErrorInThisDomain()
        {
            ManagedToUnmanagedUtilities.ThrowManagedTEException("Raised in another AppDomain.", TEError.ErrInvalidArg);
        }

        private static void GetStaticMemberTagInThisDomain()
        {
            // The string is handed back to the calling domain through AppDomain data, because
            // DoCallBack returns nothing.
            AppDomain.CurrentDomain.SetData("StaticMemberTag", ManagedToUnmanagedUtilities.GetRString("DOTNET_ADAPTER", "STATIC_MEMBER_TAG"));
        }

        [Fact]
        public void RuntimeInfoLoadsClassesOnDemand()
        {
            RuntimeAssemblyInfoManager manager = RuntimeAssemblyInfoManager.GetManager();
            TSAssemblyInfo info = manager.GetAssemblyInfo(TestHost.SamplesId);

            // Repeated requests return the same cached info.
            Assert.Same(info, manager.GetAssemblyInfo(TestHost.SamplesId));
            Assert.Contains(kSamples + "SampleClass", info.mAllClassTypes.Keys);
            Assert.Equal(typeof(SampleClass).FullName, info.GetClassInfoByName(kSamples + "SampleClass", true).mType.FullName);
            Assert.Equal(typeof(SampleStruct).FullName, info.GetStructDefInfoByName(kSamples + "SampleStruct", true).mType.FullName);
            Assert.True(info.GetClassInfoByName(kSamples + "SampleGeneric<Int32>", true).mIsFullySpecifiedGeneric);
            // mAllClassTypes lists every class type up front, while mClasses gains entries only as
            // classes are looked up, so an unused class is absent until EnsureAllInfoLoaded fills
            // in the rest.
            Assert.DoesNotContain(kSamples + "SampleAbstract", info.mClasses.Keys);
            info.EnsureAllInfoLoaded();
            Assert.All(info.mAllClassTypes.Keys, name => Assert.Contains(name, info.mClasses.Keys));

            TSAssemblyInfo typesAssemblyInfo = null;
            // The search extends to referenced assemblies, and the ref argument receives the info
            // of the assembly that holds the class; with true, an unknown name throws.
            Assert.NotNull(info.FindClassInfoByNameInDependencies(typeof(TSAssemblyId).FullName, true, ref typesAssemblyInfo));
            Assert.Equal(typeof(TSAssemblyId).Assembly.FullName, typesAssemblyInfo.mFullName);
            Assert.Throws<ManagedTEException>(() => info.FindClassInfoByNameInDependencies("NoSuchClass", true, ref typesAssemblyInfo));

            // The basic types assembly is the one defining Int32.
            Assert.Equal(typeof(int).Assembly.FullName, manager.GetBasicTypesAssemblyInfo().mFullName);
            Assert.Same(info, manager.GetAssemblyInfoFromFullName(info.mFullName));
            // The resolve handler returns the loaded Assembly for a known full name and null for
            // any other name.
            Assert.Same(info.mAssembly, TSAppDomainExecutor.AssemblyResolveEventHandlerForMovingCodeModulesFromLoadFromToLoadContext(null, new ResolveEventArgs(info.mFullName)));
            Assert.Null(TSAppDomainExecutor.AssemblyResolveEventHandlerForMovingCodeModulesFromLoadFromToLoadContext(null, new ResolveEventArgs("NoSuchAssembly")));
        }

        [Fact]
        public unsafe void ParameterTypeHelpersFindStructsEnumsAndArrayElements()
        {
            TSAssemblyInfo info = TestHost.ReadSamples();
            TSClassInfo sampleClass = info.GetClassInfoByName(kSamples + "SampleClass", true);
            TSAssemblyInfo structAssemblyInfo = null;
            TSStructDefInfo structDefInfo = null;
            TSEnumInfo enumInfo = null;

            // A struct-typed return value resolves to the sample assembly's info and to the same
            // cached struct definition.
            Module1.GetStructDefInfo(info, sampleClass.GetMemberBySignature("Position - Get").mReturnValue, ref structAssemblyInfo, ref structDefInfo, false);
            Assert.Same(info, structAssemblyInfo);
            Assert.Same(info.mStructDefs[kSamples + "SampleStruct"], structDefInfo);

            Module1.GetEnumInfo(info, sampleClass.GetMemberBySignature("DisposeType - Get").mReturnValue, ref enumInfo, false);
            Assert.Equal(new[] { "None", "Normal", "ArrayAware" }, enumInfo.mEnumNames);

            TSAssemblyInfo runtimeInfo = RuntimeAssemblyInfoManager.GetManager().GetAssemblyInfo(TestHost.SamplesId);
            // With the runtime info and true as the last argument, the enum info carries the
            // loaded Type.
            Module1.GetEnumInfo(runtimeInfo, runtimeInfo.GetClassInfoByName(kSamples + "SampleClass", true).GetMemberBySignature("Mode - Get").mReturnValue, ref enumInfo, true);
            Assert.Equal(typeof(SampleEnum).FullName, enumInfo.mType.FullName);

            // Representation follows the underlying type: long maps to Int64, ulong to UInt64, and
            // the remaining sample enum to Double.
            Assert.Equal(ExternalNames.PropertyRepresentations.Int64, Module1.GetEnumRepresentation(typeof(SampleLongEnum)));
            Assert.Equal(ExternalNames.PropertyRepresentations.UInt64, Module1.GetEnumRepresentation(typeof(SampleULongEnum)));
            Assert.Equal(ExternalNames.PropertyRepresentations.Double, Module1.GetEnumRepresentation(typeof(SampleEnum)));

            bool isJagged = false;
            Type arrayType = typeof(int[][]);
            // For int[][] the jagged flag is set and arrayType is replaced by the element type
            // int; string[,] is rectangular, so the flag is cleared.
            Assert.Equal(TSDotNetTypes.Int32, Module1.GetArrayElementType(&isJagged, ref arrayType));
            Assert.True(isJagged);
            Assert.Equal(typeof(int), arrayType);
            arrayType = typeof(string[,]);
            Assert.Equal(TSDotNetTypes.String, Module1.GetArrayElementType(&isJagged, ref arrayType));
            Assert.False(isJagged);

            // The array type matches the enum representation, so Int32 yields double[].
            Assert.IsType<long[]>(Module1.CreateNumericArray(TSDotNetTypes.Int64, 2));
            Assert.IsType<ulong[]>(Module1.CreateNumericArray(TSDotNetTypes.UInt64, 2));
            Assert.IsType<double[]>(Module1.CreateNumericArray(TSDotNetTypes.Int32, 2));
            Assert.Equal(ulong.MaxValue, Module1.ConvertEnumValue(TSDotNetTypes.UInt64, SampleULongEnum.Huge));
            Assert.Equal(5000000000L, Module1.ConvertEnumValue(TSDotNetTypes.Int64, SampleLongEnum.Big));
            Assert.Equal(5.0, Module1.ConvertEnumValue(TSDotNetTypes.Int32, SampleEnum.Second));
        }

        [Fact]
        public void ResourceStringsAreFilledIn()
        {
            // Extra arguments fill the placeholders in order; arguments the string does not use,
            // such as "C" and "D", are ignored, and null ones are accepted.
            Assert.Equal("Error 3: ", ManagedToUnmanagedUtilities.GetRString("ERR_DESCR", "ERROR_PREFIX", "3"));
            Assert.Equal("Reference to a A object: B", ManagedToUnmanagedUtilities.GetRString("DOTNET_ADAPTER", "OBJ_REF_DISPLAY_STRING_WITH_TOSTRING", "A", "B", "C", "D"));
            Assert.Equal(" (static)", ManagedToUnmanagedUtilities.GetRString("DOTNET_ADAPTER", "STATIC_MEMBER_TAG", null, null, null, null, "E"));
            // A "%" inside an argument is copied through literally instead of being read as a
            // placeholder.
            Assert.Equal("Reference to a A object: 50%3", ManagedToUnmanagedUtilities.GetRString("DOTNET_ADAPTER", "OBJ_REF_DISPLAY_STRING_WITH_TOSTRING", "A", "50%3", "C"));

            // The library finds its strings file in a folder whose name is no plain URI path.
            string folder = Path.Combine(Path.GetTempPath(), "DotNetAdapterManagedSupportTests", Guid.NewGuid().ToString("N"), "C#");
            string buildFolder = Path.GetDirectoryName(TestHost.SamplesId.mStrongNameOrPath);
            Directory.CreateDirectory(folder);
            foreach (string fileName in new[] { "DotNetAdapterManagedSupport.dll", "DotNetAdapterManagedSupport.Tests.dll", "DotNetAdapterStrings.ini" })
            {
                File.Copy(Path.Combine(buildFolder, fileName), Path.Combine(folder, fileName));
            }
            // The new domain's application base is the copied folder, so the library and its
            // strings file load from there.
            AppDomain installed = AppDomain.CreateDomain("InstalledDomain", null, new AppDomainSetup { ApplicationBase = folder });
            try
            {
                installed.DoCallBack(GetStaticMemberTagInThisDomain);
                Assert.Equal(" (static)", installed.GetData("StaticMemberTag"));
            }
            finally
            {
                AppDomain.Unload(installed);
            }

            // An unknown tag throws, and the message names both the section and the tag.
            ManagedTEException missing = Assert.Throws<ManagedTEException>(() => ManagedToUnmanagedUtilities.GetRString("ERR_DESCR", "NO_SUCH_TAG"));
            Assert.Contains("ERR_DESCR", missing.Message);
            Assert.Contains("NO_SUCH_TAG", missing.Message);
        }

        [Fact]
        public void EngineErrorsKeepTheirCodeAcrossAppDomains()
        {
            Exception inner = new InvalidOperationException("inner");
            // The inner exception is kept as given, not wrapped again.
            ManagedTEException local = Assert.Throws<ManagedTEException>(() => ManagedToUnmanagedUtilities.ThrowManagedTEException("Failed.", TEError.kTEErrorOperationFailed, inner));
            Assert.Equal((int)TEError.kTEErrorOperationFailed, local.ErrorCode);
            Assert.Same(inner, local.InnerException);

            AppDomain other = TestHost.CreateChildDomain("EngineErrorDomain");
            try
            {
                Exception thrown = Record.Exception(() => other.DoCallBack(ThrowEngineErrorInThisDomain));
                // DoCallBack may deliver the exception wrapped in TargetInvocationException, so it
                // is unwrapped before checking that code and message survived the domain crossing.
                ManagedTEException remote = Assert.IsType<ManagedTEException>((thrown is TargetInvocationException) ? thrown.InnerException : thrown);
                Assert.Equal((int)TEError.ErrInvalidArg, remote.ErrorCode);
                Assert.Equal("Raised in another AppDomain.", remote.Message);
            }
            finally
            {
                AppDomain.Unload(other);
            }
        }

        [Fact]
        public void ArrayIndicesVisitEveryElementFromTheLowerBounds()
        {
            // A 2×2 array whose lower bounds are 1 and 5, so valid indices are 1–2 and 5–6.
            Array array = Array.CreateInstance(typeof(int), new[] { 2, 2 }, new[] { 1, 5 });
            // Null indices make the first call start at the lower bounds.
            int[] indices = null;
            var visited = new System.Collections.Generic.List<string>();

            while (TSUtilities.UpdateDotNetArrayIndicesForNextElement(array, ref indices))
            {
                visited.Add(indices[0] + "," + indices[1]);
            }

            // The first dimension advances fastest: (1,5), (2,5), then (1,6), (2,6), after which
            // the call returns false.
            Assert.Equal(new[] { "1,5", "2,5", "1,6", "2,6" }, visited);
            int[] emptyIndices = null;
            // An empty array yields no element, so the very first call returns false.
            Assert.False(TSUtilities.UpdateDotNetArrayIndicesForNextElement(new int[0], ref emptyIndices));
        }

        [Fact]
        public void TypesConvertToTestStandTypes()
        {
            // Both null and void map to Void.
            Assert.Equal(TSDotNetTypes.Void, TSUtilities.ConvertTypeToTestStandType(null));
            Assert.Equal(TSDotNetTypes.Void, TSUtilities.ConvertTypeToTestStandType(typeof(void)));
            Assert.Equal(TSDotNetTypes.Float, TSUtilities.ConvertTypeToTestStandType(typeof(float)));
            Assert.Equal(TSDotNetTypes.UInt64, TSUtilities.ConvertTypeToTestStandType(typeof(ulong)));
            Assert.Equal(TSDotNetTypes.String, TSUtilities.ConvertTypeToTestStandType(typeof(string)));
            Assert.Equal(TSDotNetTypes.Enum, TSUtilities.ConvertTypeToTestStandType(typeof(SampleEnum)));
            Assert.Equal(TSDotNetTypes.Decimal, TSUtilities.ConvertTypeToTestStandType(typeof(decimal)));
            Assert.Equal(TSDotNetTypes.Struct, TSUtilities.ConvertTypeToTestStandType(typeof(SampleStruct)));
            Assert.Equal(TSDotNetTypes.Object, TSUtilities.ConvertTypeToTestStandType(typeof(object)));
            Assert.Equal(TSDotNetTypes.Class, TSUtilities.ConvertTypeToTestStandType(typeof(SampleClass)));
            // 0x80070002 is the file-not-found HRESULT; unchecked is needed because the value
            // exceeds int.MaxValue.
            Assert.Equal(unchecked((int)0x80070002), TSUtilities.GetHRForExceptionWithoutSideEffects(new FileNotFoundException()));
        }
    }
}
