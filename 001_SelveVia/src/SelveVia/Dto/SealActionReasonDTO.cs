/*
 * Pairs a seal action id with its description text.
 */
namespace SelveVia.Dto
{
    public class SealActionReasonDTO
    {
        public string SealActionDesc { get; set; }

        public int SealActionID { get; set; }
    }
}
