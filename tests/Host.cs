using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

namespace JalviRex.Tests
{
    /// <summary>
    /// The host's part, as Grasshopper plays it: data into inputs, one solution, outputs out.
    /// </summary>
    internal static class Host
    {
        /// <summary>
        /// Sets input i to inputs[i] (a sequence for several items; null keeps the input's default)
        /// and solves once. A single array argument would stand for all inputs: pass a List.
        /// </summary>
        public static T Solve<T>(T component, params object[] inputs) where T : GH_Component
        {
            for (int i = 0; i < inputs.Length; i++)
            {
                if (inputs[i] == null) continue;
                var values = inputs[i] is IEnumerable list && !(inputs[i] is string) ? list.Cast<object>().ToArray() : new[] { inputs[i] };
                component.Params.Input[i].SetPersistentData(values);
            }
            component.ComputeData();
            return component;
        }

        /// <summary>
        /// The items of output i, each goo unwrapped to the value it carries.
        /// </summary>
        public static List<object> Out(this GH_Component component, int index) =>
            component.Params.Output[index].VolatileData.AllData(true).Select(x => x is IGH_Goo goo ? goo.ScriptVariable() : x).ToList();

        public static List<T> Out<T>(this GH_Component component, int index) => component.Out(index).Cast<T>().ToList();

        public static IList<string> Errors(this GH_Component component) => component.RuntimeMessages(GH_RuntimeMessageLevel.Error);

        public static IList<string> Warnings(this GH_Component component) => component.RuntimeMessages(GH_RuntimeMessageLevel.Warning);
    }
}
