using System;
using System.Diagnostics;

namespace DotNetAdapterManagedSupport
{
    // Runs a .NET step module: the engine hands its module, sequence context and arguments to
    // TSAppDomainExecutor.DoExecutionManagerExecute, and each call of the module is processed by the engine.
    public class ExecutionManager
    {
        public unsafe void Execute(IntPtr appDomainHolder, IntPtr dotNetModule, IntPtr sequenceContext, bool breakOnEntry, IntPtr moduleArguments)
        {
            DotNetModule* module = (DotNetModule*)dotNetModule.ToPointer();

            // The break happens only when it is requested and a debugger is attached. Without a
            // debugger, Debugger.Break could prompt to attach one.
            if (breakOnEntry && Debugger.IsAttached)
            {
                Debugger.Break();
            }

            // Calls run in index order with the same context and arguments. An exception from one
            // call stops the remaining calls.
            int callCount = Module1.ModuleGetCallCount(module);
            for (int callIndex = 0; callIndex < callCount; ++callIndex)
            {
                Module1.CallProcess(Module1.ModuleGetCallAt(module, callIndex), (SequenceContext*)sequenceContext.ToPointer(), (TestObject*)moduleArguments.ToPointer());
            }
        }
    }
}
