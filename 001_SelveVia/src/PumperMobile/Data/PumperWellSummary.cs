/*
 * Plain holder for a well's name, field and company, each defaulting to empty.
 */
namespace PumperMobile.Data
{
    public class PumperWellSummary
    {
        public string WellName = "";
        public string Field = "";
        public string Company = "";
    }
}
