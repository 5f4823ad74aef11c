/*
 * Immutable record of one parsed target: a name, an integer target value and a weight that
 * defaults to 1.
 */
using Grasshopper.Kernel;
using JalviRex.CombinationGenerator.Goo;

namespace JalviRex.CombinationGenerator.Utils
{
    public class TargetSpec
    {
        public string Name { get; }
        public int Value { get; }
        public int Weight { get; }
        public TargetSpec(string name, int value, int weight = 1)
        {
            Name = name; Value = value; Weight = weight;
        }
    }
}
