/*
 * Describes a panel template by three whole-number dimensions and converts it to and from a text
 * label. GetLabel writes "PNL_{Size}.{EdgeHeightA}:{EdgeHeightB}" and TryParse reads that form
 * back. TryParse accepts the result only if it passes IsValid.
 */
using Rhino.Geometry;
using System;

namespace JalviRex.VelvaNex
{
    public class StandardPanel
    {
        /// <summary>
        /// Длина панели вдоль оси X.
        /// </summary>
        public ushort Size { get; set; }

        /// <summary>
        /// Высота ребра A панели. /// </summary>
        public ushort EdgeHeightA { get; set; }

        /// <summary>
        /// Высота ребра B панели. /// </summary>
        public ushort EdgeHeightB { get; set; }

        public string Label => GetLabel();

        public bool IsValid
        {
            get
            {                
                // Valid ranges are Size 1–5000 and each edge height 1–1000. Zero is the only low
                // value to reject, since ushort cannot be negative.
                return
                    Size > 0 && Size <= 5000 &&
                    EdgeHeightA > 0 && EdgeHeightA <= 1000 &&
                    EdgeHeightB > 0 && EdgeHeightB <= 1000;
            }
        }

        public string IsValidWhyNot
        {
            get
            {
                // Reports only the first failing rule, checked in the order Size, A, B. For
                // example, Size 0 with EdgeHeightA 2000 mentions only Size.
                if (IsValid) return string.Empty;

                if (Size == 0 || Size > 5000) return "Size должен быть в диапазоне 1–5000 мм.";
                if (EdgeHeightA == 0 || EdgeHeightA > 1000) return "EdgeHeightA должен быть в диапазоне 1–1000 мм.";
                if (EdgeHeightB == 0 || EdgeHeightB > 1000) return "EdgeHeightB должен быть в диапазоне 1–1000 мм.";

                return "Неизвестное нарушение валидности.";
            }
        }


        public StandardPanel() { }

        public StandardPanel(ushort size, ushort edgeHeightA, ushort edgeHeightB)
        {
            Size = size;
            EdgeHeightA = edgeHeightA;
            EdgeHeightB = edgeHeightB;
        }

        public string GetLabel()
        {
            // Example: Size 950 with edge heights 450 and 480 gives "PNL_950.450:480".
            return $"PNL_{Size}.{EdgeHeightA}:{EdgeHeightB}";
        }

        public StandardPanel Duplicate()
        {
            // Returns a new instance carrying the same three values.
            return new StandardPanel()
            {
                Size = this.Size,
                EdgeHeightA = this.EdgeHeightA,
                EdgeHeightB = this.EdgeHeightB
            };
        }

        /// <summary>
        /// Строка вида "PNL_950.450:480" -> распарсить на отдельные
        /// числа и создать панель
        /// </summary>
        public static bool TryParse(string text, out StandardPanel? panel)
        {
            panel = null;
            if (string.IsNullOrWhiteSpace(text)) return false;

            // Проверяем, что строка начинается с "PNL_"
            if (!text.StartsWith("PNL_", StringComparison.OrdinalIgnoreCase)) return false;

            // Убираем префикс
            string numPart = text.Substring("PNL_".Length);

            // Числа разделены точкой и двоеточием.
            // Например "950.450:480" => [ "950", "450", "480" ]
            string[] pieces = numPart.Split(new[] { '.', ':' }, StringSplitOptions.None);
            // '.' and ':' are treated alike, so "PNL_950:450.480" also parses. Empty pieces, as in
            // "PNL_950..480", pass this count but fail the number parse below.
            if (pieces.Length != 3) return false;

            // Теперь нам нужно распарсить каждое число в ushort
            if (ushort.TryParse(pieces[0], out ushort size)
                && ushort.TryParse(pieces[1], out ushort edgeA)
                && ushort.TryParse(pieces[2], out ushort edgeB))
            {
                // Проверяем валидность
                var newPanel = new StandardPanel(size, edgeA, edgeB);
                // Numbers that parse but fall outside the IsValid ranges are rejected, leaving
                // panel null. Examples are "PNL_0.450:480" and "PNL_950.450:2000". Values above
                // 65535 already fail the ushort parse.
                if (newPanel.IsValid)
                {
                    panel = newPanel;
                    return true;
                }
            }

            return false;
        }
    }
}
