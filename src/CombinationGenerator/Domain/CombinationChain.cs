using System.Collections.Generic;

namespace JalviRex.CombinationGenerator.Domain
{
    /// <summary>
    /// Pairs with every pair linked to the next, the last wrapping back to the first.
    /// </summary>
    public class CombinationChain
    {
        /// <summary>
        /// Последовательность выбранных модуль–вариант.
        /// </summary>
        public IReadOnlyList<ModOptPair> Pairs { get; }

        /// <summary>
        /// Цепочка переходов между вариантами.
        /// </summary>
        public IReadOnlyList<VariantConnection> Connections { get; }

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="pairs">Список модуль–вариант в нужном порядке.</param>
        public CombinationChain(IList<ModOptPair> pairs)
        {
            // Сохраняем сами пары
            Pairs = new List<ModOptPair>(pairs).AsReadOnly();

            // Строим цепочку соединений
            var connList = new List<VariantConnection>();
            int count = Pairs.Count;
            for (int i = 0; i < count; i++)
            {
                var fromPair = Pairs[i];
                // The modulo closes the loop: pairs A,B,C give A→B, B→C, C→A. One pair gives a
                // self-link A→A; an empty list gives no connections.
                var toPair   = Pairs[(i + 1) % count]; // циклическое замыкание
                connList.Add(new VariantConnection(fromPair, toPair));
            }
            Connections = connList.AsReadOnly();
        }

        public override string ToString() =>
            $"CombinationChain: {Pairs.Count} pairs, {Connections.Count} connections";
    }
}
