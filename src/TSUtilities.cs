/*
 * Static helpers. One walks every element of an array of any rank with any lower bounds, odometer
 * style. One maps a .NET Type to a TSDotNetTypes category, one disposes objects and can recurse
 * into arrays, and one reads an exception's HResult through reflection.
 */
using System;
using System.Reflection;

namespace DotNetAdapterManagedSupport
{
    public partial class TSUtilities
    {
        // Advances the indices to the next element of the array. Returns false when there are no more elements.
        public static bool UpdateDotNetArrayIndicesForNextElement(Array dotNetArray, ref int[] arrayIndices)
        {
            // An empty array yields no elements, and the caller's indices are left untouched.
            if (dotNetArray.Length == 0)
            {
                return false;
            }

            int rank = dotNetArray.Rank;
            // A null indices array starts the walk: each dimension is set to its lower bound, and
            // the method returns true for that first element.
            if (arrayIndices == null)
            {
                arrayIndices = new int[rank];
                for (int dimension = 0; dimension < rank; ++dimension)
                {
                    arrayIndices[dimension] = dotNetArray.GetLowerBound(dimension);
                }
            }
            else
            {
                // Dimension 0 varies fastest. For a zero-based 2x3 array the order is
                // [0,0],[1,0],[0,1],[1,1],[0,2],[1,2]. After [1,2], dimension 0 wraps to 0,
                // dimension 1 is already at its upper bound, and false is returned.
                for (int dimension = 0; dimension < rank; ++dimension)
                {
                    if (arrayIndices[dimension] + 1 <= dotNetArray.GetUpperBound(dimension))
                    {
                        ++arrayIndices[dimension];
                        return true;
                    }

                    if (dimension == rank - 1)
                    {
                        return false;
                    }

                    arrayIndices[dimension] = dotNetArray.GetLowerBound(dimension);
                }
            }

            return true;
        }

        public static TSDotNetTypes ConvertTypeToTestStandType(Type type)
        {
            if (type == null)
            {
                return TSDotNetTypes.Void;
            }

            // Value types start as Struct and reference types as Class, and the branches below
            // override that. For example, DateTime stays Struct and int[] stays Class.
            TSDotNetTypes result = type.IsValueType ? TSDotNetTypes.Struct : TSDotNetTypes.Class;

            // typeof(void) reports IsValueType true, so it is caught here before the Struct
            // default can stand.
            if (type.IsValueType && type == typeof(void))
            {
                result = TSDotNetTypes.Void;
            }
            else if (type.IsPrimitive)
            {
                // All fourteen primitive types are listed, so every primitive gets a specific
                // kind.
                if (type == typeof(float))
                    result = TSDotNetTypes.Single;
                else if (type == typeof(int))
                    result = TSDotNetTypes.Int32;
                else if (type == typeof(bool))
                    result = TSDotNetTypes.Boolean;
                else if (type == typeof(short))
                    result = TSDotNetTypes.Int16;
                else if (type == typeof(long))
                    result = TSDotNetTypes.Int64;
                else if (type == typeof(ushort))
                    result = TSDotNetTypes.UInt16;
                else if (type == typeof(uint))
                    result = TSDotNetTypes.UInt32;
                else if (type == typeof(ulong))
                    result = TSDotNetTypes.UInt64;
                else if (type == typeof(byte))
                    result = TSDotNetTypes.Byte;
                else if (type == typeof(double))
                    result = TSDotNetTypes.Double;
                else if (type == typeof(char))
                    result = TSDotNetTypes.Char;
                else if (type == typeof(sbyte))
                    result = TSDotNetTypes.SByte;
                else if (type == typeof(IntPtr))
                    result = TSDotNetTypes.IntPtr;
                else if (type == typeof(UIntPtr))
                    result = TSDotNetTypes.UIntPtr;
            }
            else if (type == typeof(string))
            {
                result = TSDotNetTypes.String;
            }
            else if (type.IsEnum)
            {
                // Enum types are value types but not primitive, so they reach this branch instead
                // of the primitive list.
                result = TSDotNetTypes.Enum;
            }
            else if (type == typeof(decimal))
            {
                result = TSDotNetTypes.Decimal;
            }
            else if (type == typeof(object))
            {
                result = TSDotNetTypes.Object;
            }

            return result;
        }

        // Disposes the object as the dispose type asks: Normal disposes an IDisposable; ArrayAware also disposes
        // the elements of an array, and of the arrays in it; None leaves the object alone.
        public static void TSDispose(object @object, TSDisposeType disposeType)
        {
            Array array = @object as Array;
            if (disposeType == TSDisposeType.ArrayAware && array != null)
            {
                foreach (object element in array)
                {
                    // Elements are disposed before the array itself. Nested arrays are handled by
                    // the recursion, and null elements fall through both checks.
                    TSDispose(element, disposeType);
                }
            }

            // Array does not implement IDisposable, so for an array only its elements are
            // disposed.
            IDisposable disposable = @object as IDisposable;
            if (disposeType != TSDisposeType.None && disposable != null)
            {
                disposable.Dispose();
            }
        }

        // Reads the HResult through reflection, so no other state of the exception is touched.
        public static int GetHRForExceptionWithoutSideEffects(Exception exception)
        {
            // The lookup uses the exception's runtime type, so the property is found whatever its
            // declared visibility.
            PropertyInfo hresultProperty = exception.GetType().GetProperty("HResult", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (hresultProperty == null)
            {
                throw new Exception("HResult property did not exist on Exception.");
            }

            return (int)hresultProperty.GetValue(exception, null);
        }
    }
}
