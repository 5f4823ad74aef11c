using System.Collections.Generic;

namespace JalviRex.CombinationGenerator.Domain
{
    /// <summary>
    /// Промежуточное представление одной пары модулей «Module1»/«Module2»
    /// с данными из Google Sheets:
    /// ‒ заголовки модулей
    /// ‒ пары «вариант-модуля 1» → «вариант-модуля 2»
    /// </summary>
    public class ModulePairData
    {
        /// <summary>
        /// Имена модулей: [0] – «Module1», [1] – «Module2».
        /// </summary>
        public string[] Modules { get; set; }

        /// <summary>
        /// Список всех валидных совпадений.
        /// Каждый элемент – массив целых: [0] = вариант модуля 1;
        /// [1] = вариант модуля 2.
        /// </summary>
        public List<int[]> Pairs { get; set; }
    }
}
