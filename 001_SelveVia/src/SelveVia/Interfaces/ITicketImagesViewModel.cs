/*
 * Internal view model contract for ticket image UI, visible only inside this assembly: edit
 * permission, flags that show the main and delivery image sections, a loading indicator,
 * observable collections of images and of delivery tickets that hold images, and the add-image
 * button image.
 */
using SelveVia.Models;
using System.Collections.ObjectModel;
using SelveVia.Models.Interfaces;
using System.ComponentModel;
using Xamarin.Forms;

namespace SelveVia.Interfaces
{
    internal interface ITicketImagesViewModel : INotifyPropertyChanged
    {
        bool CanEditCurrentTicketImages { get; }

        bool ShowMainTicketImageUi { get; }

        bool ShowDeliveryTicketImageUi { get; }

        bool IsActivityIndicatorVisible { get; }

        ObservableCollection<TicketImageModel> TicketImages { get; }

        ObservableCollection<IImageContainingTicket> DeliveryTickets { get; }

        ImageSource AddImageButtonImage { get; }
    }
}
