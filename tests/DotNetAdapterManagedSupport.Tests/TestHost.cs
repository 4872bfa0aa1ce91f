using System;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using Xunit;

// The tests share the library's singletons, and AppDomains, GC and timing: run them one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DotNetAdapterManagedSupport.Tests
{
    // Does the host's part: the engine initializes the managers once at start.
    internal static class TestHost
    {
        /// <summary>
        /// Runs before the first use of any TestHost member, so the managers are initialized once
        /// before any test reaches them.
        /// </summary>
        static TestHost()
        {
            TSAppDomainManager.InitializeSingleton(null);
            AssemblyInfoManager.InitializeSingleton(null);
        }

        internal static AssemblyInfoManager Manager
        {
            get { return AssemblyInfoManager.GetManager(); }
        }

        internal static TSAppDomainManager AppDomainManager
        {
            get { return TSAppDomainManager.gManager; }
        }

        // The test assembly holds the sample types; its code base, not a shadow copy, has the XML documentation beside it.
        internal static TSAssemblyId SamplesId
        {
            // A new id is built on each get; LocalPath turns the code base URI into a file path.
            get { return new TSAssemblyId(new Uri(typeof(TestHost).Assembly.CodeBase).LocalPath, false); }
        }

        // An AppDomain that finds the test assembly, for code of the tests that runs there.
        internal static AppDomain CreateChildDomain(string name)
        {
            AppDomainSetup setup = new AppDomainSetup();
            // The test assembly's folder, so the child domain can load it to run the delegates the
            // tests pass in.
            setup.ApplicationBase = Path.GetDirectoryName(SamplesId.mStrongNameOrPath);
            return AppDomain.CreateDomain(name, null, setup);
        }

        internal static TSAssemblyInfo ReadSamples()
        {
            return Manager.GetAssemblyInfo_CallFromMetaDataAppDomainOnly(SamplesId);
        }

        internal static TSClassInfo SampleClass(string name)
        {
            return ReadSamples().GetClassInfoByName("DotNetAdapterManagedSupport.Tests.Samples." + name, true);
        }

        // Writes, in a new folder, an assembly with interface Links.IFirstLink { Links.ISecondLink Next(); Links.ISecondLink Second { get; } }
        // and the assembly of Links.ISecondLink; returns their paths. Interfaces refer to no other assembly.
        internal static string[] WriteLinkedAssemblies()
        {
            // A new folder per call, and the suffix gives unique assembly names, so calls in one
            // process or across runs do not clash.
            string folder = Path.Combine(Path.GetTempPath(), "DotNetAdapterManagedSupportTests", Guid.NewGuid().ToString("N"));
            string suffix = Guid.NewGuid().ToString("N");
            TypeAttributes interfaceAttributes = TypeAttributes.Public | TypeAttributes.Interface | TypeAttributes.Abstract;
            MethodAttributes methodAttributes = MethodAttributes.Public | MethodAttributes.Abstract | MethodAttributes.Virtual | MethodAttributes.HideBySig | MethodAttributes.NewSlot;
            Directory.CreateDirectory(folder);

            // The second assembly is defined first because the first one's members return its
            // type.
            AssemblyBuilder second = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("SecondLink" + suffix), AssemblyBuilderAccess.Save, folder);
            TypeBuilder secondType = second.DefineDynamicModule("SecondLink", "SecondLink" + suffix + ".dll").DefineType("Links.ISecondLink", interfaceAttributes);
            AssemblyBuilder first = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("FirstLink" + suffix), AssemblyBuilderAccess.Save, folder);
            TypeBuilder firstType = first.DefineDynamicModule("FirstLink", "FirstLink" + suffix + ".dll").DefineType("Links.IFirstLink", interfaceAttributes);
            firstType.DefineMethod("Next", methodAttributes, secondType, Type.EmptyTypes);
            // The getter is named get_Second and marked SpecialName, as compilers emit property
            // accessors.
            MethodBuilder getter = firstType.DefineMethod("get_Second", methodAttributes | MethodAttributes.SpecialName, secondType, Type.EmptyTypes);
            firstType.DefineProperty("Second", PropertyAttributes.None, secondType, null).SetGetMethod(getter);
            // Both types are completed before their assemblies are saved.
            secondType.CreateType();
            firstType.CreateType();
            second.Save("SecondLink" + suffix + ".dll");
            first.Save("FirstLink" + suffix + ".dll");
            // The first assembly's path comes first, then the second's.
            return new[] { Path.Combine(folder, "FirstLink" + suffix + ".dll"), Path.Combine(folder, "SecondLink" + suffix + ".dll") };
        }
    }
}
