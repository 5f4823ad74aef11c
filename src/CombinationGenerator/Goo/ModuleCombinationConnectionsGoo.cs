/*
 * Wraps a list of VariantConnection for Grasshopper, with Connections as a second name for Value.
 * The constructors that take a list keep Value non-null, and an empty list counts as invalid. The
 * list is saved as JSON under "connectionsJson" and read back whole. Casts fail in both
 * directions, so the data moves only between parameters of this exact type.
 */
using Grasshopper.Kernel.Types;
using GH_IO.Serialization;
using JalviRex.CombinationGenerator.Domain;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace JalviRex.CombinationGenerator.Goo
{
    public class ModuleCombinationConnectionsGoo : GH_Goo<List<VariantConnection>>
    {
        public List<VariantConnection> Connections
        {
            get => Value;
            set => Value = value;
        }

        public ModuleCombinationConnectionsGoo()
        {
            Value = new List<VariantConnection>();
        }

        public ModuleCombinationConnectionsGoo(List<VariantConnection> list)
        {
            Value = list ?? new List<VariantConnection>();
        }

        /// <summary>
        /// Hands the other goo to the GH_Goo base copy constructor instead of copying the list
        /// here.
        /// </summary>
        public ModuleCombinationConnectionsGoo(ModuleCombinationConnectionsGoo other)
          : base(other)
        { }

        public override bool IsValid => Value != null && Value.Count > 0;
        public override string IsValidWhyNot => IsValid ? string.Empty : "Нет ни одной связи.";

        public override string TypeName => "ModuleCombinationConnectionsData";
        public override string TypeDescription => "Связи вариантов между соседними модулями";

        /// <summary>
        /// The list is copied, but the VariantConnection items are shared with the original.
        /// </summary>
        public override IGH_Goo Duplicate() =>
            new ModuleCombinationConnectionsGoo(new List<VariantConnection>(Value));

        /// <summary>
        /// Each item appears through its own ToString, and an empty list prints as an empty string.
        /// </summary>
        public override string ToString() =>
            string.Join(", ", Value);

        // не будем заморачиваться с кастом из текста
        public override bool CastFrom(object source) => false;
        public override bool CastTo<Q>(ref Q target) => false;

        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            writer.SetString("connectionsJson", JsonSerializer.Serialize(Value));
            return true;
        }

        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            var json = reader.GetString("connectionsJson");
            try
            {
                // A JSON "null" becomes an empty list. Any exception, including the one the
                // deserializer throws for a null string, empties the list and returns false.
                Value = JsonSerializer.Deserialize<List<VariantConnection>>(json)
                        ?? new List<VariantConnection>();
                return true;
            }
            catch
            {
                Value = new List<VariantConnection>();
                return false;
            }

        }
    }
}
