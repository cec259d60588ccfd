/*
 * Declares an empty class with no fields, methods or behavior.
 */
namespace Heteroptera
{
    /// <summary>
    /// No access modifier, so it is internal to its assembly.
    /// </summary>
    class Random_Heterandom_Class
    {
    }
}
