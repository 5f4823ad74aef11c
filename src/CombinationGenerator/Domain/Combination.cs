using System;
using System.Linq;
using System.Collections.Generic;

namespace JalviRex.CombinationGenerator.Domain
{
    /// <summary>
    /// An ordered set of module/option choices; order matters to CombinationChain, which links
    /// neighbours.
    /// </summary>
    public class Combination
    {
        /// <summary>
        /// Упорядоченный список пар «имя модуля — выбранная опция»
        /// </summary>
        public List<ModOptPair> Pairs { get; }

        /// <summary>
        /// Конструктор, просто сохраняет переданный список.
        /// </summary>
        public Combination(List<ModOptPair> pairs)
        {
            if (pairs == null)
                throw new ArgumentNullException(nameof(pairs));
            // The list is stored by reference, so later changes by the caller show up in this
            // combination.
            Pairs = pairs;
        }

        public override string ToString()
        {
            if (Pairs == null || Pairs.Count == 0)
                return "Combination (empty)";
            var items = new List<string>();
            foreach (var p in Pairs)
            {
                items.Add($"{p.ModuleName}:{p.Option}");
            }
            return string.Join(", ", items);
        }

        /// <summary>
        /// Пересчитывает сумму каждого параметра по всем выбранным ModuleOption.
        /// </summary>
        /// <returns>
        /// Словарь «имя параметра» → «общая сумма этого параметра по комбинации».
        /// </returns>
        public Dictionary<string, int> CalculateParameterTotals()
        {
            // Инициализируем пустой словарь для хранения сумм параметров по всей комбинации.
            var totals = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);

            // Проходим по каждой из ModOptPair, находящихся в данной комбинации
            foreach (var pair in Pairs)
            {
                var option = pair.Option;
                // Pairs with no option or no Params add nothing; options built with null params
                // get an empty dictionary and are also no-ops.
                if (option?.Params == null)
                {
                    // Если нет опций (например, Option == null) или у выбранной опции нет параметров,
                    // пропускаем итерацию.
                    continue;
                }

                // Для каждого параметра текущей опции добавляем его значение в общий словарь totals.
                foreach (var paramKvp in option.Params)
                {
                    string paramName = paramKvp.Key;
                    int    paramValue = paramKvp.Value;

                    // Если уже есть такой параметр в словаре, суммируем;
                    if (totals.TryGetValue(paramName, out int existing))
                        totals[paramName] = existing + paramValue;
                    else
                        totals[paramName] = paramValue;
                }
            }

            // Возвращаем общий словарь всех параметров по всей комбинации
            return totals;
        }
    }
}
