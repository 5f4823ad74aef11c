using System.Collections.Generic;
using System.Linq;
using JalviRex.CombinationGenerator.Components.Combination;
using JalviRex.CombinationGenerator.Domain;
using Xunit;

namespace JalviRex.Tests
{
    public class CombinationTests
    {
        internal static ModuleOption Option(int index, string param = "W", int value = 0) =>
            new ModuleOption(index, new Dictionary<string, int> { [param] = value });

        internal static ModuleEntry Module(string name, params int[] options) =>
            new ModuleEntry(name, options.Select(o => Option(o)).ToList());

        internal static CompatibilityEntry Compat(string a, string b, params (int A, int B)[] pairs) =>
            new CompatibilityEntry(a, b, pairs.Select(p => (Option(p.A), Option(p.B))).ToList());

        internal static string Text(Combination c) => string.Join(" ", c.Pairs.Select(p => $"{p.ModuleName}{p.Option.Index}"));

        [Fact]
        public void CombinationGeneratorOutputsExactlyTheClosedChainsTheCompatibilityAllows()
        {
            var modules = new[] { Module("A", 0, 1), Module("B", 0, 1), Module("C", 0) };
            var compat = new[] { Compat("A", "B", (0, 0), (1, 1)), Compat("B", "C", (0, 0), (1, 0)), Compat("C", "A", (0, 0), (0, 1)) };

            var generator = Host.Solve(new CombinationGeneratorComponent(), modules, compat);

            Assert.Equal(new[] { "A0 B0 C0", "A1 B1 C0" }, generator.Out<Combination>(0).Select(Text));
            Assert.Empty(generator.Errors());
        }

        [Fact]
        public void CombinationGeneratorRejectsADuplicateModuleName()
        {
            var generator = Host.Solve(new CombinationGeneratorComponent(),
                new[] { Module("A", 0), Module("a", 0) }, new[] { Compat("A", "a", (0, 0)) });

            Assert.Contains("Duplicate module name: 'a'.", generator.Errors());
            Assert.Empty(generator.Out(0));
        }
    }
}
