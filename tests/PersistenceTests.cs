/*
 * Checks that the plugin's goo wrappers survive serialization, and that text cast into its
 * parameters parses into the right values. RoundTrip writes a goo into a loose GH_IO chunk and
 * reads it into a freshly constructed instance, so every assertion compares what was written with
 * what a new object reads back. Rounded compares points after rounding, and Cast sends persistent
 * text through a parameter's own collection step. The shared fixtures are two 600-size templates,
 * a standard module built from them and a tilted plane, so orientation is never simply the world
 * frame.
 */
using System.Collections.Generic;
using System.Linq;
using GH_IO.Serialization;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using JalviRex.CombinationGenerator;
using JalviRex.CombinationGenerator.Domain;
using JalviRex.CombinationGenerator.Goo;
using JalviRex.VelvaNex;
using Rhino.Geometry;
using Xunit;
using static JalviRex.Tests.CombinationTests;

namespace JalviRex.Tests
{
    public class PersistenceTests
    {
        private static readonly StandardPanel[] Panels = { new StandardPanel(600, 50, 150), new StandardPanel(600, 100, 100) };
        /// <summary>
        /// Built from the two templates with a gap of 20; later asserts compare its Label and read
        /// Gap back as 20.
        /// </summary>
        private static readonly StandardModule Standard = new StandardModule(Panels, new ushort[] { 0, 1, 1, 0 }, new ushort[] { 0, 90, 180, 270 }, 20);
        /// <summary>
        /// The origin is away from the world origin and the X axis leans between X and Z, so the
        /// normal is (-1, 0, 1) normalised; a write that lost the axes or origin would show in the
        /// ZAxis and corner checks.
        /// </summary>
        private static readonly Plane Tilted = new Plane(new Point3d(1, 2, 3), new Vector3d(1, 0, 1), new Vector3d(0, 1, 0));

        /// <summary>
        /// Write and Read must both report success; the reader starts from the type's parameterless
        /// constructor, so nothing carries over from the written object.
        /// </summary>
        private static T RoundTrip<T>(T goo) where T : IGH_Goo, new()
        {
            var chunk = new GH_LooseChunk("item");
            Assert.True(goo.Write(chunk));
            var read = new T();
            Assert.True(read.Read(chunk));
            return read;
        }

        /// <summary>
        /// Rounding to six decimals and comparing as text lets floating-point noise from rebuilding
        /// geometry pass, while a real shift still fails.
        /// </summary>
        private static IEnumerable<string> Rounded(IEnumerable<Point3d> points) =>
            points.Select(p => $"{System.Math.Round(p.X, 6)},{System.Math.Round(p.Y, 6)},{System.Math.Round(p.Z, 6)}");

        /// <summary>
        /// The text becomes persistent data and is then collected, so the parameter's own goo
        /// performs the cast; Single fails unless exactly one item results.
        /// </summary>
        private static object Cast(GH_Param param, object text)
        {
            param.SetPersistentData(text);
            param.CollectData();
            return param.VolatileData.AllData(true).Single();
        }

        [Fact]
        public void EveryGooThatWritesItselfReadsBackWhatItWrote()
        {
            Assert.Equal("PNL_600.50:150", RoundTrip(new StandardPanelGoo(Panels[0])).Value.Label);
            Assert.Equal(Standard.Label, RoundTrip(new StandardModuleGoo(Standard)).Value.Label);

            var panel = new Panel(Tilted, Panels[0], PnlPosition.TopRight, 90, "M1:2", Tilted, null, 0.25, 0);
            var readPanel = RoundTrip(new PanelGoo(panel)).Value;
            Assert.Equal(panel.GetLabel(), readPanel.GetLabel());
            Assert.Equal(Tilted.ZAxis.ToString(), readPanel.TopTrimPlane.Value.ZAxis.ToString());
            Assert.Null(readPanel.BottomTrimPlane);
            Assert.Equal(Rounded(panel.Corners), Rounded(readPanel.Corners));
            // A wrapper with no panel template of its own saves, copies and labels itself as empty.
            Assert.Equal("Null Panel", RoundTrip(new PanelGoo()).Duplicate().ToString());

            // The module uses the tilted plane, so the corner comparison also checks that the
            // frame is stored.
            var module = new Module(Tilted, Standard, Panels.ToList(), 1, 2, 0.5, 0.25);
            var readModule = RoundTrip(new ModuleGoo(module)).Value;
            Assert.Equal(Standard.Label, readModule.StandardModule.Label);
            Assert.Equal(module.Panels.Select(p => p.GetLabel()), readModule.Panels.Select(p => p.GetLabel()));
            Assert.Equal(Rounded(module.Panels.SelectMany(p => p.Corners)), Rounded(readModule.Panels.SelectMany(p => p.Corners)));

            var support = new SupportBase { CenterPlane = Tilted, Size = 105, Thickness = 8 };
            Assert.Equal("Support 105×105×8", RoundTrip(new SupportBaseGoo(support)).ToString());

            var entry = RoundTrip(new ModuleEntryGoo(new ModuleEntry("Wall", new List<ModuleOption> { Option(0, "W", 5), Option(1, "W", 7) })));
            Assert.Equal("ME] Wall [0 1] 1P", entry.ToString());
            Assert.Equal(7, entry.Value.Options[1].Params["W"]);

            // Combo and Text come from CombinationTests through the static import; the parameter
            // totals add the W values 5 and 7 to give 12.
            var combination = RoundTrip(new CombinationGoo(Combo(("A", 1, 5), ("B", 0, 7))));
            Assert.Equal("A1 B0", Text(combination.Value));
            Assert.Equal(12, combination.Value.CalculateParameterTotals()["W"]);

            // Entries is filled by a collection initializer; the expected string joins each pair's
            // two indices, so (0, 1) and (2, 0) read as 01 and 20.
            var compatibility = RoundTrip(new ModuleCompatibilityGoo { Entries = { Compat("A", "B", (0, 1), (2, 0)) } });
            Assert.Equal(new[] { "A-B 01 20" }, compatibility.Entries.Select(e => $"{e.Module1}-{e.Module2} " + string.Join(" ", e.Pairs.Select(p => $"{p.A.Index}{p.B.Index}"))));

            var chain = new CombinationChain(Combo(("A", 1, 5), ("B", 0, 7)).Pairs);
            var readChain = RoundTrip(new CombinationChainGoo(chain)).Value;
            // A chain of two modules reads back with one connection in each direction.
            Assert.Equal(new[] { "A:1 → B:0", "B:0 → A:1" }, readChain.Connections.Select(c => c.ToString()));

            var connections = RoundTrip(new ModuleCombinationConnectionsGoo(chain.Connections.ToList()));
            Assert.Equal("A:1 → B:0, B:0 → A:1", connections.ToString());
        }

        [Fact]
        public void TextIntoEachParameterThatAcceptsItIsCastByItsGoo()
        {
            // The text is JSON; here the second option carries no Params, and the summary ends in
            // EP instead of the 1P of the round-tripped entry.
            var entry = (ModuleEntryGoo)Cast(new Param_ModuleEntry(), "{\"module\": \"Wall\", \"options\": [{\"Index\": 0, \"Params\": {\"W\": 5}}, {\"Index\": 1}]}");
            Assert.Equal("ME] Wall [0 1] EP", entry.ToString());

            var combination = (CombinationGoo)Cast(new Param_Combination(), "[{\"module\": \"A\", \"option\": {\"Index\": 1}}, {\"module\": \"B\", \"option\": {\"Index\": 0}}]");
            Assert.Equal("A1 B0", Text(combination.Value));

            var compatibility = (ModuleCompatibilityGoo)Cast(new Param_ModuleCompatibility(),
                "[{\"module1\": \"A\", \"module2\": \"B\", \"pairs\": [{\"Item1\": {\"Index\": 0}, \"Item2\": {\"Index\": 1}}]}]");
            Assert.Equal((0, 1), (compatibility.Entries[0].Pairs[0].A.Index, compatibility.Entries[0].Pairs[0].B.Index));
            var entries = new List<CompatibilityEntry>();
            // CastTo hands out the goo's own list rather than a copy, as Assert.Same shows.
            Assert.True(compatibility.CastTo(ref entries));
            Assert.Same(compatibility.Entries, entries);

            // Only the Label is given, yet the cast recovers the same panel templates and the gap
            // of 20.
            var module = (StandardModuleGoo)Cast(new StandardModuleParam(), Standard.Label);
            Assert.Equal(Standard.StandardPanels, module.Value.StandardPanels);
            Assert.Equal(20, module.Value.Gap);

            var panelParam = new StandardPanelParam();
            // Text reaching the parameter from a wired GH_Panel source is cast the same way as
            // persistent data; 150 is the last number in the label.
            panelParam.AddSource(new GH_Panel { UserText = "PNL_600.50:150" });
            panelParam.CollectData();
            Assert.Equal(150, ((StandardPanelGoo)panelParam.VolatileData.AllData(true).Single()).Value.EdgeHeightB);
        }
    }
}
