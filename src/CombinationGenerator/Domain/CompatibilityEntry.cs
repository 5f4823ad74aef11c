/*
 * Holds which option pairs are allowed between two modules. The first tuple item belongs to
 * Module1 and the second to Module2, and the JSON attributes map the properties to lowercase
 * names.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace JalviRex.CombinationGenerator.Domain
{
    public class CompatibilityEntry
    {
        [JsonPropertyName("module1")]
        public string Module1 { get; set; }

        [JsonPropertyName("module2")]
        public string Module2 { get; set; }

        // pairs — это список кортежей (ModuleOption, ModuleOption),
        // где первый элемент — вариант из Module1, второй — вариант из Module2
        [JsonPropertyName("pairs")]
        public List<(ModuleOption A, ModuleOption B)> Pairs { get; set; }
            = new List<(ModuleOption A, ModuleOption B)>();
            
        public CompatibilityEntry() { }
        /// <summary>
        /// The list passed in is stored as given, replacing the default empty list.
        /// </summary>
        public CompatibilityEntry(string m1, string m2, List<(ModuleOption A, ModuleOption B)> pairs)
        {
            Module1 = m1;
            Module2 = m2;
            Pairs   = pairs;
        }
    }
}
