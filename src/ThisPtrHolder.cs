/*
 * Pairs managed references to assembly info, a struct definition, a call manager and an optional
 * source field with a 24-byte native block. The block holds an interface pointer, an object
 * reference, an integer and a string at offsets 0, 4, 8 and 12. The constructor allocates and
 * initialises the block, Clear resets both halves for reuse, Clone copies them into a fresh
 * holder, and Dispose frees the block. UpdateStructIfNeeded turns the stored interface pointer
 * back into a managed object, runs it through the call manager when a struct definition is set,
 * and writes it into the recorded field when there is one.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;

namespace DotNetAdapterManagedSupport
{
    internal partial class ThisPtrHolder : IDisposable
    {
        public TSAssemblyInfo mStructAssemblyInfo;

        public TSStructDefInfo mStructDefInfo;

        public CallManager mCallManager;

        public FieldInfo mFieldInfoIfStructIsFromFieldGet;

        public object mFieldOwnerInstance;

        public object mThisPtrAsDotNetObject;

        public unsafe DotNetArgumentsWrapper mAPIArgumentsWrapper;

        public IntPtr mUnmanagedData;

        public unsafe ThisPtrHolder()
        {
            // Allocates the 24-byte block and constructs each member in place. Clear, Clone and
            // UpdateStructIfNeeded address these same offsets.
            UnmanagedDataForThisPtrHolder* ptr = (UnmanagedDataForThisPtrHolder*)Module1.@new(24U);
            Module1.UnknownPtrInit((IUnknownPtr*)ptr);
            Module1.ConstructTestObjectRef((TestObjectRef*)((byte*)ptr + 4));
            *(int*)((byte*)ptr + 8) = 0;
            Module1.ConstructDynamicString((DynamicString*)((byte*)ptr + 12));
            this.mUnmanagedData = (IntPtr)((void*)ptr);
        }

        private unsafe void DeleteUnmanagedData()
        {
            UnmanagedDataForThisPtrHolder* ptr = (UnmanagedDataForThisPtrHolder*)((void*)this.mUnmanagedData);
            // The null check skips freeing when no block is held.
            if (ptr != null)
            {
                Module1.DestroyUnmanagedDataForThisPtrHolder(ptr);
                Module1.delete(ptr, 24U);
            }
        }

        /// <summary>
        /// Resets every managed field and native member to empty so the holder can be reused. The
        /// native block is reassigned, not freed, and stays owned by this holder.
        /// </summary>
        public unsafe void Clear()
        {
            UnmanagedDataForThisPtrHolder* ptr = (UnmanagedDataForThisPtrHolder*)((void*)this.mUnmanagedData);
            this.mStructAssemblyInfo = null;
            this.mStructDefInfo = null;
            this.mCallManager = null;
            this.mFieldInfoIfStructIsFromFieldGet = null;
            this.mFieldOwnerInstance = null;
            this.mThisPtrAsDotNetObject = null;
            this.mAPIArgumentsWrapper = null;
            Module1.UnknownPtrAssign((IUnknownPtr*)ptr, 0);
            Module1.TestObjectRefReset((TestObjectRef*)((byte*)ptr + 4));
            *(int*)((byte*)ptr + 8) = 0;
            Module1.DynamicStringAssign((DynamicString*)((byte*)ptr + 12), Module1.GetEmptyDynamicString());
        }

        /// <summary>
        /// Managed references are shared with the original. Native members are copied by assignment
        /// into the new holder's own block, so each holder owns a separate block.
        /// </summary>
        public unsafe ThisPtrHolder Clone()
        {
            ThisPtrHolder thisPtrHolder = new ThisPtrHolder();
            UnmanagedDataForThisPtrHolder* ptr = (UnmanagedDataForThisPtrHolder*)((void*)this.mUnmanagedData);
            UnmanagedDataForThisPtrHolder* clonePtr = (UnmanagedDataForThisPtrHolder*)((void*)thisPtrHolder.mUnmanagedData);
            thisPtrHolder.mStructAssemblyInfo = this.mStructAssemblyInfo;
            thisPtrHolder.mStructDefInfo = this.mStructDefInfo;
            thisPtrHolder.mCallManager = this.mCallManager;
            thisPtrHolder.mFieldInfoIfStructIsFromFieldGet = this.mFieldInfoIfStructIsFromFieldGet;
            thisPtrHolder.mFieldOwnerInstance = this.mFieldOwnerInstance;
            thisPtrHolder.mThisPtrAsDotNetObject = this.mThisPtrAsDotNetObject;
            thisPtrHolder.mAPIArgumentsWrapper = this.mAPIArgumentsWrapper;
            Module1.UnknownPtrAssign((IUnknownPtr*)clonePtr, (IUnknownPtr*)ptr);
            Module1.TestObjectRefAssign((TestObjectRef*)((byte*)clonePtr + 4), (TestObjectRef*)((byte*)ptr + 4));
            *(int*)((byte*)clonePtr + 8) = *(int*)((byte*)ptr + 8);
            Module1.DynamicStringAssign((DynamicString*)((byte*)clonePtr + 12), (DynamicString*)((byte*)ptr + 12));
            return thisPtrHolder;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool HasStructNeedingUpdates()
        {
            // True when either a struct definition or a source field was recorded.
            // UpdateStructIfNeeded does nothing otherwise.
            return this.mStructDefInfo != null || this.mFieldInfoIfStructIsFromFieldGet != null;
        }

        public unsafe void UpdateStructIfNeeded(ITSDotNetAppDomainHolder* appDomainHolder, SequenceContext* sequenceContext)
        {
            if (this.HasStructNeedingUpdates())
            {
                UnmanagedDataForThisPtrHolder* ptr = (UnmanagedDataForThisPtrHolder*)((void*)this.mUnmanagedData);
                // Rebuilds the managed object from the interface pointer at offset 0. The same
                // object is used both for struct processing and for the field write-back below.
                object managedOutputStructObj = Module1.GetObjectForIUnknown(*(int*)ptr);
                if (this.mStructDefInfo != null)
                {
                    DotNetArgumentWrapper dotNetArgumentWrapper = new DotNetArgumentWrapper(this.mAPIArgumentsWrapper, 0);
                    // processed records success, so the finally block disposes the wrapper only on
                    // an exception. The success path disposes it after the try, which gives
                    // exactly one Dispose either way.
                    bool processed = false;
                    try
                    {
                        this.mCallManager.ProcessOutputStructArgument(appDomainHolder, managedOutputStructObj, *(int*)((byte*)ptr + 8), Module1.TestObjectRefGet((TestObjectRef*)((byte*)ptr + 4)), dotNetArgumentWrapper, (String*)((byte*)ptr + 12), this.mStructAssemblyInfo, this.mStructDefInfo, sequenceContext, 0);
                        processed = true;
                    }
                    finally
                    {
                        if (!processed)
                        {
                            dotNetArgumentWrapper.Dispose();
                        }
                    }
                    dotNetArgumentWrapper.Dispose();
                }
                if (this.mFieldInfoIfStructIsFromFieldGet != null)
                {
                    // Stores the object back into the recorded field on mFieldOwnerInstance. When
                    // both are set, this runs after struct processing.
                    this.mFieldInfoIfStructIsFromFieldGet.SetValue(this.mFieldOwnerInstance, managedOutputStructObj);
                }
            }
        }

        public unsafe UnmanagedDataForThisPtrHolder* GetUnmanagedData()
        {
            return (UnmanagedDataForThisPtrHolder*)((void*)this.mUnmanagedData);
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // The native block is freed only on an explicit Dispose. With disposing false, nothing
            // is released.
            if (disposing)
            {
                this.DeleteUnmanagedData();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
