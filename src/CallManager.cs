/*
 * Copies a .NET struct from an output argument into a TestStand property tree, field by field,
 * using native TestStand objects that Module1 constructs. ProcessOutputStructArgument looks up the
 * target property once. It then writes each field as a string value, in declaration order, and
 * calls itself for fields that are plain structs, finding the nested property by the field's name
 * inside the current one. Every native object it constructs is destroyed in a finally block, in
 * the reverse order of construction. DotNetArgumentWrapper pairs an argument's index with its
 * argument list and drops that reference when disposed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace DotNetAdapterManagedSupport
{
    // The arguments of a TestStand API call.
    internal class DotNetArgumentsWrapper
    {
    }

    // One argument of a TestStand API call.
    internal class DotNetArgumentWrapper : IDisposable
    {
        public DotNetArgumentsWrapper mArgumentsWrapper;
        public int mIndex;

        public DotNetArgumentWrapper(DotNetArgumentsWrapper argumentsWrapper, int index)
        {
            mArgumentsWrapper = argumentsWrapper;
            mIndex = index;
        }

        /// <summary>
        /// A second Dispose only sets the reference to null again.
        /// </summary>
        public void Dispose()
        {
            mArgumentsWrapper = null;
        }
    }

    internal class CallManager
    {
        // Writes the fields of a .NET struct into the TestStand property that lookupString names in
        // testObject, one subproperty for each field; a field that is a struct, other than a nullable value, is written the same way.
        public unsafe void ProcessOutputStructArgument(ITSDotNetAppDomainHolder* appDomainHolder, object managedOutputStructObj, int options, TestObject* testObject, DotNetArgumentWrapper argumentWrapper, String* lookupString, TSAssemblyInfo structAssemblyInfo, TSStructDefInfo structDefInfo, SequenceContext* sequenceContext, int nestingLevel)
        {
            // Raw stack storage in which Module1 constructs a TestObjectRef and two DynamicStrings
            // in place. Each recursion level gets its own buffers, and the name and value buffers
            // can be reused on every loop pass because each string is destroyed before the next
            // pass.
            byte* structPropertyBuffer = stackalloc byte[4];
            byte* fieldNameBuffer = stackalloc byte[12];
            byte* valueBuffer = stackalloc byte[12];
            TestObjectRef* structProperty = Module1.ConstructTestObjectRef((TestObjectRef*)structPropertyBuffer);
            try
            {
                // Fields are written relative to the property found here (structObject), not
                // relative to testObject.
                Module1.TestObjectGetProperty(testObject, structProperty, lookupString, (TestObject.Options)options);
                TestObject* structObject = Module1.TestObjectRefGet(structProperty);

                List<TSMemberInfo> fields = new List<TSMemberInfo>();
                foreach (TSMemberInfo member in structDefInfo.mFields.Values)
                {
                    if (member.mMemberType == TSDotNetMemberTypes.GetField)
                    {
                        fields.Add(member);
                    }
                }
                // Only field getters are written, and sorting by mOrderNumber puts them in
                // declaration order, since a dictionary's Values come in no set order.
                fields.Sort(new OrderNumberComparer());

                foreach (TSMemberInfo field in fields)
                {
                    object fieldValue = ((FieldInfo)field.mMemberInfo).GetValue(managedOutputStructObj);
                    DynamicString* fieldName = ConstructDynamicString((DynamicString*)fieldNameBuffer, field.mName);
                    try
                    {
                        // Plain nested structs recurse with nestingLevel + 1, while struct arrays
                        // and Nullable<T> fields take the string path below.
                        if (field.mReturnValue.mTestStandType == TSDotNetTypes.Struct && !field.mReturnValue.IsArray && Nullable.GetUnderlyingType(((FieldInfo)field.mMemberInfo).FieldType) == null)
                        {
                            TSAssemblyInfo fieldStructAssemblyInfo = null;
                            TSStructDefInfo fieldStructDefInfo = null;
                            Module1.GetStructDefInfo(structAssemblyInfo, field.mReturnValue, ref fieldStructAssemblyInfo, ref fieldStructDefInfo, true);
                            ProcessOutputStructArgument(appDomainHolder, fieldValue, options, structObject, argumentWrapper, (String*)fieldName, fieldStructAssemblyInfo, fieldStructDefInfo, sequenceContext, nestingLevel + 1);
                        }
                        else
                        {
                            // Doubles and floats use the round-trip format, so the text reads back
                            // as the same value. The invariant culture writes 1.5 as "1.5" even
                            // where the current culture writes "1,5", and a null field value
                            // becomes an empty string.
                            DynamicString* value = ConstructDynamicString((DynamicString*)valueBuffer, (fieldValue is double || fieldValue is float) ? ((IFormattable)fieldValue).ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(fieldValue, CultureInfo.InvariantCulture));
                            try
                            {
                                Module1.TestObjectSetValueString(structObject, (String*)fieldName, (String*)value, (TestObject.Options)options);
                            }
                            finally
                            {
                                Module1.DestroyDynamicString(value);
                            }
                        }
                    }
                    finally
                    {
                        Module1.DestroyDynamicString(fieldName);
                    }
                }
            }
            finally
            {
                Module1.DestroyTestObjectRef(structProperty);
            }
        }

        /// <summary>
        /// text is pinned only while the native constructor runs.
        /// </summary>
        private static unsafe DynamicString* ConstructDynamicString(DynamicString* dynamicString, string text)
        {
            fixed (char* characters = text)
            {
                return Module1.ConstructDynamicString(dynamicString, characters);
            }
        }
    }
}
