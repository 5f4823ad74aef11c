/*
 * Grasshopper wrapper that carries a StandardPanel between components and across casts and file
 * saves. The constructors replace null with a default StandardPanel, so Value is set from the
 * start. The copy constructor, Duplicate, CastTo and CastFrom for a panel all use
 * StandardPanel.Duplicate, so the goo and its source do not share an instance. Write stores the
 * size and the two edge heights as Int32 values, and Read rebuilds a panel from them.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using System.Diagnostics.CodeAnalysis;

namespace JalviRex.VelvaNex
{
    /// <summary>
    /// Wrapper-класс для Grasshopper, хранящий экземпляр StandardPanel.
    /// </summary>
    public class StandardPanelGoo : GH_Goo<StandardPanel>
    {
        public StandardPanelGoo()
            : this((StandardPanel)null)
        { }

        public StandardPanelGoo(StandardPanel panel)
        {
            // Replacing null here is why the parameterless constructor still produces a usable,
            // default panel.
            Value = panel ?? new StandardPanel();
        }

        /// <summary>
        /// Конструктор-копия.
        /// </summary>
        public StandardPanelGoo(StandardPanelGoo other)
            : this(other?.Value?.Duplicate())
        {
        }

        /// <inheritdoc/>
        public override IGH_Goo Duplicate()
        {
            // This goes through the copy constructor, so the new goo holds a duplicated panel, or
            // a default one if this goo's Value is null.
            return new StandardPanelGoo(this);
        }

        /// <inheritdoc/>
        public override bool IsValid
        {
            get
            {
                // The null checks here guard against Value being set to null after construction.
                if (Value == null)
                    return false;
                return Value.IsValid;
            }
        }

        /// <inheritdoc/>
        public override string IsValidWhyNot
        {
            get
            {
                if (Value == null)
                    return "Нет данных";
                return Value.IsValidWhyNot;
            }
        }

        /// <inheritdoc/>
        public override string TypeName => "VLPnlType";

        /// <inheritdoc/>
        public override string TypeDescription
            => "Шаблон панели: квадрат со сторонами Size и двумя краевыми высотами";

        public override string ToString()
        {
            // The text comes from GetLabel; its format is the same one TryParse reads in CastFrom.
            if (Value == null)
                return "Null StandardPanel";

            // Формат: "Size:<S>, A:<mm>, B:<mm>"
            return Value.GetLabel();
        }

        public override object ScriptVariable()
        {
            // This returns the stored instance itself, so a script that changes it also changes
            // this goo.
            return Value;
        }

        /// <summary>
        /// Приведение из строки или самого StandardPanel.
        /// Формат строки: "Size:<S>, A:<int>, B:<int>"
        /// Например: "Size:1000, A:10, B:20"
        /// </summary>
        public override bool CastFrom(object source)
        {
            // 1) Если уже StandardPanel
            if (source is StandardPanel sp)
            {
                // The panel is duplicated, so later changes to the source do not reach this goo.
                Value = sp.Duplicate();
                return true;
            }

            // 2) Если строка в формате "Size:1000, A:10, B:20"
            if (source is string s
                && StandardPanel.TryParse(s, out var parsed))
            {
                // A successfully parsed panel is stored directly; a string that does not parse
                // falls through to the base cast.
                Value = parsed;
                return true;
            }

            return base.CastFrom(source);
        }

        /// <summary>
        /// Преобразование из StandardPanelGoo в строку или в StandardPanel.
        /// </summary>
        public override bool CastTo<TT>(ref TT target)
        {
            // В строку в формате "Size:<S>, A:<mm>, B:<mm>"
            if (typeof(TT) == typeof(string))
            {
                // Both casts read Value without a null check and rely on the constructors having
                // set it.
                target = (TT)(object)Value.GetLabel();
                return true;
            }
            // В StandardPanel
            if (typeof(TT) == typeof(StandardPanel))
            {
                target = (TT)(object)Value.Duplicate();
                return true;
            }
            return base.CastTo(ref target);
        }

        /// <summary>
        /// Сериализация.
        /// </summary>
        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            // Only these three fields are written, so any other state of the panel is not kept
            // across save and load.
            writer.SetInt32("Size", Value.Size);
            writer.SetInt32("EdgeHeightA", Value.EdgeHeightA);
            writer.SetInt32("EdgeHeightB", Value.EdgeHeightB);
            return true;
        }

        /// <summary>
        /// Десериализация.
        /// </summary>
        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            // The stored Int32 values are cast back to ushort; values written from ushort fields
            // come back unchanged.
            var sp = new StandardPanel
            {
                Size = (ushort)reader.GetInt32("Size"),
                EdgeHeightA = (ushort)reader.GetInt32("EdgeHeightA"),
                EdgeHeightB = (ushort)reader.GetInt32("EdgeHeightB")
            };
            Value = sp;
            return true;
        }
    }
}
