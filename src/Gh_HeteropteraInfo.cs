/*
 * Registers this plug-in with Grasshopper. A priority-load hook attaches an icon to a component
 * category before loading goes on. An assembly-info class reports the name, icon, description,
 * identifier and contact strings shown for the library. Both read the same title resource, so the
 * category and the library name match.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;
using SquishyXMorphs;

namespace Heteroptera
{
    public class HeteroptraAssemblyPriority : GH_AssemblyPriority
    {
        /// <summary>
        /// Grasshopper calls this during priority loading; returning Proceed lets the library's
        /// loading continue.
        /// </summary>
        public override GH_LoadingInstruction PriorityLoad()
        {
            // The category key is the title resource that Name also returns, so the small icon is
            // tied to that same category name.
            Grasshopper.Instances.ComponentServer.AddCategoryIcon(Heteroptera.Properties.Resources.HeteroTitle, Heteroptera.Properties.Resources.Hetro16);
            return GH_LoadingInstruction.Proceed;
        }
    }
    public class HeteropteraInfo : GH_AssemblyInfo
    {
        /// <summary>
        /// Reuses the assembly version the base class exposes rather than keeping a separate
        /// version string.
        /// </summary>
        public override string Version => AssemblyVersion;

        public override string Name
        {
            get
            {
                return Heteroptera.Properties.Resources.HeteroTitle;
            }
        }
        public override Bitmap Icon
        {
            get
            {
                //Return a 24x24 pixel bitmap to represent this GHA library.
                return Heteroptera.Properties.Resources.Heteroptera_24;
            }
        }
        public override string Description
        {
            get
            {
                //Return a short string describing the purpose of this GHA library.
                return "Heteroptera is a plug-in for grasshopper containing a variety of tools" +
                       "in different categories that can be used" +
                       "as a toolbox, but it mostly focuses on Uncertainty and Generation.";
            }
        }
        public override Guid Id
        {
            get
            {
                // Built from a fixed literal, so every build reports the same identifier.
                return new Guid("08bdcae0-d034-48dd-a145-24a9fcf3d3ff");
            }
        }

        public override string AuthorName
        {
            get
            {
                //Return a string identifying you or your company.
                return "Jane Sample - Example Design Lab";
            }
        }
        public override string AuthorContact
        {
            get
            {
                //Return a string representing your preferred contact details.
                return "jane.sample@designlab.example";
            }
        }
    }
}
