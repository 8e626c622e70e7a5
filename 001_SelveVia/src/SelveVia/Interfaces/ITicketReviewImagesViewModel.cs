/*
 * Public contract for review images that separates edit and view permission, with a main section
 * flag, a loading indicator, an observable image collection and the add-button image.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using SelveVia.Models;
using Xamarin.Forms;

namespace SelveVia.Interfaces
{
    public interface ITicketReviewImagesViewModel : INotifyPropertyChanged
    {
        bool CanEditTicketReviewImages { get; }

        bool CanViewTicketReviewImages { get; }

        bool ShowMainReviewTicketImageUi { get; }

        bool IsActivityIndicatorVisible { get; }

        ObservableCollection<TicketImageModel> TicketReviewImages { get; }

        ImageSource AddReviewImageButtonImage { get; }
    }
}
