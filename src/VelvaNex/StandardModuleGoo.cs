/*
 * Wraps a StandardModule template as plain Grasshopper data that converts to and from its text
 * label. Write and Read both work through the label alone. Read hands the stored text to CastFrom,
 * so saved files and text inputs are parsed by the same StandardModule.TryParse.
 */
using GH_IO.Serialization;
using Grasshopper.Kernel.Types;
using JalviRex.VelvaNex;

namespace JalviRex.VelvaNex
{
    public class StandardModuleGoo : GH_Goo<StandardModule>
    {
        public StandardModuleGoo() : this((StandardModule)null) { }

        public StandardModuleGoo(StandardModule module)
        {
            Value = module ?? new StandardModule();
        }

        /// <summary>
        /// Chains to the main constructor with a duplicate, so a null source ends up as an empty
        /// StandardModule.
        /// </summary>
        public StandardModuleGoo(StandardModuleGoo other) :
            this(other?.Value?.Duplicate()) { }

        public override IGH_Goo Duplicate() => new StandardModuleGoo(this);

        public override bool IsValid => Value != null && Value.IsValid;
        public override string IsValidWhyNot => Value == null ? "Нет данных" : Value.IsValidWhyNot;
        public override string TypeName => "LordeVia";
        public override string TypeDescription => "Шаблон Модуля: квадрат и 4 Типовые панели";

        public override string ToString()
        {
            return Value == null ? "Null StandardЬModule" : Value.Label;
        }
        public override object ScriptVariable() => Value;
        #region --- casting & I/O ---
        public override bool CastFrom(object source)
        {
            if (source is StandardModule module)
            {
                Value = module.Duplicate();
                return true;
            }

            // Text may arrive wrapped as GH_String or as a plain string. Blank text is not parsed
            // and falls through to the base class.
            string moduleLabelString = null;

            if (source is GH_String ghString)
                moduleLabelString = ghString.Value;

            else if (source is string str)
                moduleLabelString = str;

            if (!string.IsNullOrWhiteSpace(moduleLabelString))
            {
                if (StandardModule.TryParse(moduleLabelString, out var parsedModule))
                {
                    Value = parsedModule;
                    return true;
                }
            }

            return base.CastFrom(source);
        }

        /// <summary>
        /// A null value casts to an empty label. The StandardModule target receives the held
        /// instance itself, and any other type fails without consulting the base class.
        /// </summary>
        public override bool CastTo<Q>(ref Q target)
        {
            if (typeof(Q) == typeof(string))
            {
                target = (Q)(object)(Value?.Label ?? string.Empty);
                return true;
            }
            if (typeof(Q) == typeof(GH_String))
            {
                target = (Q)(object)new GH_String(Value?.Label ?? string.Empty);
                return true;
            }
            else if (typeof(Q) == typeof(StandardModule))
            {
                target = (Q)(object)Value;
                return true;
            }
            return false;
        }

        public override bool Write(GH_IWriter writer)
        {
            writer.SetString("ModuleLabel", Value?.Label ?? string.Empty);
            return true;
        }

        public override bool Read(GH_IReader reader)
        {
            string label = string.Empty;
            // A missing key returns false. A present label is accepted only if CastFrom can parse
            // it.
            if (reader.TryGetString("ModuleLabel", ref label))
            {                
                return CastFrom(label);
            }
            return false;
        }
        #endregion
    }
}
