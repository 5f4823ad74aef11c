/*
 * Pairs a module name with its chosen ModuleOption. ToString prints the name and option index, for
 * example "A:2", which is the same format Combination.ToString joins together.
 */
using System.Text.Json.Serialization;

namespace JalviRex.CombinationGenerator.Domain
{
    public class ModOptPair
    {
        [JsonPropertyName("module")]
        public string       ModuleName { get; set; }

        [JsonPropertyName("option")]
        public ModuleOption Option       { get; set; }
        
        public ModOptPair() { }
        public ModOptPair(string module, ModuleOption option)
        {
            ModuleName = module;
            Option     = option;
        }

        public override string ToString() => $"{ModuleName}:{Option}";
    }
}
