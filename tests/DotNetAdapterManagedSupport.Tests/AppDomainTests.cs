/*
 * Tests the adapter's AppDomain handling with xUnit. The tests cover reference counting of named,
 * private and existing AppDomains, object handles that dispose, describe and compare objects,
 * timed and requested garbage collection, the GAC name list, the execution entry point and module
 * uninitialization. Code that runs in another AppDomain reports back through process environment
 * variables, which every AppDomain of the process shares, unlike statics. Unloads started by a
 * release are awaited by polling, because the release may return before the unload is done.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Remoting;
using System.Runtime.Serialization;
using System.Threading;
using Xunit;

namespace DotNetAdapterManagedSupport.Tests
{
    public class AppDomainTests
    {
        /// <summary>
        /// xUnit runs the tests of one class one at a time, so each variable can serve every test
        /// that uses it; each test clears it before use.
        /// </summary>
        private const string kUninitializerVariable = "DotNetAdapterManagedSupportTestsUninitializer";
        private const string kUnloadedVariable = "DotNetAdapterManagedSupportTestsUnloaded";

        /// <summary>
        /// Counts Dispose calls, showing which objects FreeObjectHandle disposed and how many
        /// times.
        /// </summary>
        private class DisposeCounter : IDisposable
        {
            public int mCount;

            public void Dispose()
            {
                ++mCount;
            }
        }

        /// <summary>
        /// A fixed ToString and one that throws give the two outcomes of
        /// ObjectHandleToDisplayString.
        /// </summary>
        private class Describes
        {
            public override string ToString()
            {
                return "described";
            }
        }

        private class FailsToDescribe
        {
            public override string ToString()
            {
                throw new InvalidOperationException("boom");
            }
        }

        private readonly TSAppDomainManager Manager = TestHost.AppDomainManager;

        /// <summary>
        /// Polls up to 100 times at 100 ms, about ten seconds, then returns the condition's final
        /// value, so a late success still counts.
        /// </summary>
        private static bool Eventually(Func<bool> condition)
        {
            for (int wait = 0; wait < 100 && !condition(); ++wait)
            {
                Thread.Sleep(100);
            }
            return condition();
        }

        /// <summary>
        /// The finalizer counts completed finalizations, and sHeld keeps one instance reachable
        /// until MakeGarbage lets it go.
        /// </summary>
        private class Garbage
        {
            public static Garbage sHeld;
            public static int sFinalizedCount;

            ~Garbage()
            {
                Interlocked.Increment(ref sFinalizedCount);
            }
        }

        // Garbage that only a full collection frees: made on another thread, so that no stack of this one
        // refers to it, and moved to the old generation before it is let go.
        private static int MakeGarbage()
        {
            Thread maker = new Thread(() => Garbage.sHeld = new Garbage());
            maker.Start();
            maker.Join();
            // This collection runs while sHeld still holds the object, so the object survives and
            // is promoted. Finalizers of earlier garbage also finish, which leaves a settled count
            // to return.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            Garbage.sHeld = null;
            // Callers compare later counts with this value: a larger count means that this garbage
            // has been collected.
            return Garbage.sFinalizedCount;
        }

        // Made in the AppDomain it watches, the way the library makes its executor there: the AppDomain records its own
        // unload, so that no thread of the tests calls into an AppDomain that may be unloading.
        public class UnloadRecorder
        {
            /// <summary>
            /// Public, with a public constructor, because CreateInstanceFrom finds only public
            /// constructors by default.
            /// </summary>
            public UnloadRecorder()
            {
                // DomainUnload runs in the AppDomain that is unloading, so CurrentDomain's
                // FriendlyName names the watched AppDomain.
                AppDomain.CurrentDomain.DomainUnload += (source, arguments) => Environment.SetEnvironmentVariable(kUnloadedVariable, AppDomain.CurrentDomain.FriendlyName);
            }
        }

        private static void WatchForUnload(AppDomain appDomain)
        {
            // Cleared first so that an earlier test's unload is not taken for this one.
            Environment.SetEnvironmentVariable(kUnloadedVariable, null);
            // Creating the recorder inside appDomain registers its handler there.
            appDomain.CreateInstanceFrom(typeof(UnloadRecorder).Assembly.CodeBase, typeof(UnloadRecorder).FullName);
        }

        private static bool IsUnloaded(string appDomainName)
        {
            return Environment.GetEnvironmentVariable(kUnloadedVariable) == appDomainName;
        }

        // Releases the reference it takes, so that no test depends on the order the others run in.
        private TSAppDomainExecutor LocalExecutor()
        {
            // The current AppDomain keeps running after the release, so the executor stays usable.
            int id = Manager.AcquireExistingAppDomain(AppDomain.CurrentDomain);
            TSAppDomainExecutor executor = TSAppDomainManager.GetTSAppDomainExecutor(id);
            Manager.ReleaseAppDomain(id);
            return executor;
        }

        private static void RegisterUninitializerInThisDomain()
        {
            // DoCallBack is given this static method, so the handler is registered in the child
            // AppDomain and sees that AppDomain's name when it runs.
            Module1.RegisterModuleUninitializer((source, arguments) => Environment.SetEnvironmentVariable(kUninitializerVariable, AppDomain.CurrentDomain.FriendlyName));
        }

        [Fact]
        public void NamedAppDomainIsSharedAndUnloadedOnItsLastRelease()
        {
            // Four references in all: two AcquireAppDomain calls by name, one
            // AcquireAppDomainIfExists and one AddRefAppDomain.
            int id = Manager.AcquireAppDomain("SharedTestDomain", false);
            int existingId = 0;
            Assert.Equal(id, Manager.AcquireAppDomain("SharedTestDomain", false));
            Assert.True(Manager.AcquireAppDomainIfExists("SharedTestDomain", ref existingId));
            Assert.Equal(id, existingId);
            Manager.AddRefAppDomain(id);
            AppDomain appDomain = Manager.GetAppDomain(id);
            Assert.Equal("SharedTestDomain", appDomain.FriendlyName);
            // The executor lives in the other AppDomain, so this side holds a remoting proxy.
            Assert.True(RemotingServices.IsTransparentProxy(TSAppDomainManager.GetTSAppDomainExecutor(id)));
            WatchForUnload(appDomain);

            for (int release = 0; release < 3; ++release)
            {
                Manager.ReleaseAppDomain(id);
            }
            // After three of the four releases, the AppDomain is still listed and not unloaded.
            Assert.Same(appDomain, Manager.GetAppDomain(id));
            Assert.False(IsUnloaded("SharedTestDomain"));

            Manager.ReleaseAppDomain(id);
            // The fourth release removes it from the manager and from lookup by name at once; the
            // unload itself is awaited.
            Assert.Null(Manager.GetAppDomain(id));
            Assert.False(Manager.AcquireAppDomainIfExists("SharedTestDomain", ref existingId));
            Assert.True(Eventually(() => IsUnloaded("SharedTestDomain")));
        }

        [Fact]
        public void PrivateAppDomainWithRemotingIsNotFoundByName()
        {
            // A private AppDomain is reached only by id, not by name, and a single release unloads
            // it.
            int id = Manager.CreateNewPrivateAppDomain("PrivateTestDomain", true);
            int existingId = 0;
            AppDomain appDomain = Manager.GetAppDomain(id);

            Assert.Equal("PrivateTestDomain", appDomain.FriendlyName);
            Assert.False(Manager.AcquireAppDomainIfExists("PrivateTestDomain", ref existingId));
            WatchForUnload(appDomain);

            Manager.ReleaseAppDomain(id);
            Assert.True(Eventually(() => IsUnloaded("PrivateTestDomain")));
        }

        [Fact]
        public void HolderReleasesItsAppDomain()
        {
            // Disposing the holder at the end of the using block releases its AppDomain, which
            // unloads it.
            using (TSManagedAppDomainHolder holder = new TSManagedAppDomainHolder("HeldTestDomain", false, false))
            {
                AppDomain appDomain = holder.GetAppDomain();
                Assert.Equal("HeldTestDomain", appDomain.FriendlyName);
                Assert.True(RemotingServices.IsTransparentProxy(holder.GetTSAppDomainExecutor()));
                WatchForUnload(appDomain);
            }

            int existingId = 0;
            Assert.False(Manager.AcquireAppDomainIfExists("HeldTestDomain", ref existingId));
            Assert.True(Eventually(() => IsUnloaded("HeldTestDomain")));
        }

        [Fact]
        public void ExistingAppDomainUsesTheLocalExecutorAndIsNotUnloaded()
        {
            int id = Manager.AcquireExistingAppDomain(AppDomain.CurrentDomain);

            // An existing AppDomain is registered under its own AppDomain.Id and served by the
            // local executor, with no proxy.
            Assert.Equal(AppDomain.CurrentDomain.Id, id);
            Assert.Same(TSAppDomainExecutor.GetLocalExecutor(), TSAppDomainManager.GetTSAppDomainExecutor(id));
            // Acquiring it again reuses the entry and adds a second reference, which the two
            // releases below remove one at a time.
            Assert.Equal(id, Manager.AcquireExistingAppDomain(AppDomain.CurrentDomain));

            Manager.ReleaseAppDomain(id);
            Assert.Same(AppDomain.CurrentDomain, Manager.GetAppDomain(id));
            Manager.ReleaseAppDomain(id);
            // After the last release the manager no longer lists the AppDomain, although the
            // AppDomain running this test is not unloaded.
            Assert.Null(Manager.GetAppDomain(id));
        }

        [Fact]
        public void FreeingAHandleDisposesAsAsked()
        {
            TSAppDomainExecutor executor = LocalExecutor();
            DisposeCounter kept = new DisposeCounter(), disposed = new DisposeCounter(), element = new DisposeCounter(), nestedElement = new DisposeCounter();
            object[] array = { element, new object[] { nestedElement } };

            // None disposes nothing, and Normal disposes the object itself but not an array's
            // elements. ArrayAware disposes the elements, including those of a nested array.
            executor.FreeObjectHandle(executor.AllocateObjectHandle(kept), TSDisposeType.None);
            executor.FreeObjectHandle(executor.AllocateObjectHandle(disposed), TSDisposeType.Normal);
            executor.FreeObjectHandle(executor.AllocateObjectHandle(array), TSDisposeType.Normal);
            Assert.Equal(0, kept.mCount);
            Assert.Equal(1, disposed.mCount);
            Assert.Equal(0, element.mCount);

            executor.FreeObjectHandle(executor.AllocateObjectHandle(array), TSDisposeType.ArrayAware);
            Assert.Equal(1, element.mCount);
            Assert.Equal(1, nestedElement.mCount);
        }

        [Fact]
        public void HandlesShowAndCompareTheirObjects()
        {
            TSAppDomainExecutor executor = LocalExecutor();
            object first = new Describes();
            IntPtr describes = executor.AllocateObjectHandle(first), sameObject = executor.AllocateObjectHandle(first);
            IntPtr plain = executor.AllocateObjectHandle(new object()), fails = executor.AllocateObjectHandle(new FailsToDescribe()), nothing = executor.AllocateObjectHandle(null);
            // Starts true, so the False assertion shows that a successful description resets it.
            bool exceptionOccurred = true;

            Assert.Same(first, executor.GetObjectFromHandle(describes));
            Assert.Equal("described", executor.ObjectHandleToString(describes));
            Assert.Equal("Reference to a " + typeof(Describes) + " object: described", executor.ObjectHandleToDisplayString(describes, ref exceptionOccurred));
            Assert.False(exceptionOccurred);
            // A plain object's text gets no ': text' suffix. A throwing ToString puts its message
            // into the text and sets exceptionOccurred, and a null handle gives null.
            Assert.Equal("Reference to a System.Object object", executor.ObjectHandleToDisplayString(plain, ref exceptionOccurred));
            Assert.Equal("Reference to a " + typeof(FailsToDescribe) + " object: <ToString failed: boom>", executor.ObjectHandleToDisplayString(fails, ref exceptionOccurred));
            Assert.True(exceptionOccurred);
            Assert.Null(executor.ObjectHandleToDisplayString(nothing, ref exceptionOccurred));
            // Two handles to one object compare equal.
            Assert.True(executor.ObjectsAreEqual(describes, sameObject));
            Assert.False(executor.ObjectsAreEqual(describes, plain));
            Assert.False(executor.IsCOMObject(describes));

            // None frees the handles without disposing the objects they refer to.
            foreach (IntPtr handle in new[] { describes, sameObject, plain, fails, nothing })
            {
                executor.FreeObjectHandle(handle, TSDisposeType.None);
            }
        }

        [Fact]
        public void GarbageIsCollectedOnTheIntervalAndOnRequest()
        {
            // With a 100 ms interval, a collection happens without any request; setting 0 turns
            // this off before the request tests.
            Manager.SetGCInterval(100);
            Assert.Equal(100, Manager.GetGCInterval());
            int finalizedBefore = MakeGarbage();
            Assert.True(Eventually(() => Garbage.sFinalizedCount > finalizedBefore));
            Manager.SetGCInterval(0);
            Assert.Equal(0, Manager.GetGCInterval());

            finalizedBefore = MakeGarbage();
            // The synchronous request has collected and finalized before it returns, so no polling
            // is needed; the Async request below finishes later and is polled for.
            Manager.DoGC(0);
            Assert.True(Garbage.sFinalizedCount > finalizedBefore);

            finalizedBefore = MakeGarbage();
            Manager.DoGC(TSDoDotNetGarbageCollectionOptions.Async);
            Assert.True(Eventually(() => Garbage.sFinalizedCount > finalizedBefore));
        }

        [Fact]
        public void GacListHoldsSortedDistinctStrongNames()
        {
            List<string> names = GACList.GetGACAssemblyStrongNames();

            // The cache must hold the .NET Framework 4 System assembly. The list must equal its
            // own culture-sorted, distinct form, which means it is already sorted by the current
            // culture and has no duplicates.
            Assert.Contains(names, name => name.StartsWith("System, Version=4.0.0.0", StringComparison.Ordinal));
            Assert.Equal(names.OrderBy(name => name, StringComparer.CurrentCulture).Distinct(), names);
        }

        [Fact]
        public void ExecutionReachesTheEngineThroughTheHandle()
        {
            TSAppDomainExecutor executor = LocalExecutor();
            // The ExecutionManager is passed by handle, and the handle is freed in finally whether
            // or not the call throws.
            IntPtr executionManager = executor.AllocateObjectHandle(new ExecutionManager());
            try
            {
                // The engine's natives are not on this machine: the call gets as far as asking the engine for the module's calls.
                Assert.Throws<DllNotFoundException>(() => executor.DoExecutionManagerExecute(executionManager, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, false, IntPtr.Zero));
            }
            finally
            {
                executor.FreeObjectHandle(executionManager, TSDisposeType.None);
            }
        }

        [Fact]
        public unsafe void OnlyAStructThisPtrNeedsUpdating()
        {
            // The constructor allocates in the engine: a holder without its native block still shows the rule.
            ThisPtrHolder holder = (ThisPtrHolder)FormatterServices.GetUninitializedObject(typeof(ThisPtrHolder));
            // With neither a FieldInfo nor a struct definition set, nothing needs updating, and
            // UpdateStructIfNeeded accepts null arguments.
            Assert.False(holder.HasStructNeedingUpdates());
            holder.UpdateStructIfNeeded(null, null);

            // Any FieldInfo will do: setting either field alone makes the holder need updates.
            holder.mFieldInfoIfStructIsFromFieldGet = typeof(AppDomainTests).GetField("kUninitializerVariable", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
            Assert.True(holder.HasStructNeedingUpdates());
            holder.mFieldInfoIfStructIsFromFieldGet = null;
            holder.mStructDefInfo = new TSStructDefInfo(String.Empty);
            Assert.True(holder.HasStructNeedingUpdates());
        }

        [Fact]
        public void ModuleUninitializerRunsWhenItsAppDomainUnloads()
        {
            Environment.SetEnvironmentVariable(kUninitializerVariable, null);
            AppDomain child = TestHost.CreateChildDomain("UninitializedTestDomain");
            child.DoCallBack(RegisterUninitializerInThisDomain);
            // Nothing is written until the child AppDomain unloads.
            Assert.Null(Environment.GetEnvironmentVariable(kUninitializerVariable));

            // AppDomain.Unload returns only after the unload has finished, so the variable is
            // checked at once.
            AppDomain.Unload(child);
            Assert.Equal("UninitializedTestDomain", Environment.GetEnvironmentVariable(kUninitializerVariable));
        }
    }
}
