/*
 * Wraps ModuleEntry so it can travel through Grasshopper wires, be cast to and from JSON strings,
 * and be stored in a Grasshopper document. Text casting and Write/Read persistence both go through
 * System.Text.Json, using the lowercase property names declared on ModuleEntry. ToString builds a
 * one-line summary of the name, the option indices and a parameter-count tag.
 */
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using JalviRex.CombinationGenerator.Domain;
using System.Text.Json;
using GH_IO.Serialization;

namespace JalviRex.CombinationGenerator.Goo
{
    /// <summary>
    /// Grasshopper-обёртка для ModuleEntry.
    /// </summary>
    public class ModuleEntryGoo : GH_Goo<ModuleEntry>
    {
        public ModuleEntryGoo()
        {
            // The default value has an empty name, which IsValid reports as invalid until a real
            // entry is assigned.
            Value = new ModuleEntry(string.Empty, new List<ModuleOption>());
        }

        public ModuleEntryGoo(ModuleEntry entry)
        {
            Value = entry ?? new ModuleEntry(string.Empty, new List<ModuleOption>());
        }

        // Copy-конструктор: передаём other приводя к типу GH_Goo<ModuleEntry>
        public ModuleEntryGoo(ModuleEntryGoo other) : base(other)
        {
        }

        public override IGH_Goo Duplicate() => new ModuleEntryGoo(this);

        /// <summary>
        /// Validity here depends only on the name being non-blank.
        /// </summary>
        public override bool IsValid =>
            Value != null && !string.IsNullOrWhiteSpace(Value.Name);

        public override string IsValidWhyNot
        {
            get
            {
                if (Value == null) return "ModuleEntry is null.";
                if (string.IsNullOrWhiteSpace(Value.Name)) return "ModuleEntry.Name is empty.";
                // The checks run in order, and the first reason found is returned; an empty string
                // means none applies.
                if (Value.Options == null || Value.Options.Count == 0) return "No options specified.";
                return string.Empty;
            }
        }

        public override string TypeName => "ModuleEntry";
        public override string TypeDescription => "Module name and its integer variant options.";

        public override string ToString()
        {
            // Получаем список опшнов (ModuleOption)
            List<ModuleOption> opts = Value.Options ?? new List<ModuleOption>();

            // Формируем строку вариантов: "v0 v1 v2 …"
            string optsText = opts.Any()
                ? string.Join(" ", opts.Select(o => o.ToString()))
                : "";

            // Определяем «P» (если все варианты имеют одни и те же ключи) или «EP» (пустой/некорректный параметр).
            string paramCountText;
            if (!opts.Any())
            {
                paramCountText = "EP";
            }
            else
            {
                // Берём ключи Params первого варианта в качестве "эталона"
                var referenceKeys = new HashSet<string>(opts[0].Params.Keys);

                // Проверяем, что у всех остальных вариантов набор ключей полностью совпадает с эталоном
                bool allSameKeys = opts.All(o =>
                    new HashSet<string>(o.Params.Keys).SetEquals(referenceKeys));

                // The count is shown only when every option has the same key set. Options with
                // keys {h, w} and {h, w} give 2P, while {h, w} and {h} give EP.
                if (!allSameKeys)
                {
                    paramCountText = "EP";
                }
                else
                {
                    // Дополнительно проверим, что все значения отдельных параметров валидны (0..999 включительно)
                    bool allParamValuesOk = opts
                        .SelectMany(o => o.Params.Values)
                        .All(v => v >= 0 && v < 1000);

                    // Any value outside 0 to 999 also forces EP. For example, a single option with
                    // {h: 1000} prints EP instead of 1P.
                    paramCountText = allParamValuesOk
                        ? $"{referenceKeys.Count}P"
                        : "EP";
                }
            }

            // For name A with options 0 and 1 sharing two keys, the result is "ME] A [0 1] 2P".
            return $"ME] {Value.Name} [{optsText}] {paramCountText}";        
        }

        public override bool CastFrom(object source)
        {
            if (source is ModuleEntry entry)
            {
                // The options list is copied into a new list, so adding or removing options on the
                // source entry later does not change this goo. The ModuleOption objects themselves
                // are shared.
                Value = new ModuleEntry(entry.Name, new List<ModuleOption>(entry.Options));
                return true;
            }
            if (source is string str)
            {
                try
                {
                    // A string is treated as ModuleEntry JSON. Parse errors are swallowed, and the
                    // cast reports failure by returning false.
                    var parsed = JsonSerializer.Deserialize<ModuleEntry>(str);
                    if (parsed != null)
                    {
                        Value = parsed;
                        return true;
                    }
                }
                catch { }
            }
            return false;
        }

        public override bool CastTo<Q>(ref Q target)
        {
            if (typeof(Q).IsAssignableFrom(typeof(ModuleEntry)))
            {
                // The stored ModuleEntry is handed out directly, so changes made through the
                // target also show in this goo.
                target = (Q)(object)Value;
                return true;
            }
            if (typeof(Q).IsAssignableFrom(typeof(string)))
            {
                target = (Q)(object)JsonSerializer.Serialize(Value);
                return true;
            }
            return false;
        }

        // Сериализация/десериализация Grasshopper
        public override bool Write(GH_IWriter writer)
        {
            // Используем JsonSerializer
            try
            {
                string json = JsonSerializer.Serialize(Value);
                // The JSON is stored under the key "ModuleEntry", which Read looks up.
                writer.SetString("ModuleEntry", json);
            }
            catch
            {
                return false;
            }
            return true;
        }

        public override bool Read(GH_IReader reader)
        {
            string json = reader.GetString("ModuleEntry");
            // A null or empty stored string leaves the current value unchanged and still counts as
            // a successful read.
            if (!string.IsNullOrEmpty(json))
            {
                try
                {
                    var entry = JsonSerializer.Deserialize<ModuleEntry>(json);
                    if (entry != null) Value = entry;
                }
                catch
                {
                    return false;
                }
            }
            return true;
        }
    }
}
