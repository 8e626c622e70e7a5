/*
 * Shares one well from one company to another, by their ids.
 */
namespace SelveVia.Dto {
    public class WellShareDTO {
        public int FromCompanyId { get; set; }
        public int ToCompanyId { get; set; }
        public int WellId { get; set; }
    }
}
