using Rhino.Geometry;
using JalviRex.VelvaNex;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace JalviRex.VelvaNex
{
    /// <summary>
    /// Template for a module: which standard panel, by label, sits at each position, with what
    /// rotation, and the gap width.
    /// </summary>
    public class StandardModule
    {
        /// <summary>
        /// Ширина щели (целые числа)
        /// </summary>
        public ushort Gap { get; set; }

        /// <summary>
        /// Позиция панели в модуле (Bottom-Left, Top-Right и т.д.) + ID панели + Поворот панели
        /// </summary>
        public Dictionary<PnlPosition, (string Id, ushort Rotation)> StandardPanels { get; set; } = new Dictionary<PnlPosition, (string, ushort)>();

        public string Label => GetLabel();

        /// <summary>
        /// Parts follow the enum declaration order, not insertion order, so equal modules give
        /// equal labels and the output can be read back by TryParse.
        /// </summary>
        public string GetLabel()
        {
            var panelParts = Enum
                .GetValues(typeof(PnlPosition))
                .Cast<PnlPosition>()
                .Where(pos => StandardPanels.ContainsKey(pos))
                .Select(pos =>
                {
                    var (id, rot) = StandardPanels[pos];
                    return $"{pos}:{id}-{rot}";
                })
                .ToList();

            panelParts.Add($"G{Gap}");

            return string.Join("_", panelParts);
        }

        public bool IsValid
        {
            get
            {
                return true;
            }
        }

        public string IsValidWhyNot
        {
            get
            {
                return string.Empty;
            }
        }

        public StandardModule()
        {
        }

        public StandardModule(
            StandardPanel[] standardPanels,
            ushort[] indices,
            ushort[] rotations,
            ushort gap)
        {
            {
                // The inner block enforces exactly four panels and maps them to positions in the
                // order BL, BR, TL, TR.
                if (indices.Length != 4) { throw new Exception("Должно быть 4 индекса"); }
                if (rotations.Length != 4) { throw new Exception("Должно быть 4 поворота"); }

                Gap = gap;

                var positionList = new List<PnlPosition>
                {
                    PnlPosition.BottomLeft, PnlPosition.BottomRight,
                    PnlPosition.TopLeft, PnlPosition.TopRight
                };

                // Each index selects a panel in standardPanels; an index out of range throws.
                StandardPanels = indices
                    .Select((panelIdx, i) => new
                    {
                        Key = positionList[i],
                        Value = (standardPanels[panelIdx].Label, rotations[i])
                    })
                    .ToDictionary(x => x.Key, x => x.Value);
            }
        }

        /// <summary>
        /// Copies the dictionary, so later changes to the caller's dictionary do not reach this
        /// module.
        /// </summary>
        public StandardModule(
            Dictionary<PnlPosition, (string, ushort)> standardPanels,
            ushort gap)
        {
            StandardPanels = new Dictionary<PnlPosition, (string, ushort)>(standardPanels);
            Gap = gap;
        }

        public StandardModule Duplicate()
        {
            return new StandardModule(this.StandardPanels, this.Gap);
        }

        /// <summary>
        /// Пытаемся распарсить строку вида:
        ///   "BottomLeft:XXX-90_BottomRight:YYY-0_TopLeft:ZZZ-180_TopRight:WWW-270_G120"
        /// 
        /// Возвращаем true, если всё прошло успешно и module содержит корректные данные.
        /// Иначе — false.
        /// </summary>
        public static bool TryParse(string text, out StandardModule? module)
        {
            module = null;
            if (string.IsNullOrWhiteSpace(text)) return false;

            // Разбиваем по '_' перед позицией ("TopLeft:") или щелью ("G120"): '_' внутри
            // метки панели ("PNL_500.10:10") частью не разделяет.
            var parts = Regex.Split(text, @"_(?=[A-Za-z]+:|[Gg]\d+(?:_|$))").Where(p => p.Length > 0).ToArray();

            var dict = new Dictionary<PnlPosition, (string Id, ushort Rotation)>();
            ushort gapValue = 0;

            foreach (var part in parts)
            {
                // Каждая часть может быть:
                // "BottomLeft:XXX-90" или "G120" и т.д.

                if (part.StartsWith("G", StringComparison.OrdinalIgnoreCase))
                {
                    // Это часть с Gap
                    // Убираем первый символ ('G') и пытаемся распарсить число
                    // Важно! Этот код подразумевает, что Gap может идти в любом месте строки,
                    // т.к. мы обрабатываем всё разложенное по '_'.
                    if (!ushort.TryParse(part.Substring(1), NumberStyles.Integer,
                            CultureInfo.InvariantCulture, out gapValue))
                    {
                        // Не смогли распарсить число
                        return false;
                    }
                }
                else
                {
                    // Это часть вида "BottomLeft:PANEL_ID-90" или "TopRight:XYZ-0"
                    // Нужно сначала пройти по полям до ':' => позиция
                    // Затем всё, что после, => ID + ushort
                    var colonSplit = part.Split(new[] { ':' }, 2);
                    if (colonSplit.Length != 2) return false;

                    // Проверяем позицию
                    if (!Enum.TryParse<PnlPosition>(colonSplit[0], true, out var pos))
                        return false;

                    // Теперь вторая часть, например "XXX-90"
                    // Разбиваем её по последнему '-' на (ID-строка, ushort)
                    var subParts = Regex.Split(colonSplit[1], @"-(?=[^-]*$)");
                    if (subParts.Length != 2) return false;

                    string panelId = subParts[0];
                    if (!ushort.TryParse(subParts[1], NumberStyles.Integer,
                            CultureInfo.InvariantCulture, out ushort rotValue))
                    {
                        return false;
                    }

                    // Записываем в словарь
                    dict[pos] = (panelId, rotValue);
                }
            }

            // Если не нашли ни одной корректной части – считаем, что парсинг провален
            if (dict.Count == 0) return false;

            // Создаём модуль
            module = new StandardModule
            {
                StandardPanels = dict,
                Gap = gapValue
            };
            return true;
        }
    }
}
