using System.IO;
using System.Linq;
using Example;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

namespace Heteroptera.Tests
{
    /// <summary>Runs script lines through the example host and reads what components output.</summary>
    internal class Script
    {
        public readonly StringWriter Printed = new StringWriter();
        public readonly ScriptHost Host;

        public Script(params string[] lines)
        {
            // The host writes its drawings and previews into Printed, where tests read them.
            Host = new ScriptHost(Printed);
            Host.Run(lines);
        }

        public Script Then(params string[] lines)
        {
            Host.Run(lines);
            return this;
        }

        public IGH_Component this[string name] => Host[name] as IGH_Component;

        /// <summary>Each branch of an output (or of a parameter on its own) as "{path} item; item".</summary>
        public string[] Out(string name, string output)
        {
            var outputs = this[name]?.Params.Output;
            // A parameter named on its own is read directly. Otherwise a numeric string picks an
            // output by index, and any other string matches a nick name or name.
            var data = (Host[name] as IGH_Param ?? (int.TryParse(output, out var i) ? outputs[i] : outputs.First(p => p.NickName == output || p.Name == output))).VolatileData;
            return Enumerable.Range(0, data.PathCount)
                .Select(b => $"{data.Paths[b]} " + string.Join("; ", data.get_Branch(b).Cast<IGH_Goo>().Select(g => g?.ToString() ?? "<null>")))
                .ToArray();
        }

        /// <summary>The plain values of every item of an output (by index), all branches in order.</summary>
        public T[] Values<T>(string name, int output) =>
            this[name].Params.Output[output].VolatileData.AllData(true).Select(g => (T)g.ScriptVariable()).ToArray();

        public string[] Messages(string name, GH_RuntimeMessageLevel level) => this[name].RuntimeMessages(level).ToArray();
    }
}
