namespace JalviRex.CombinationGenerator.Domain
{
    /// <summary>
    /// A directed link between two module/variant choices; the references are stored without
    /// copying.
    /// </summary>
    public class VariantConnection
    {
        /// <summary>
        /// Из какого (модуля, варианта).
        /// </summary>
        public ModOptPair From { get; }

        /// <summary>
        /// В какой (модуль, вариант).
        /// </summary>
        public ModOptPair To { get; }

        public VariantConnection(ModOptPair from, ModOptPair to)
        {
            From = from;
            To   = to;
        }

        public override string ToString() => $"{From} → {To}";
    }
}
