/*
 * Wraps a CombinationChain so Grasshopper can pass it between components, cast it to and from the
 * raw chain type, and save it in a document. Saving writes only the chain's pairs, as JSON under
 * the key "chain". Loading deserializes that list and constructs a new chain from it, so the chain
 * is rebuilt from its pairs alone.
 */
using Grasshopper.Kernel.Types;
using GH_IO.Serialization;
using JalviRex.CombinationGenerator.Domain;
using System.Collections.Generic;
using System.Text.Json;

namespace JalviRex.CombinationGenerator.Goo
{
    public class CombinationChainGoo : GH_Goo<CombinationChain>
    {
        public CombinationChainGoo() : this(null)
        {
        }

        public CombinationChainGoo(CombinationChain chain)
        {
            Value = chain;
        }

        /// <summary>
        /// A null chain or a chain with no pairs is invalid, so the parameterless constructor
        /// produces an invalid goo.
        /// </summary>
        public override bool IsValid => Value != null && Value.Pairs.Count > 0;
        public override string TypeName => "CombinationChain";
        public override string TypeDescription => "Chain of module-variant connections";

        /// <summary>
        /// The copy shares the same CombinationChain instance; the chain itself is not cloned.
        /// </summary>
        public override IGH_Goo Duplicate() => new CombinationChainGoo(Value);

        public override string ToString() => Value?.ToString() ?? "Null CombinationChain";

        public override bool CastFrom(object source)
        {
            if (source is CombinationChain c)
            {
                Value = c;
                return true;
            }
            return false;
        }

        public override bool CastTo<Q>(ref Q target)
        {
            if (typeof(Q).IsAssignableFrom(typeof(CombinationChain)))
            {
                // The double cast through object lets the generic Q accept the chain; a null Value
                // is handed out as null and still reports success.
                target = (Q)(object)Value;
                return true;
            }
            return false;
        }

        /// <summary>
        /// The pairs are stored as JSON; Read rebuilds the chain, and so its connections, from them.
        /// </summary>
        public override bool Write(GH_IWriter writer)
        {
            writer.SetString("chain", JsonSerializer.Serialize(Value?.Pairs));
            return true;
        }

        public override bool Read(GH_IReader reader)
        {
            // A null Value is written as the JSON "null", which reads back as null and leaves the
            // goo empty.
            var pairs = JsonSerializer.Deserialize<List<ModOptPair>>(reader.GetString("chain"));
            Value = pairs == null ? null : new CombinationChain(pairs);
            return true;
        }
    }
}
