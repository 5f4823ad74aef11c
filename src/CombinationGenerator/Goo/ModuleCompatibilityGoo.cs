/*
 * Carries the whole compatibility table, a list of CompatibilityEntry, between Grasshopper
 * components. Every method here reads and writes the Entries property, so copies, casts and
 * validity all go through it. CastFrom on a string, Write and Read all use JSON with shared
 * options that include fields, so the tuple pairs inside each entry round-trip. Write stores an
 * "ERROR:" marker instead of failing.
 */
using Grasshopper.Kernel.Types;
using GH_IO.Serialization;
using JalviRex.CombinationGenerator.Domain;
using System.Collections.Generic;
using System.Text.Json;

namespace JalviRex.CombinationGenerator.Goo
{
    public class ModuleCompatibilityGoo : GH_Goo<List<CompatibilityEntry>>
    {
        /// <summary>
        /// Starts as an empty list, so a new goo is invalid but not null.
        /// </summary>
        public List<CompatibilityEntry> Entries { get; set; } = new List<CompatibilityEntry>();

        // Entry pairs are value tuples, whose Item1 and Item2 are fields.
        private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { IncludeFields = true };

        public ModuleCompatibilityGoo() { }
        public ModuleCompatibilityGoo(ModuleCompatibilityGoo other)
        {
            // The copy gets its own list but shares the CompatibilityEntry objects; if the other
            // goo is null or has no list, the empty default stays.
            if (other?.Entries != null)
                Entries = new List<CompatibilityEntry>(other.Entries);
        }

        public override bool IsValid => Entries != null && Entries.Count > 0;
        public override string IsValidWhyNot => IsValid ? "" : "No compatibility data.";
        public override string TypeName => "ModuleCompatibility";
        public override string TypeDescription => "Compatibility between adjacent modules";

        public override IGH_Goo Duplicate() => new ModuleCompatibilityGoo(this);

        public override string ToString()
        {
            if (!IsValid) return "ModuleCompatibility (empty)";
            return $"{Entries.Count} entries";
        }


        public override bool CastFrom(object source)
        {
            if (source is string s)
            {
                try
                {
                    // Malformed JSON is swallowed and the string cast fails; a JSON "null" also
                    // ends in failure, because a string is not a ModuleCompatibilityGoo.
                    var list = JsonSerializer.Deserialize<List<CompatibilityEntry>>(s, JsonOptions);
                    if (list != null)
                    {
                        Entries = list;
                        return true;
                    }
                }
                catch { }

            }

            if (source is ModuleCompatibilityGoo mcg)
            {
                // Takes a new list over the other goo's entries, the same way the copy constructor
                // does.
                Entries = new List<CompatibilityEntry>(mcg.Entries);
                return true;
            }
            return false;
        }
        public override bool CastTo<Q>(ref Q target)
        {
            if (typeof(Q).IsAssignableFrom(typeof(List<CompatibilityEntry>)))
            {
                // The live Entries list is handed out, so changes the receiver makes show up in
                // this goo.
                target = (Q)(object)Entries;
                return true;
            }
            return false;
        }

        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            try
            {
                var json = JsonSerializer.Serialize(Entries, JsonOptions);
                writer.SetString("compatJson", json);
            }
            catch (System.Exception ex)
            {
                // Write reports success even when serialization throws; the marker text is what
                // gets stored.
                writer.SetString("compatJson", $"ERROR: {ex.Message}");
            }
            return true;
        }

        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            var json = reader.GetString("compatJson");
            // A null or empty string leaves Entries as they were and returns true. An "ERROR:"
            // marker gets no special handling here: it fails to parse, so Entries are emptied and
            // false is returned.
            if (!string.IsNullOrEmpty(json))
            {
                try
                {
                    Entries = JsonSerializer.Deserialize<List<CompatibilityEntry>>(json, JsonOptions)
                            ?? new List<CompatibilityEntry>();
                }
                catch
                {
                    Entries = new List<CompatibilityEntry>();
                    return false;
                }
            }
            return true;
        }
    }
}
