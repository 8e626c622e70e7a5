/*
 * Carries the request log rows for a list page and adds no validation rules.
 */
using System.Collections.Generic;

namespace SelveVia.ViewModels
{
    public class ViewRequestLogsViewModel : ViewModel
    {
        public IEnumerable<RequestLogListVm> RequestLogVMs { get; set; }

        protected override void AddValidationRules()
        {
        }
    }
}
