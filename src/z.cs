namespace Heteroptera
{
    /// <summary>
    /// A value and its index in a list
    /// </summary>
    public class z<T1, T2>
    {
        public z(T1 p, T2 i)
        {
            this.p = p;
            this.i = i;
        }

        public T1 p;
        public T2 i;
    }
}
