// Stand-in for Grasshopper, written for Heteroptera: plug-in assembly info, loading priority and the component
// server that finds every component and parameter in a loaded assembly.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;

namespace Grasshopper.Kernel
{
    public enum GH_LoadingInstruction { Proceed, Abort }

    public abstract partial class GH_AssemblyPriority
    {
        public abstract GH_LoadingInstruction PriorityLoad();
    }

    public abstract partial class GH_AssemblyInfo
    {
        public virtual string Name => null;
        public virtual Bitmap Icon => null;
        public virtual string Description => null;
        public virtual Guid Id => Guid.Empty;
        public virtual string AuthorName => null;
        public virtual string AuthorContact => null;
        public virtual string Version => AssemblyVersion;
        /// <summary>The version number of the assembly that holds this info.</summary>
        public string AssemblyVersion => GetType().Assembly.GetName().Version.ToString();
    }

    public partial class GH_ComponentServer
    {
        private readonly Dictionary<string, Bitmap> _categoryIcons = new Dictionary<string, Bitmap>();
        private readonly Dictionary<Guid, Type> _objects = new Dictionary<Guid, Type>();
        public List<GH_AssemblyInfo> Libraries { get; } = new List<GH_AssemblyInfo>();

        public void AddCategoryIcon(string category, Bitmap icon) => _categoryIcons[category] = icon;

        /// <summary>Every public object type with a public parameterless constructor, by ComponentGuid.</summary>
        public IEnumerable<Type> ObjectTypes => _objects.Values;

        /// <summary>Loads a plug-in: its priority loaders first, then its info and its objects.</summary>
        public GH_LoadingInstruction LoadAssembly(Assembly assembly)
        {
            var types = assembly.GetExportedTypes().Where(t => !t.IsAbstract).ToList();
            foreach (var t in types.Where(t => typeof(GH_AssemblyPriority).IsAssignableFrom(t)))
                if (((GH_AssemblyPriority)Activator.CreateInstance(t)).PriorityLoad() == GH_LoadingInstruction.Abort)
                    return GH_LoadingInstruction.Abort;
            Libraries.AddRange(types.Where(t => typeof(GH_AssemblyInfo).IsAssignableFrom(t))
                .Select(t => (GH_AssemblyInfo)Activator.CreateInstance(t)));
            foreach (var t in types.Where(t => typeof(IGH_DocumentObject).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null))
            {
                var guid = ((IGH_DocumentObject)Activator.CreateInstance(t)).ComponentGuid;
                if (_objects.TryGetValue(guid, out var other))
                    throw new InvalidOperationException($"{t.FullName} and {other.FullName} share the ComponentGuid {guid}");
                _objects[guid] = t;
            }
            return GH_LoadingInstruction.Proceed;
        }

        public IGH_DocumentObject EmitObject(Guid id) =>
            _objects.TryGetValue(id, out var t) ? (IGH_DocumentObject)Activator.CreateInstance(t) : null;
    }
}

namespace Grasshopper
{
    public static partial class Instances
    {
        public static Kernel.GH_ComponentServer ComponentServer { get; } = new Kernel.GH_ComponentServer();
        /// <summary>The canvas on screen; the host has none (it draws on demand).</summary>
        public static GUI.Canvas.GH_Canvas ActiveCanvas => null;
    }
}
