/*
 * A material: description, UN number, whether it is liquid petroleum gas or may go on expense
 * tickets, ordering, active flag.
 */
namespace SelveVia.DTOs
{
    public class MaterialDTO
    {
        public int MaterialId { get; set; }

        public string MaterialDesc { get; set; }

        public string UnNumber { get; set; }

        public bool IsLiquidPetroleumGas { get; set; }

        public bool CanBeHauledOnExpenseTicket { get; set; }

        public int Ordering { get; set; }

        public bool IsActive { get; set; }
    }
}
