/*
 * Names the ribbon exposure tier for each group of components, so related components share one
 * tier and a whole group moves by editing a single field.
 */
using Grasshopper.Kernel;

namespace Heteroptera
{
    static class HExposure
    {
        public static readonly GH_Exposure EXP_Attractor = GH_Exposure.secondary;
        public static readonly GH_Exposure EXP_FieldGen = GH_Exposure.tertiary;
        public static readonly GH_Exposure EXP_FieldModifier = GH_Exposure.quarternary;
        public static readonly GH_Exposure EXP_FieldUtility = GH_Exposure.quinary;
        public static readonly GH_Exposure EXP_ForStuff = GH_Exposure.senary;
        /// <summary>
        /// Several groups share a tier, as this one does with EXP_FieldModifier.
        /// </summary>
        public static readonly GH_Exposure FND_Domain = GH_Exposure.quarternary;
        public static readonly GH_Exposure FND_Math = GH_Exposure.primary;
        public static readonly GH_Exposure FND_Morph = GH_Exposure.secondary;
        public static readonly GH_Exposure FND_Map = GH_Exposure.tertiary;
        public static readonly GH_Exposure EXP_sweeps = GH_Exposure.senary;
    }
}
