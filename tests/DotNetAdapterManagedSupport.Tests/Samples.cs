using System;

// Sample types that the tests read back as the adapter's configuration does.
namespace DotNetAdapterManagedSupport.Tests.Samples
{
    /// <summary>A sample class.</summary>
    public class SampleClass
    {
        /// <summary>Creates a sample.</summary>
        public SampleClass()
        {
        }

        /// <summary>Adds one.</summary>
        /// <param name="value">The number to add to.</param>
        /// <returns>The number plus one.</returns>
        public int Add(int value) { return value + 1; }

        /// <summary>Adds two numbers, like <see cref="T:DotNetAdapterManagedSupport.Tests.Samples.SampleStruct"/>.</summary>
        public double Add(double value, double other) { return value + other; }

        /// <summary>
        /// A ref parameter and an out parameter; second is only written.
        /// </summary>
        public void Swap(ref int first, out int second) { second = first; }

        public void Reset() { }

        public int[] GetNumbers() { return null; }

        public static int Count() { return 0; }

        public enum Kind { Plain }

        /// <summary>
        /// Moves by <paramref name="kind"/> <c>grid</c>, or by <see langword="null"/>.
        /// </summary>
        public void Move(Kind kind, ref int[,] grid) { }

        /// <summary>Converts to a number.</summary>
        public static implicit operator int(SampleClass sample) { return 0; }

        /// <summary>The name.</summary>
        public string Name { get; set; }

        /// <summary>The level.</summary>
        public int Level;

        /// <summary>
        /// Public fields without documentation; the tests look them up by signatures such as
        /// "Position - Get".
        /// </summary>
        public SampleStruct Position;
        /// <summary>
        /// A closed generic, read as the fully specified SampleGeneric&lt;Int32&gt;.
        /// </summary>
        public SampleGeneric<int> Wrapped;
        public int[,] Grid;
        public int[][] Jagged;
        public SampleEnum Mode;
        public TSDisposeType DisposeType;
    }

    /// <summary>
    /// Never asked for by name, so it stays unloaded until all info is loaded.
    /// </summary>
    public abstract class SampleAbstract
    {
    }

    /// <summary>A sample struct.</summary>
    public struct SampleStruct
    {
        /// <summary>The horizontal position.</summary>
        public int X;
        public string Label;
        public double A;
    }

    public class SampleGeneric<T>
    {
        public T Value;
    }

    public enum SampleEnum
    {
        First,
        /// <summary>
        /// First stays 0; Second is 5, read back as 5.0.
        /// </summary>
        Second = 5
    }

    public enum SampleLongEnum : long
    {
        /// <summary>
        /// Beyond int range, so it needs a long base.
        /// </summary>
        Big = 5000000000
    }

    public enum SampleULongEnum : ulong
    {
        /// <summary>
        /// Beyond long range, so it needs a ulong base.
        /// </summary>
        Huge = ulong.MaxValue
    }

    public interface IFirst
    {
        void Common();
        int Shared { get; }
    }

    public interface ISecond
    {
        void Common();
    }

    public interface IRedeclares : IFirst
    {
        /// <summary>
        /// Hides IFirst.Common, so IClashes sees this Common and ISecond's Common with the same
        /// signature.
        /// </summary>
        new void Common();
    }

    public interface IClashes : IRedeclares, ISecond
    {
    }

    public interface IBoth : IFirst, ISecond
    {
        /// <summary>
        /// Hides IFirst.Shared, and IBoth also inherits Common from both bases.
        /// </summary>
        new int Shared { get; }
    }
}
