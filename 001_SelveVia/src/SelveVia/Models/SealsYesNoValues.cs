namespace SelveVia.Models
{
    /// <summary>
    /// Model used to transfer the sealed states of seals during end of day
    /// and ending seals
    /// </summary>
    public class SealsYesNoValues
    {
        /// <summary>
        /// Each flag is nullable, so null means unanswered, as distinct from a yes or a no.
        /// </summary>
        public bool? IsProductionValveSealRequired { get; set; }
        public bool? IsProductionValveSealOpen { get; set; }
        public bool? IsEqualizingOverflowSealRequired { get; set; }
        public bool? IsEqualizingOverflowValveSealedOpen { get; set; }
        public bool? IsDrainValveSealRequired { get; set; }
        public bool? IsRecycleValveSealRequired { get; set; }
        public bool? IsRecycleValveSealedOpen { get; set; }
    }
}
