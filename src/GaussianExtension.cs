namespace Heteroptera
{
    /// <summary>
    /// The unit Gaussian as an extension of a number, the form Field_Trap calls: the formula of VectorX.GaussianUnit
    /// </summary>
    internal static class GaussianExtension
    {
        public static double GaussianUnit(this double x) => VectorX.GaussianUnit(x);
    }
}
