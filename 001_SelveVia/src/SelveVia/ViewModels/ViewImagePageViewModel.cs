/*
 * Shows one ticket image together with its sent flag and the time it was taken. SetFrom copies
 * these from the image model, converting the UTC capture time to local time. The display string
 * reformats that local time, and the view model adds no validation rules.
 */
using System;
using SelveVia.Models;


namespace SelveVia.ViewModels
{
    public class ViewImagePageViewModel : ViewModel
    {
        public TicketImageModel TicketImage { get; set; }
        public bool CanDeleteImage { get; set; }


        public Boolean IsSent
        {
            get { return Get<Boolean>(); }
            set { Set(value); }
        }

        public DateTime LocalPictureTime
        {
            get { return Get<DateTime>(); }
            set { Set(value); }
        }

        [DependsOn(nameof(LocalPictureTime))]
        public string LocalPictureTimeDisplay
        {
            get 
            {
                // Month-first date with a 12-hour clock and an AM/PM designator, for example the
                // form 03/07/... 03:05 PM.
                return LocalPictureTime.ToString("MM/dd/yyyy hh:mm tt");
            }
        }

        public void SetFrom(TicketImageModel imageModel)
        {
            TicketImage = imageModel;

            IsSent = imageModel.IsSent;
            LocalPictureTime = imageModel.TimeTakenUtc.ToLocalTime();
        }

        protected override void AddValidationRules()
        {
        }
    }
}
