namespace Heteroptera
{
    /// <summary>
    /// Small helpers of the components
    /// </summary>
    public static class Utility
    {
        /// <summary>
        /// The first value when the condition holds, else the second
        /// </summary>
        public static T TernaryIf<T>(bool condition, T whenTrue, T whenFalse)
        {
            return condition ? whenTrue : whenFalse;
        }
    }
}
