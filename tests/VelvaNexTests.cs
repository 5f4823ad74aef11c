/*
 * Drives the VelvaNex panel and module components through Host.Solve, checking geometry, labels,
 * validation messages and previews. The fixtures are four 600-size templates with differing edge
 * heights. BuildModule turns a standard module into a module through ConstructModuleComponent,
 * BuildPanel places a panel directly on world XY, and AcrossY gives trim planes lying across the Y
 * axis. Some tests wire outputs to inputs with AddSource and then solve the upstream component
 * before calling ComputeData downstream, because a downstream component collects whatever its
 * source holds at that moment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using JalviRex.VelvaNex;
using JalviRex.VelvaNex.Components;
using Rhino.Display;
using Rhino.Geometry;
using Xunit;

namespace JalviRex.Tests
{
    public class VelvaNexTests
    {
        /// <summary>
        /// Each template has its own pair of edge heights, so their labels tell them apart.
        /// </summary>
        private static readonly List<StandardPanel> Panels = new List<StandardPanel>
        {
            new StandardPanel(600, 50, 150), new StandardPanel(600, 100, 100), new StandardPanel(600, 80, 120), new StandardPanel(600, 120, 80)
        };

        /// <summary>
        /// A plane through y = at whose normal points along +Y (or -Y when flipped).
        /// </summary>
        private static Plane AcrossY(double at, bool flipped = false) =>
            flipped ? new Plane(new Point3d(0, at, 0), Vector3d.XAxis, Vector3d.ZAxis) : new Plane(new Point3d(0, at, 0), Vector3d.ZAxis, Vector3d.XAxis);

        /// <summary>
        /// After the standard module come the templates, a null that keeps the third input's
        /// default, then 3 and 7, and finally the left bevel; DeconstructModule reads back 3 and 7
        /// as its third and fourth outputs.
        /// </summary>
        private static Module BuildModule(double bevelLeft = 0)
        {
            var standardModule = new StandardModule(Panels.ToArray(), new ushort[] { 0, 1, 2, 3 }, new ushort[] { 0, 90, 180, 270 }, 20);
            var construct = Host.Solve(new ConstructModuleComponent(), standardModule, Panels, null, 3, 7, bevelLeft);
            return construct.Out<Module>(0).Single();
        }

        /// <summary>
        /// The panel has no trim planes and both bevels are zero; only the rotation varies between
        /// callers.
        /// </summary>
        private static Panel BuildPanel(ushort rotation = 0) =>
            new Panel(Plane.WorldXY, Panels[0], PnlPosition.BottomLeft, rotation, "M0:0", null, null, 0, 0);

        [Fact]
        public void ConstructStandardPanelLabelsThePanelAndChecksItsRanges()
        {
            // With no inputs set, every input keeps its default, which gives size 500 and both
            // edge heights of 10.
            var construct = Host.Solve(new ConstructStandardPanelComponent());
            Assert.Equal("PNL_500.10:10", construct.Out<StandardPanel>(0).Single().Label);

            // An edge height of 600 exceeds the size of 500; a height of 0 trips a separate
            // lower-bound check with its own message, and after it no panel is output.
            Host.Solve(construct, 500, 600, 10);
            Assert.Equal(new[] { "Edge heights must be between 0 and 500 mm." }, construct.Errors());

            Host.Solve(construct, 500, 0, 10);
            Assert.Equal(new[] { "EdgeHeightA должен быть в диапазоне 1–1000 мм." }, construct.Errors());
            Assert.Empty(construct.Out(0));
        }

        [Fact]
        public void ConstructStandardModuleWiresIntoConstructModuleAndDeconstructStandardModule()
        {
            // Each template is rebuilt by a component, with casts to int for its integer inputs.
            var panelComponents = Panels.Select(p => Host.Solve(new ConstructStandardPanelComponent(), (int)p.Size, (int)p.EdgeHeightA, (int)p.EdgeHeightB)).ToList();
            var standardModule = new ConstructStandardModuleComponent();
            var module = new ConstructModuleComponent();
            foreach (var p in panelComponents)
            {
                // Every panel component feeds both the standard module and the module, in the same
                // order.
                standardModule.Params.Input[0].AddSource(p.Params.Output[0]);
                module.Params.Input[1].AddSource(p.Params.Output[0]);
            }
            var deconstruct = new DeconstructStandardModuleComponent();
            deconstruct.Params.Input[0].AddSource(standardModule.Params.Output[0]);
            module.Params.Input[0].AddSource(standardModule.Params.Output[0]);

            // The null keeps the wired panels, and the last value, 20, comes back as Gap.
            Host.Solve(standardModule, null, 5, 8, 20);
            var sm = standardModule.Out<StandardModule>(0).Single();
            var ids = sm.StandardPanels.ToDictionary(kv => kv.Key, kv => kv.Value.Id);
            Assert.Equal(20, sm.Gap);
            Assert.All(ids.Values, id => Assert.Contains(id, Panels.Select(p => p.Label)));
            // Together these four checks require the templates on adjacent positions to differ,
            // both along each row and down each column.
            Assert.NotEqual(ids[PnlPosition.BottomLeft], ids[PnlPosition.BottomRight]);
            Assert.NotEqual(ids[PnlPosition.TopLeft], ids[PnlPosition.TopRight]);
            Assert.NotEqual(ids[PnlPosition.BottomLeft], ids[PnlPosition.TopLeft]);
            Assert.NotEqual(ids[PnlPosition.BottomRight], ids[PnlPosition.TopRight]);
            Assert.All(sm.StandardPanels.Values, v => Assert.Equal(0, v.Rotation % 90));

            // Computed only after the standard module has solved, so it collects that module's
            // output.
            deconstruct.ComputeData();
            Assert.Equal(sm.StandardPanels.Values.Select(v => $"({v.Id}, {v.Rotation})"), deconstruct.Out<string>(0));

            module.ComputeData();
            var built = module.Out<Module>(0).Single();
            // Panels of size 600 with a gap of 20 have their centres at ±310, that is 300 for half
            // a panel plus 10 for half the gap.
            Assert.Equal(new[] { "-310,-310,0", "310,-310,0", "-310,310,0", "310,310,0" }, built.Panels.Select(p => p.Plane.Origin.ToString()));
            Assert.Equal(sm.StandardPanels.Values.Select(v => v.Id), built.Panels.Select(p => p.StandardPanel.Label));
        }

        [Fact]
        public void ConstructModuleRejectsPanelsOfDifferentSizes()
        {
            // Adding a 500-size template makes the panel sizes disagree.
            var mixed = new List<StandardPanel>(Panels) { new StandardPanel(500, 10, 10) };
            var standardModule = new StandardModule(mixed.ToArray(), new ushort[] { 0, 1, 2, 4 }, new ushort[] { 0, 0, 0, 0 }, 20);

            var construct = Host.Solve(new ConstructModuleComponent(), standardModule, mixed);

            Assert.Equal(new[] { "У всех StandardPanel должен быть одинаковый Size!" }, construct.Errors());
            Assert.Empty(construct.Out(0));
        }

        [Fact]
        public void ConstructPanelRoundsTheRotationToAQuarterTurnAndWrapsAFullTurn()
        {
            // 100 degrees rounds to the nearest quarter turn, 90, and raises one warning.
            var construct = Host.Solve(new ConstructPanelComponent(), Panels[0], Plane.WorldXY, 100);
            var panel = construct.Out<Panel>(0).Single();
            Assert.Equal(90, panel.Rotation);
            Assert.Single(construct.Warnings());
            // A quarter turn puts edge height A on the edge x = -s/2.
            Assert.Equal(new[] { 50.0, 150, 150, 50 }, panel.Corners.Skip(4).Select(c => c.Z));

            // 330 is nearer to 360 than to 270, and a full turn wraps to 0.
            Host.Solve(construct, Panels[0], Plane.WorldXY, 330);
            panel = construct.Out<Panel>(0).Single();
            Assert.Equal(0, panel.Rotation);
            Assert.Equal("PNL_600.50:150_R0_BL0_BR0_@", panel.GetLabel());
        }

        [Fact]
        public void DeconstructModuleReadsOutTheModuleAndItsBevelledPanels()
        {
            // The left bevel is π/4, that is 45°.
            var deconstruct = Host.Solve(new DeconstructModuleComponent(), BuildModule(Math.PI / 4));

            Assert.Equal(Plane.WorldXY.Origin, deconstruct.Out<Plane>(0).Single().Origin);
            Assert.Equal(20, deconstruct.Out<StandardModule>(1).Single().Gap);
            // Out boxes the values, so the types must match exactly: two ints, then the left bevel
            // and a right bevel of 0.0.
            Assert.Equal(new object[] { 3, 7, Math.PI / 4, 0.0 }, Enumerable.Range(2, 4).Select(i => deconstruct.Out(i).Single()));
            Assert.Empty(deconstruct.Out(6));
            Assert.Equal(new[] { true }, deconstruct.Out<bool>(7));
            Assert.Equal(new[] { "" }, deconstruct.Out<string>(8));
            var panels = deconstruct.Out<Panel>(9);
            Assert.Equal(4, panels.Count);
            // The left bevel of 45° moves the top-left corners of the left column in by the edge height.
            Assert.Equal(-610 + 50, panels[0].Corners[4].X, 6);
            // The bottom corner stays at -610, the centre -310 minus half the size, 300.
            Assert.Equal(-610, panels[0].Corners[0].X, 6);
            // panels[1] lies in the right column, which the left bevel does not touch, so its
            // corner stays at the gap edge x = 10.
            Assert.Equal(10, panels[1].Corners[4].X, 6);
            // BL45 records the left bevel in degrees, and M3:7 records the two numbers passed to
            // BuildModule.
            Assert.Equal("PNL_600.50:150_R0_BL45_BR0_@M3:7", panels[0].GetLabel());

            // Turned 90, the top edge rises from 50 (corner 4) to 150 (corner 5) over 600: the sides
            // leaning in by 45° meet it 60 and 900/7 in from the corners, at those heights.
            var turned = BuildPanel(90);
            turned.BevelLeftAngle = turned.BevelRightAngle = Math.PI / 4;
            var corners = turned.Corners;
            // At x = -300 + t the edge height is 50 + t/6, and the 45° side is at height t there;
            // solving t = 50 + t/6 gives t = 60.
            Assert.Equal(-300 + 60, corners[4].X, 6);
            Assert.Equal(60, corners[4].Z, 6);
            // On the right, the height at x = 300 - t is 150 - t/6; setting this equal to t gives
            // 7t/6 = 150, so t = 900/7.
            Assert.Equal(300 - 900 / 7.0, corners[5].X, 6);
            Assert.Equal(900 / 7.0, corners[5].Z, 6);
        }

        [Fact]
        public void ModuleAndPanelValidityRules()
        {
            // -0.1 lies below the allowed bevel range, so the module built with it is invalid.
            var module = BuildModule(-0.1);
            Assert.False(module.IsValid);
            Assert.Equal("Bevel angles must be in [0, Math.PI/2]", module.IsValidWhyNot);

            // 45 is not a quarter turn; 360 is rejected too, since only 0, 90, 180 and 270 pass.
            var panel = BuildPanel(45);
            Assert.False(panel.IsValid);
            Assert.Equal("Rotation must be one of {0,90,180,270}.", panel.IsValidWhyNot);
            panel.Rotation = 360;
            Assert.False(panel.IsValid);
            panel.Rotation = 270;
            // 2 radians exceeds π/2, about 1.571.
            panel.BevelRightAngle = 2;
            Assert.Equal("Bevel angles must be in [0, Math.PI/2].", panel.IsValidWhyNot);
        }

        [Fact]
        public void TrimStateTellsWhereTheTrimPlanesLie()
        {
            // A 600 panel centred on the origin spans y from -300 to 300. A top plane at 400
            // misses it, a bottom plane at 100 crosses it, and a top plane at -400 with the bottom
            // plane at 100 leaves the panel Outside.
            var panel = BuildPanel();
            Assert.Equal(PanelTrimState.Inside, panel.TrimState);

            panel.TopTrimPlane = AcrossY(400);
            Assert.Equal(PanelTrimState.Inside, panel.TrimState);

            panel.BottomTrimPlane = AcrossY(100);
            Assert.Equal(PanelTrimState.OnBoundary, panel.TrimState);

            panel.TopTrimPlane = AcrossY(-400);
            Assert.Equal(PanelTrimState.Outside, panel.TrimState);
            // A panel in the Outside state labels itself as empty.
            Assert.Equal("Null Panel", panel.GetLabel());
        }

        [Fact]
        public void DeconstructPanelReadsOutATrimmedPanel()
        {
            var panel = BuildPanel(90);
            // The plane at y = 100 crosses the panel, so the state read back is OnBoundary.
            panel.TopTrimPlane = AcrossY(100);

            var deconstruct = Host.Solve(new DeconstructPanelComponent(), panel);

            Assert.Equal(Plane.WorldXY.ZAxis, deconstruct.Out<Plane>(0).Single().ZAxis);
            Assert.Equal("PNL_600.50:150", deconstruct.Out<StandardPanel>(1).Single().Label);
            // The rotation is output as a double, and the trim state as an int; output 4 is empty
            // because there is no bottom trim plane.
            Assert.Equal(new[] { 90.0 }, deconstruct.Out<double>(2));
            Assert.Equal(new Point3d(0, 100, 0), deconstruct.Out<Plane>(3).Single().Origin);
            Assert.Empty(deconstruct.Out(4));
            Assert.Equal(new[] { (int)PanelTrimState.OnBoundary }, deconstruct.Out<int>(5));
            Assert.Equal(panel.Corners, deconstruct.Out<Point3d>(6));
        }

        [Fact]
        public void DisplayStandardPanelGivesItsSolidAndRefusesALabelThatDoesNotParse()
        {
            // The plane is centred at x = 1000, so the box spans 1000 ± 300 in X and ±300 in Y,
            // rising from 0 to the taller edge height of 150.
            var plane = new Plane(new Point3d(1000, 0, 0), Vector3d.XAxis, Vector3d.YAxis);
            var display = Host.Solve(new DisplayStandardPanelComponent(), "PNL_600.50:150", plane);

            var box = display.Out<Brep>(0).Single().GetBoundingBox(true);
            Assert.Equal(new Point3d(700, -300, 0), box.Min);
            Assert.Equal(new Point3d(1300, 300, 150), box.Max);
            var mesh = display.Out<Mesh>(1).Single();
            Assert.Equal(5, mesh.Faces.Count);
            Assert.Equal(box, mesh.GetBoundingBox(true));

            // A label without its second edge height fails conversion, and nothing is output.
            Host.Solve(display, "PNL_600.50", plane);
            Assert.Equal(new[] { "Data conversion failed from String to VLPnlType" }, display.Errors());
            Assert.Empty(display.Out(0));
        }

        [Fact]
        public void DisplayStandardModuleLaysTheFourPanelsAroundThePlane()
        {
            var standardModule = new StandardModule(Panels.ToArray(), new ushort[] { 0, 1, 2, 3 }, new ushort[] { 0, 90, 180, 270 }, 20);

            var display = Host.Solve(new DisplayStandardModuleComponent(), Panels, standardModule);

            var breps = display.Out<Brep>(0);
            Assert.Equal(4, breps.Count);
            Assert.Equal(4, display.Out<Mesh>(1).Count);
            var all = BoundingBox.Empty;
            foreach (var brep in breps) all.Union(brep.GetBoundingBox(true));
            // Four 600 panels with a gap of 20 span ±610, that is the 310 centre plus 300; the top
            // at 150 is the tallest edge height.
            Assert.Equal(new Point3d(-610, -610, 0), all.Min);
            Assert.Equal(new Point3d(610, 610, 150), all.Max);
            // The first panel ends 10 short of both axes, half the gap.
            Assert.Equal(new Point3d(-10, -10, 150), breps[0].GetBoundingBox(true).Max);

            var mixed = new List<StandardPanel>(Panels) { new StandardPanel(500, 10, 10) };
            Host.Solve(display, mixed, new StandardModule(mixed.ToArray(), new ushort[] { 0, 1, 2, 4 }, new ushort[] { 0, 0, 0, 0 }, 20));
            Assert.Equal(new[] { "У всех StandardPanel должен быть одинаковый Size!" }, display.Errors());
            Assert.Empty(display.Out(0));
            Assert.Empty(display.Out(1));
        }

        [Fact]
        public void TrimPanelCentresTheTrimPlaneOnTheCrossingOrLeavesAMissedPanelWhole()
        {
            // The given origin is off the panel's centre, and the returned plane has its origin
            // moved to x = 0 while keeping y = 100.
            var trim = Host.Solve(new TrimPanelComponent(), BuildPanel(), new Plane(new Point3d(50, 100, 20), Vector3d.ZAxis, Vector3d.XAxis));

            var trimmed = trim.Out<Panel>(0).Single();
            var trimPlane = trim.Out<Plane>(1).Single();
            Assert.Equal(0, trimPlane.Origin.X, 6);
            Assert.Equal(100, trimPlane.Origin.Y, 6);
            Assert.Equal(trimPlane.Origin, trimmed.TopTrimPlane.Value.Origin);
            // Both the trimmed mesh and the trimmed brep stop at the plane, at y = 100.
            Assert.Equal(100, trimmed.CreateTrimmedMesh().GetBoundingBox(true).Max.Y, 6);
            Assert.Equal(100, trimmed.CreateTrimmedBrep().GetBoundingBox(true).Max.Y, 6);

            // A plane at y = 400 misses the panel, so only a remark is raised, the panel comes
            // back without a top trim plane, and the plane output is empty.
            Host.Solve(trim, BuildPanel(), AcrossY(400));
            Assert.Equal(new[] { "TrimPlane не пересекает Mesh панели." }, trim.RuntimeMessages(GH_RuntimeMessageLevel.Remark));
            Assert.Null(trim.Out<Panel>(0).Single().TopTrimPlane);
            Assert.Empty(trim.Out(1));
        }

        [Fact]
        public void TrimPanel2SetsAndClearsBothTrimPlanes()
        {
            // The second plane is flipped so that its normal points along -Y; together the two
            // planes cut the body to y from -200 to 100.
            var trim = Host.Solve(new TrimPanelComponentV2(), BuildPanel(), AcrossY(100), AcrossY(-200, flipped: true));
            var panel = trim.Out<Panel>(0).Single();
            var box = panel.CreateTrimmedMesh().GetBoundingBox(true);
            Assert.Equal(-200, box.Min.Y, 6);
            Assert.Equal(100, box.Max.Y, 6);
            Assert.Equal(box, panel.CreateTrimmedBrep().GetBoundingBox(true));

            // Clearing the persistent data empties both plane inputs, and solving with only the
            // panel returns it untrimmed.
            trim.Params.Input[1].PersistentData.Clear();
            trim.Params.Input[2].PersistentData.Clear();
            Host.Solve(trim, panel);
            Assert.False(trim.Out<Panel>(0).Single().IsTrimmed);
        }

        [Fact]
        public void TrimPanelsInModuleTrimsEachColumnAndTheModulePreviewDrawsIt()
        {
            // Panels come in the order bottom-left, bottom-right, top-left, top-right; the result
            // puts the ±500 planes on panels 0 and 2 and the ±400 planes on panels 1 and 3, one
            // pair for each column.
            var trim = Host.Solve(new TrimPanelsInModuleComponent(), BuildModule(),
                AcrossY(500), AcrossY(-500, flipped: true), AcrossY(400), AcrossY(-400, flipped: true));

            var panels = trim.Out<Module>(0).Single().Panels;
            Assert.Equal(new[] { 500.0, 400, 500, 400 }, panels.Select(p => p.TopTrimPlane.Value.Origin.Y));
            Assert.Equal(new[] { -500.0, -400, -500, -400 }, panels.Select(p => p.BottomTrimPlane.Value.Origin.Y));

            // Drawn is read back afterwards to see which geometry the preview passed to the
            // pipeline.
            var pipeline = new DisplayPipeline();
            ((ModuleParam)trim.Params.Output[0]).DrawViewportMeshes(new GH_PreviewArgs(pipeline));
            var boxes = pipeline.Drawn.Select(d => d.Geometry.GetBoundingBox(true)).ToList();
            // The boxes follow panel order: the bottom row is cut at -500 and -400 and reaches up
            // to -10, and the top row starts at 10 and is cut at 500 and 400.
            Assert.Equal(new[] { -500.0, -400, 10, 10 }, boxes.Select(b => Math.Round(b.Min.Y, 6)));
            Assert.Equal(new[] { -10.0, -10, 500, 400 }, boxes.Select(b => Math.Round(b.Max.Y, 6)));
        }

        [Fact]
        public void PanelPreviewDrawsItsTrimmedMesh()
        {
            var panel = BuildPanel();
            panel.TopTrimPlane = AcrossY(100);
            var pipeline = new DisplayPipeline();

            // One shaded draw and one wire draw are recorded, in that order, and both are clipped
            // at the top trim plane, y = 100.
            new PanelGoo(panel).DrawViewportMeshes(new GH_PreviewMeshArgs(pipeline));
            new PanelGoo(panel).DrawViewportWires(new GH_PreviewWireArgs(pipeline));

            Assert.Equal(new[] { "DrawMeshShaded", "DrawMeshWires" }, pipeline.Drawn.Select(d => d.Method));
            Assert.All(pipeline.Drawn, d => Assert.Equal(100, d.Geometry.GetBoundingBox(true).Max.Y, 6));
        }

        [Fact]
        public void SupportBaseMeshFacesOutward()
        {
            // The reference point (0, 0, -5) sits below the plane by half the thickness of 10.
            var support = new SupportBase { CenterPlane = Plane.WorldXY, Size = 100, Thickness = 10 };
            Mesh mesh = null;

            Assert.True(new SupportBaseGoo(support).CastTo(ref mesh));
            // Each vertex normal must have a positive dot product with the vector from the
            // reference point to that vertex.
            Assert.All(Enumerable.Range(0, mesh.Vertices.Count), i =>
                Assert.True(mesh.Normals[i] * (mesh.Vertices[i] - new Point3d(0, 0, -5)) > 0));
        }
    }
}
