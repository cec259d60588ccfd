namespace Heteroptera
{
    /// <summary>
    /// A value and its index in a list
    /// </summary>
    public class IndexedValue<T1, T2>
    {
        /// <summary>
        /// Pairs a value with its index; both fields are public and can be reassigned.
        /// </summary>
        public IndexedValue(T1 value, T2 index)
        {
            Value = value;
            Index = index;
        }

        public T1 Value;
        public T2 Index;
    }
}
