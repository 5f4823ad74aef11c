/*
 * Describes one module by its name and its list of available options. The lowercase JSON names are
 * the ones ModuleEntryGoo relies on when it serializes entries.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace JalviRex.CombinationGenerator.Domain
{
    /// <summary>
    /// Описывает модуль с его возможными вариантами.
    /// </summary>
    public class ModuleEntry
    {
        [JsonPropertyName("module")]
        public string Name { get; set; }

        [JsonPropertyName("options")]
        public List<ModuleOption> Options { get; set; }

        /// <summary>
        /// Unlike the two-argument constructor, this one leaves Options null until it is set.
        /// </summary>
        public ModuleEntry() { }
        public ModuleEntry(string name, List<ModuleOption> options)
        {
            Name = name;
            Options = options ?? new List<ModuleOption>();
        }
    }
}
