/*
 * Wraps a Combination for Grasshopper and keeps Value non-null on every constructor path by
 * falling back to a combination with an empty pair list. The pair list is the exchange format.
 * CastTo to string and Write produce it as JSON, and CastFrom from a string and Read parse it back
 * into a new Combination. Validity requires at least one pair, so the empty fallback counts as
 * invalid rather than null.
 */
using System;
using Grasshopper.Kernel.Types;
using JalviRex.CombinationGenerator.Domain;
using System.Text.Json;
using GH_IO.Serialization;
using Grasshopper.Kernel.Special;
using System.Collections.Generic;

namespace JalviRex.CombinationGenerator.Goo
{
    public class CombinationGoo : GH_Goo<Combination>
    {
        public CombinationGoo()
        {
            Value = new Combination(new List<ModOptPair>());
        }

        public CombinationGoo(Combination combo)
        {
            Value = combo ?? new Combination(new List<ModOptPair>());
        }

        public CombinationGoo(CombinationGoo other)
        {
            // Builds a new Combination from the other goo's pairs, so Duplicate never shares the
            // Combination object with the source.
            if (other?.Value != null)
                Value = new Combination(other.Value.Pairs);
            else
                Value = new Combination(new List<ModOptPair>());
        }

        public override bool IsValid =>
            Value != null && Value.Pairs is not null && Value.Pairs.Count > 0;

        public override string IsValidWhyNot
        {
            get
            {
                if (Value == null) return "Combination is null.";
                if (Value.Pairs is null || Value.Pairs.Count == 0) return "No pairs in Combination.";
                // An empty string signals that the goo is valid.
                return string.Empty;
            }
        }

        public override string TypeName => "Combination";
        public override string TypeDescription => "Комбинация модулей и их вариантов";

        public override IGH_Goo Duplicate()
            => new CombinationGoo(this);

        public override string ToString()
        {
            return IsValid ? Value.ToString() : "Combination (invalid)";
        }

        public override bool CastFrom(object source)
        {
            if (source is Combination combo)
            {
                Value = combo;
                return true;
            }

            if (source is string s)
            {
                try
                {
                    // Any parse exception is swallowed and falls through to the later checks,
                    // which reject a string, so bad text just makes the cast fail.
                    var pairs = JsonSerializer.Deserialize<List<ModOptPair>>(s);
                    if (pairs != null)
                    {
                        Value = new Combination(pairs);
                        return true;
                    }
                }
                catch { }

            }

            // Casting from another CombinationGoo rebuilds the Combination instead of sharing it.
            if (source is CombinationGoo cg && cg.Value != null)
            {
                Value = new Combination(cg.Value.Pairs);
                return true;
            }

            return false;
        }

        public override bool CastTo<Q>(ref Q target)
        {
            if (typeof(Q).IsAssignableFrom(typeof(Combination)))
            {
                // Combination and any base type or interface it implements are accepted; the same
                // instance is returned.
                target = (Q)(object)Value;
                return true;
            }

            if (typeof(Q).IsAssignableFrom(typeof(string)))
            {
                // Requesting a string yields the pairs as JSON, the same form that CastFrom and
                // Read accept.
                target = (Q)(object)JsonSerializer.Serialize(Value.Pairs);
                return true;
            }

            return false;
        }


        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            try
            {
                var json = JsonSerializer.Serialize(Value.Pairs);
                writer.SetString("pairsJson", json);
            }
            catch (Exception ex)
            {
                // A serialization error is stored as an "ERROR:" marker string instead of failing
                // the save, and Write still reports success.
                writer.SetString("pairsJson", $"ERROR: {ex.Message}");
            }
            return true;
        }

        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            var json = reader.GetString("pairsJson");
            // A null or empty string, or an error marker, skips parsing and resets Value to an
            // empty combination with a false result.
            if (!string.IsNullOrEmpty(json) && !json.StartsWith("ERROR:"))
            {
                try
                {
                    // A JSON "null" becomes an empty list, so Value stays non-null.
                    var pairs = JsonSerializer.Deserialize<List<ModOptPair>>(json) ?? new List<ModOptPair>();
                    Value = new Combination(pairs);
                    return true;
                }
                catch { }
            }

            Value = new Combination(new System.Collections.Generic.List<ModOptPair>());
            return false;
        }
    }
}
