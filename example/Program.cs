// The host's part, played as Grasshopper would: loads JalviRex.dll, lists what it puts on the
// toolbar, then solves one short definition from each family and prints what comes out.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Grasshopper.Kernel;
using JalviRex.CombinationGenerator;
using JalviRex.CombinationGenerator.Components.Combination;
using JalviRex.CombinationGenerator.Domain;
using JalviRex.HexByPanelSize;
using JalviRex.VelvaNex;
using JalviRex.VelvaNex.Components;
using Rhino.Geometry;

namespace JalviRex.Example
{
    /// <summary>
    /// Stands in for Grasshopper as host, so every component here is built and solved by hand
    /// through the stubbed kernel, and each example prints the outputs and runtime messages it
    /// produced.
    /// </summary>
    internal static class Program
    {
        private static void Main(string[] args)
        {
            // Loads the plug-in from the folder the program runs from; if the file is missing,
            // LoadFrom throws and nothing else runs.
            var assembly = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "JalviRex.dll"));
            // Only concrete exported types with a parameterless constructor are kept, because each
            // one picked below is created through Activator.CreateInstance with no arguments.
            var types = assembly.GetExportedTypes().Where(t => !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null).ToList();
            // Single throws unless exactly one kept type derives from GH_AssemblyInfo.
            var info = (GH_AssemblyInfo)Activator.CreateInstance(types.Single(t => typeof(GH_AssemblyInfo).IsAssignableFrom(t)));
            Console.WriteLine($"{info.Name} {info.Id}");
            // The Select is lazy, so the objects are created while OrderBy enumerates them; each
            // component constructor registers its inputs and outputs at that point.
            var objects = types.Where(t => typeof(GH_DocumentObject).IsAssignableFrom(t)).Select(t => (GH_DocumentObject)Activator.CreateInstance(t));
            foreach (var o in objects.OrderBy(o => o.Category).ThenBy(o => o.SubCategory).ThenBy(o => o.Name))
            {
                // Components show their input and output nicknames, as in "(A, B) -> (C)"; any
                // other document object is listed as a parameter.
                string io = o is GH_Component c
                    ? $" ({string.Join(", ", c.Params.Input.Select(p => p.NickName))}) -> ({string.Join(", ", c.Params.Output.Select(p => p.NickName))})"
                    : " (parameter)";
                Console.WriteLine($"  {o.Category} › {o.SubCategory} › {o.Name}{io}{(o.Icon_24x24 != null ? ", icon" : "")}");
            }

            // The three examples build their own components and share no state, so their order
            // only sets the order of the printed sections.
            Modules();
            Combinations();
            Perforation(args.FirstOrDefault());
        }

        /// <summary>
        /// Four Construct Standard Panel → Construct Standard Module → Construct Module →
        /// Trim Panels In Module → Deconstruct Module.
        /// </summary>
        private static void Modules()
        {
            // Each tuple becomes inputs 1 and 2 of a new panel component, after a first input of
            // 600. For (50, 150) the panel is solved with 600, 50 and 150.
            var panels = new[] { (50, 150), (100, 100), (80, 120), (120, 80) }
                .Select(h => Solve(new ConstructStandardPanelComponent(), 600, h.Item1, h.Item2)).ToList();
            var standardModule = new ConstructStandardModuleComponent();
            var module = new ConstructModuleComponent();
            foreach (var p in panels)
            {
                // Wiring every panel's first output to both modules means each module collects all
                // four panels from its sources when it is solved.
                standardModule.Params.Input[0].AddSource(p.Params.Output[0]);
                module.Params.Input[1].AddSource(p.Params.Output[0]);
            }
            // The null keeps input 0 on its wired panels, and inputs 1 to 3 get 5, 8 and 20. The
            // standard module must be solved before the module below, because the module copies
            // this output's data when it collects.
            Solve(standardModule, null, 5, 8, 20);
            module.Params.Input[0].AddSource(standardModule.Params.Output[0]);
            // Inputs 0 and 1 stay wired, input 2 keeps its own persistent data or default, and
            // inputs 3 to 5 get 3, 7 and π/8.
            Solve(module, null, null, null, 3, 7, Math.PI / 8);
            var trim = new TrimPanelsInModuleComponent();
            trim.Params.Input[0].AddSource(module.Params.Output[0]);
            // Four planes cut across Y at 500, -500, 400 and -400, each with its normal pointing
            // along +Y or -Y as the second argument says.
            Solve(trim, null, AcrossY(500, 1), AcrossY(-500, -1), AcrossY(400, 1), AcrossY(-400, -1));
            var deconstruct = new DeconstructModuleComponent();
            deconstruct.Params.Input[0].AddSource(trim.Params.Output[0]);
            Print(Solve(deconstruct));
        }

        /// <summary>
        /// ModuleEntry values → Combination Generator → Combination Sorter.
        /// </summary>
        private static void Combinations()
        {
            // Local helper that builds an option whose dictionary holds the single key "W".
            ModuleOption Option(int index, int width) => new ModuleOption(index, new Dictionary<string, int> { ["W"] = width });
            (ModuleOption, ModuleOption) Pair(int a, int b) => (Option(a, 0), Option(b, 0));
            // Module A has options 0 and 1, B has options 0 and 1, and C has only option 0, with
            // "W" widths 2, 5, 3, 4 and 1.
            var modules = new List<ModuleEntry>
            {
                new ModuleEntry("A", new List<ModuleOption> { Option(0, 2), Option(1, 5) }),
                new ModuleEntry("B", new List<ModuleOption> { Option(0, 3), Option(1, 4) }),
                new ModuleEntry("C", new List<ModuleOption> { Option(0, 1) })
            };
            // The entries link A to B, B to C and C back to A, and each lists the option index
            // pairs that may meet.
            var compatibility = new List<CompatibilityEntry>
            {
                new CompatibilityEntry("A", "B", new List<(ModuleOption, ModuleOption)> { Pair(0, 0), Pair(1, 1), Pair(1, 0) }),
                new CompatibilityEntry("B", "C", new List<(ModuleOption, ModuleOption)> { Pair(0, 0), Pair(1, 0) }),
                new CompatibilityEntry("C", "A", new List<(ModuleOption, ModuleOption)> { Pair(0, 0), Pair(0, 1) })
            };
            var generator = Print(Solve(new CombinationGeneratorComponent(), modules, compatibility));
            var sorter = new CombinationSorterComponent();
            sorter.Params.Input[0].AddSource(generator.Params.Output[0]);
            // The sorter's input 0 stays wired to the generator's output, and input 1 is a
            // one-item list holding "W:9".
            Print(Solve(sorter, null, new List<string> { "W:9" }));
        }

        /// <summary>
        /// HexByPanelSize on a 300 x 200 boundary, with the image given, or none.
        /// </summary>
        private static void Perforation(string image)
        {
            // The nulls keep the defaults of inputs 4 to 7. When no path is given on the command
            // line, the image input keeps its default as well.
            var hex = Solve(new HexByPanelSizeComponent(), new Rectangle3d(Plane.WorldXY, 300, 200), 100.0, 100.0, 10.0, null, null, null, null, image);
            Console.WriteLine(hex.Name);
            // Output 1 is read as a tree with one branch per panel, and only its non-null items
            // are counted as holes.
            var holes = hex.Params.Output[1].VolatileData;
            foreach (var path in holes.Paths)
                Console.WriteLine($"  panel {path}: {holes.get_Branch(path).Cast<object>().Count(h => h != null)} holes");
            PrintMessages(hex);
        }

        /// <summary>
        /// The plane's X axis is the Z axis times the direction and its Y axis is world X, so its
        /// normal is the direction times world Y. AcrossY(500, 1) therefore faces +Y at y = 500.
        /// </summary>
        private static Plane AcrossY(double y, int direction) =>
            new Plane(new Point3d(0, y, 0), direction * Vector3d.ZAxis, Vector3d.XAxis);

        /// <summary>
        /// Sets input i to inputs[i] (a list for several items; null leaves it as it is) and solves.
        /// </summary>
        private static T Solve<T>(T component, params object[] inputs) where T : GH_Component
        {
            // Value i goes to input i, so more values than the component has inputs makes the
            // indexer throw.
            for (int i = 0; i < inputs.Length; i++)
            {
                // Lists are tested first so that each element becomes its own item. A string is
                // not an IList, so it stays a single item.
                if (inputs[i] is IList list) component.Params.Input[i].SetPersistentData(list.Cast<object>().ToArray());
                else if (inputs[i] != null) component.Params.Input[i].SetPersistentData(inputs[i]);
            }
            // ComputeData reads wired sources at this moment, so every upstream component has to
            // be solved before this call.
            component.ComputeData();
            return component;
        }

        private static T Print<T>(T component) where T : GH_Component
        {
            Console.WriteLine(component.Name);
            foreach (var output in component.Params.Output)
                Console.WriteLine($"  {output.Name}: {string.Join("; ", output.VolatileData.AllData(true))}");
            PrintMessages(component);
            return component;
        }

        private static void PrintMessages(GH_Component component)
        {
            // Goes through every message level in enum order, so remarks print before warnings and
            // warnings before errors.
            foreach (GH_RuntimeMessageLevel level in Enum.GetValues(typeof(GH_RuntimeMessageLevel)))
                foreach (var message in component.RuntimeMessages(level))
                    Console.WriteLine($"  {level}: {message}");
        }
    }
}
