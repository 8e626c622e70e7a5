/*
 * Holds a trailer number with one validation rule. When IsTrailerNumberRequired is set, a null or
 * empty number fails with the required message; otherwise any number longer than 25 characters
 * fails with the too-long message. The rule returns null on success and the message on failure,
 * and SetFrom loads the number from a ticket.
 */
using SelveVia.ErrorHandling;
using SelveVia.Managers;
using SelveVia.Models;

namespace SelveVia.ViewModels
{
    public class TrailerNumberViewModel : ViewModel
    {
        public string TrailerNumber
        {
            get
            {
                return Get<string>();
            }

            set
            {
                Set(value);
            }
        }

        public bool IsTrailerNumberRequired { get; set; }

        public TrailerNumberViewModel()
        {
            AddValidationRules();
        }

        protected override void AddValidationRules()
        {
            AddRule<string>(nameof(TrailerNumber), (value) =>
            {
                var response = GeneralResponse.SuccessfulResponse;

                // Reads the property rather than the value argument; e.g. required with "" fails
                // here and the length check is then skipped.
                if (IsTrailerNumberRequired && string.IsNullOrEmpty(TrailerNumber))
                {
                    response.Message = Strings.Get("T_TrailerNumberRequired_TruckAndTrailerNumber");
                    response.Succeeded = false;
                }

                if (response.Succeeded)
                {
                    if (TrailerNumber != null && TrailerNumber.Length > 25)
                    {
                        response.Message = Strings.Format("T_TrailerNumberTooLong_TruckAndTrailerNumber", 25);
                        response.Succeeded = false;
                    }
                }

                return (response.Succeeded == true ? null : response.Message);
            });
        }

        public void SetFrom(TicketBase currentTicket)
        {
            TrailerNumber = currentTicket.TrailerNumber;
        }
    }
}
