/*
 * Exercises the combination components end to end. Each test builds modules, compatibility entries
 * or combinations with the small factory helpers below, runs a component through Host.Solve or
 * ComputeData, and checks the output by its compact text form together with its error and warning
 * messages. Some tests wire one component's output into another's input with AddSource and pass
 * null for that input. Several solve one component instance a second time, and expect the second
 * solve's outputs and messages alone. Many cases spell module names in a different case to show
 * that matching ignores case.
 */
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel.Data;
using Grasshopper.Rhinoceros.Model;
using JalviRex.CombinationGenerator;
using JalviRex.CombinationGenerator.Components.Blocks;
using JalviRex.CombinationGenerator.Components.Combination;
using JalviRex.CombinationGenerator.Components.Compatibility;
using JalviRex.CombinationGenerator.Domain;
using Xunit;

namespace JalviRex.Tests
{
    public class CombinationTests
    {
        /// <summary>
        /// Builds an option with one parameter, W = 0 unless given, so most tests deal only in
        /// option indices.
        /// </summary>
        internal static ModuleOption Option(int index, string param = "W", int value = 0) =>
            new ModuleOption(index, new Dictionary<string, int> { [param] = value });

        /// <summary>
        /// Each int becomes an option with that index and W = 0; passing none gives a module
        /// without variants, which the validation tests rely on.
        /// </summary>
        internal static ModuleEntry Module(string name, params int[] options) =>
            new ModuleEntry(name, options.Select(o => Option(o)).ToList());

        /// <summary>
        /// Each (A, B) tuple allows option A of the first module next to option B of the second.
        /// </summary>
        internal static CompatibilityEntry Compat(string a, string b, params (int A, int B)[] pairs) =>
            new CompatibilityEntry(a, b, pairs.Select(p => (Option(p.A), Option(p.B))).ToList());

        /// <summary>
        /// Each tuple is module name, option index and that option's W value; tuple order is the
        /// combination's order.
        /// </summary>
        internal static Combination Combo(params (string Module, int Option, int W)[] pairs) =>
            new Combination(pairs.Select(p => new ModOptPair(p.Module, Option(p.Option, "W", p.W))).ToList());

        /// <summary>
        /// Renders a combination as name+index tokens, e.g. "A0 B1 C0", so expected outputs read as
        /// short strings.
        /// </summary>
        internal static string Text(Combination c) => string.Join(" ", c.Pairs.Select(p => $"{p.ModuleName}{p.Option.Index}"));

        [Fact]
        public void CombinationGeneratorOutputsExactlyTheClosedChainsTheCompatibilityAllows()
        {
            var modules = new[] { Module("A", 0, 1), Module("B", 0, 1), Module("C", 0) };
            // The C–A entry is written in lower case and closes the chain back to the first
            // module. Only A0 B0 C0 (A0–B0, B0–C0, C0–A0) and A1 B1 C0 (A1–B1, B1–C0, C0–A1)
            // satisfy every link, since A–B lists neither (0, 1) nor (1, 0).
            var compat = new[] { Compat("A", "B", (0, 0), (1, 1)), Compat("B", "C", (0, 0), (1, 0)), Compat("c", "a", (0, 0), (0, 1)) };

            var generator = Host.Solve(new CombinationGeneratorComponent(), modules, compat);

            Assert.Equal(new[] { "A0 B0 C0", "A1 B1 C0" }, generator.Out<Combination>(0).Select(Text));
            Assert.Empty(generator.Errors());
        }

        [Fact]
        public void CombinationGeneratorRejectsADuplicateModuleName()
        {
            // "A" and "a" count as one name, and the error quotes the later spelling.
            var generator = Host.Solve(new CombinationGeneratorComponent(),
                new[] { Module("A", 0), Module("a", 0) }, new[] { Compat("A", "a", (0, 0)) });

            Assert.Contains("Duplicate module name: 'a'.", generator.Errors());
            Assert.Empty(generator.Out(0));
        }
    
        [Fact]
        public void CombinationGeneratorReportsEveryInvalidModuleAndCompatibility()
        {
            // Both problems are reported from one solve, the module error before the compatibility
            // error, and nothing is output.
            var generator = Host.Solve(new CombinationGeneratorComponent(),
                new[] { Module("A", 0), Module("B") }, new[] { Compat("A", "B", (0, 0)), Compat("A", "Z", (0, 0)) });

            Assert.Equal(new[] { "Module 'B' has no variants specified.", "Compatibility refers to undefined module: (A, Z)." }, generator.Errors());
            Assert.Empty(generator.Out(0));
        }

        [Fact]
        public void CombinationGenerator2DropsTheModulesThatAnExclusionRuleNames()
        {
            var modules = new[] { Module("A", 0, 1), Module("B", 0), Module("C", 0) };
            // Without rules A0 B0 C0 and A1 B0 C0 both pass, because the C–A entry allows C0 with
            // either A0 or A1.
            var compat = new[] { Compat("A", "B", (0, 0), (1, 0)), Compat("B", "C", (0, 0)), Compat("C", "A", (0, 0), (0, 1)) };

            Assert.Equal(new[] { "A0 B0 C0", "A1 B0 C0" }, Host.Solve(new CombinationGenerator2Component(), modules, compat).Out<Combination>(0).Select(Text));

            // The rule names the module in lower case; when A takes option 1, B is removed, so the
            // second chain is A1 C0.
            var generator = Host.Solve(new CombinationGenerator2Component(), modules, compat, new[] { "a:1 -> B" });
            Assert.Equal(new[] { "A0 B0 C0", "A1 C0" }, generator.Out<Combination>(0).Select(Text));

            // D1 drops B after it was picked, which leaves A and C side by side, and they don't fit.
            var four = new[] { Module("A", 0), Module("B", 0), Module("C", 0), Module("D", 0, 1) };
            var chain = new[] { Compat("A", "B", (0, 0)), Compat("B", "C", (0, 0)), Compat("C", "D", (0, 0), (0, 1)), Compat("D", "A", (0, 0), (1, 0)) };
            // Without the rule A0 B0 C0 D1 would also pass, since C–D allows (0, 1) and D–A allows
            // (1, 0).
            Host.Solve(generator, four, chain, new[] { "D:1 -> B" });
            Assert.Equal(new[] { "A0 B0 C0 D0" }, generator.Out<Combination>(0).Select(Text));

            // A rule without "->" is rejected as a whole: one error quoting it, and no
            // combinations.
            Host.Solve(generator, modules, compat, new[] { "A:1 B" });
            Assert.Equal(new[] { "Неправильный формат правила: 'A:1 B'." }, generator.Errors());
            Assert.Empty(generator.Out(0));
        }

        [Fact]
        public void CombinationGeneratorAllGivesTheFullProductAndRejectsAModuleWithoutVariants()
        {
            var all = Host.Solve(new CombinationGeneratorAllComponent(), new List<ModuleEntry> { Module("A", 0, 1), Module("B", 0, 1, 2) });
            // With no compatibility input every option of every module is combined: 2 × 3 = 6
            // results, with the last module changing fastest.
            Assert.Equal(new[] { "A0 B0", "A0 B1", "A0 B2", "A1 B0", "A1 B1", "A1 B2" }, all.Out<Combination>(0).Select(Text));

            // A module with no options is an error here too, rather than yielding an empty
            // product.
            Host.Solve(all, new List<ModuleEntry> { Module("A", 0), Module("B") });
            Assert.Equal(new[] { "Module 'B' has no variants specified." }, all.Errors());
        }

        [Fact]
        public void CombinationProductTakesOneCombinationFromEachBranch()
        {
            var product = new CombinationProductComponent();
            // Groups go in as persistent data, one tree branch per group, and ComputeData runs the
            // solve directly.
            var groups = product.Params.Input[0].PersistentData;
            groups.Append(Combo(("A", 0, 0)), new GH_Path(0));
            groups.Append(Combo(("A", 1, 0)), new GH_Path(0));
            groups.Append(Combo(("B", 0, 0), ("C", 2, 0)), new GH_Path(1));
            product.ComputeData();
            // One combination is taken from each branch, and their pairs are joined in branch
            // order: 2 choices in {0} × 1 in {1} give A0 B0 C2 and A1 B0 C2.
            Assert.Equal(new[] { "A0 B0 C2", "A1 B0 C2" }, product.Out<Combination>(0).Select(Text));

            groups.Append(Combo(("c", 1, 0)), new GH_Path(2));
            product.ComputeData();
            // The third branch reuses module C in lower case; the groups are numbered from 1, so
            // branches {1} and {2} show as #2 and #3.
            Assert.Equal(new[] { "Модули C встречаются в группах #2 и #3." }, product.Errors());
        }

        [Fact]
        public void CombinationSorterWiredToTheGeneratorPutsTheClosestCombinationFirst()
        {
            var modules = new[]
            {
                new ModuleEntry("A", new List<ModuleOption> { Option(0, "W", 0), Option(1, "W", 5) }),
                new ModuleEntry("B", new List<ModuleOption> { Option(0, "W", 0), Option(1, "W", 5) })
            };
            // The generator yields two combinations: A0 B0 with a W sum of 0, and A1 B1 with a W
            // sum of 10.
            var generator = Host.Solve(new CombinationGeneratorComponent(), modules, new[] { Compat("A", "B", (0, 0), (1, 1)), Compat("B", "A", (0, 0), (1, 1)) });
            var sorter = new CombinationSorterComponent();
            // The sorter reads the generator's output, so null is passed for its first input
            // below.
            sorter.Params.Input[0].AddSource(generator.Params.Output[0]);

            // Target "W:10:2" has value 10 and weight 2. A1 B1 scores 0, and A0 B0 scores 20 (2 ×
            // |0 − 10|), so it is placed second; "H:" has no value and adds nothing to either
            // score.
            Host.Solve(sorter, null, new[] { "W:10:2", "H:" });
            Assert.Equal(new[] { "A1 B1", "A0 B0" }, sorter.Out<Combination>(0).Select(Text));
            Assert.Equal(new[] { 0, 20 }, sorter.Out<int>(1));
        }

        [Fact]
        public void CombinationSorterTargetRules()
        {
            var combos = new[] { Combo(("A", 0, 7)), Combo(("A", 1, 10)) };

            // "W:" has no value and the second line is blank, so no target is usable: each score
            // is 0, input order is kept, and exactly one warning is raised.
            var sorter = Host.Solve(new CombinationSorterComponent(), combos, new[] { "W:", "" });
            Assert.Equal(new[] { "A0", "A1" }, sorter.Out<Combination>(0).Select(Text));
            Assert.Equal(new[] { 0, 0 }, sorter.Out<int>(1));
            Assert.Single(sorter.Warnings());

            // A non-numeric value is an error, not a skipped target.
            Host.Solve(sorter, combos, new[] { "W:ten" });
            Assert.Equal(new[] { "Invalid target format: 'W:ten'. Expected 'name:value[:weight]'." }, sorter.Errors());
        }

        [Fact]
        public void ChainByCmbWiredToDeconstructCombChainFlagsEachLinkByCompatibility()
        {
            // The chain holds A0, B1, C0 and wraps from C back to A.
            var chain = Host.Solve(new ChainByCMBComponent(), Combo(("A", 0, 0), ("B", 1, 0), ("C", 0, 0)));
            var deconstruct = new DeconstructCombChainComponent();
            deconstruct.Params.Input[0].AddSource(chain.Params.Output[0]);

            // Only A0–B1 is allowed, through the lower-case a–b entry. B1–C0 fails because B–C
            // lists only (0, 0), and C–A has no entry at all.
            Host.Solve(deconstruct, null, new[] { Compat("a", "b", (0, 1)), Compat("B", "C", (0, 0)) });

            Assert.Equal(new[] { "A", "B", "C" }, deconstruct.Out<string>(0));
            Assert.Equal(new[] { 0, 1, 0 }, deconstruct.Out<int>(1));
            // Outputs 2 and 3 give each link's next module and option, and the last link wraps to
            // A0.
            Assert.Equal(new[] { "B", "C", "A" }, deconstruct.Out<string>(2));
            Assert.Equal(new[] { 1, 0, 0 }, deconstruct.Out<int>(3));
            Assert.Equal(new[] { true, false, false }, deconstruct.Out<bool>(4));
        }

        [Fact]
        public void DeconstructCombinationSumsEachParameter()
        {
            var combination = new Combination(new List<ModOptPair>
            {
                new ModOptPair("A", new ModuleOption(0, new Dictionary<string, int> { ["W"] = 5, ["H"] = 1 })),
                new ModOptPair("B", new ModuleOption(2, new Dictionary<string, int> { ["w"] = 7 }))
            });

            // Keys W and w are summed as one, keeping the first spelling: W = 5 + 7 = 12 and H =
            // 1, listed in order of first appearance.
            var deconstruct = Host.Solve(new DeconstructCombinationComponent(), combination);

            Assert.Equal(new[] { "W", "H" }, deconstruct.Out<string>(0));
            Assert.Equal(new[] { 12, 1 }, deconstruct.Out<int>(1));
        }

        [Fact]
        public void FilterCompatSeqKeepsTheLinksOfTheClosedSequence()
        {
            // The entries carry no option pairs; only module names and their direction matter
            // here.
            var entries = new[] { Compat("A", "B"), Compat("B", "A"), Compat("b", "c"), Compat("C", "A"), Compat("A", "C") };

            var filter = Host.Solve(new CompatibilitySequenceFilterComponent(), entries, new[] { "A", "B", "C" });

            // For the sequence A, B, C the links A→B, B→C and the closing C→A are kept, matched
            // ignoring case but respecting direction, so B-A and A-C are dropped. Kept entries
            // keep their own spelling.
            Assert.Equal(new[] { "A-B", "b-c", "C-A" }, filter.Out<CompatibilityEntry>(0).Select(e => $"{e.Module1}-{e.Module2}"));
        }

        [Fact]
        public void GetModuleOptionFindsTheModuleIgnoringCaseOrGivesMinusOne()
        {
            var combination = Combo(("A", 1, 0), ("B", 2, 0));

            // The lower-case name still finds B and returns its option index 2.
            Assert.Equal(new[] { 2 }, Host.Solve(new GetModuleOptionComponent(), "b", combination).Out<int>(0));

            // A name missing from the combination gives -1 and a warning, not an error.
            var missing = Host.Solve(new GetModuleOptionComponent(), "Z", combination);
            Assert.Equal(new[] { -1 }, missing.Out<int>(0));
            Assert.Equal(new[] { "Модуль 'Z' не найден в комбинации." }, missing.Warnings());
        }

        [Fact]
        public void CombinationFromListsPairsNamesWithOptionsAndDropsNegativeOnes()
        {
            // Option -1 leaves module B out of the combination instead of failing.
            var fromLists = Host.Solve(new CombinationFromListsComponent(), new[] { "A", "B", "C" }, new[] { 1, -1, 0 });
            Assert.Equal(new[] { "A1 C0" }, fromLists.Out<Combination>(0).Select(Text));

            // Two names with one option is an error quoting both list lengths.
            Host.Solve(fromLists, new[] { "A", "B" }, new[] { 1 });
            Assert.Equal(new[] { "Длины списков не совпадают: Modules=2, Options=1" }, fromLists.Errors());
        }

        /// <summary>
        /// A block definition whose user data may hold a JSON object under the key Params.
        /// </summary>
        private static ModelInstanceDefinition Block(string name, string json = null) =>
            new ModelInstanceDefinition(name, json == null ? new Dictionary<string, string>() : new Dictionary<string, string> { ["Params"] = json });

        /// <summary>
        /// The tests read the names as PC_Module_&lt;type&gt;-&lt;module&gt;-&lt;option&gt;: the
        /// middle number indexes the module-name list, and the last becomes the option index. The
        /// set also holds a block with an empty H, one without Params, one whose W is a JSON
        /// number, a block with another name pattern, and a plain string.
        /// </summary>
        private static readonly object[] Blocks =
        {
            Block("PC_Module_1-0-1", "{\"W\":\"7\",\"H\":\"\"}"), Block("PC_Module_1-0-0", "{\"W\":\"5\"}"),
            Block("PC_Module_1-1-0"), Block("PC_Module_2-1-3", "{\"W\":5}"), Block("Wall_1-0-0"), "not a block"
        };

        [Fact]
        public void ModuleByBlocksTakesTypeOneBlocksPerModuleName()
        {
            // Only type-1 blocks are used. 1-0-0 and 1-0-1 give Left options 0 and 1, and 1-1-0
            // gives Right option 0. 2-1-3 and Wall_1-0-0 are skipped without a message, while the
            // string raises the one warning.
            var byBlocks = Host.Solve(new ModuleByBlocksComponent(), Blocks, new[] { "Left", "Right" });

            var entries = byBlocks.Out<ModuleEntry>(0);
            Assert.Equal(new[] { "Left 0 1", "Right 0" }, entries.Select(e => e.Name + " " + string.Join(" ", e.Options.Select(o => o.Index))));
            // Options come out in index order, and the lower-case key w finds the W values 5 and 7
            // read from the JSON strings.
            Assert.Equal(new[] { 5, 7 }, entries[0].Options.Select(o => o.Params["w"]));
            Assert.Equal(new[] { "Пропущен не-ModelInstanceDefinition: String" }, byBlocks.Warnings());
        }

        [Fact]
        public void ModuleByAllBlocksTakesEveryTypeAndReportsBadParamsAndIndices()
        {
            // With every type taken, 2-1-3 adds option 3 to Right. 3-2-0 points at a third module
            // name that isn't in the list, which is an error.
            var byAll = Host.Solve(new ModuleByAllBlocksComponent(), Blocks.Concat(new[] { Block("PC_Module_3-2-0") }), new[] { "Left", "Right" });

            var entries = byAll.Out<ModuleEntry>(0);
            Assert.Equal(new[] { "Left 0 1", "Right 0 3" }, entries.Select(e => e.Name + " " + string.Join(" ", e.Options.Select(o => o.Index))));
            // Its numeric W fails to parse, which leaves Params empty and raises a warning, but
            // the option is still kept.
            Assert.Empty(entries[1].Options[1].Params);
            Assert.Contains(byAll.Warnings(), w => w.StartsWith("Не удалось распарсить JSON Params в 'PC_Module_2-1-3'"));
            Assert.Equal(new[] { "Неверный индекс модуля в 'PC_Module_3-2-0'" }, byAll.Errors());
        }
    }
}
