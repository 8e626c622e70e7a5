/*
 * Defines trucker app models: tickets created on the device, the queue of items waiting to be
 * sent, login data not tied to one user, truck and company info, user records and print settings.
 * Most classes are property bags whose lists start empty, so new instances can be iterated at
 * once. The behaviour sits in a few methods. They walk water tickets together with their children,
 * run each ticket's post-load step, count and locate items in the unsent queue, and reformat a
 * multi-line company address for display.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Xml.Serialization;

using Newtonsoft.Json;

using PumperMobile.Models;

using SelveVia.Dto;
using SelveVia.Enums;
using SelveVia.Models;
using SelveVia.Models.Enums;
using SelveVia.Models.Interfaces;
using SelveVia.Remote;

using Xamarin.Forms;

namespace SelveVia.Models {
    public class TruckerUserCreatedDataBase : ISerializableModel {
        public List<IxleRiaModel> IxleRias = new List<IxleRiaModel>();
        public List<MeteredTicket> MeteredTickets = new List<MeteredTicket>();
        public List<WaterTicketModel> WaterTickets { get; set; } = new List<WaterTicketModel>();

        public SyncRecordForDocumentsCorrections LastDocumentUpdateSyncRecord = new SyncRecordForDocumentsCorrections();
        public List<WebServiceRequestLog> RequestLogs = new List<WebServiceRequestLog>();

        /// <summary>
        /// This is a lazy iterator that yields each top-level water ticket followed by its direct
        /// Children, one level deep only. A parent with children A and B gives parent, A, B before
        /// the next parent. Nothing runs until the result is enumerated, and adding to WaterTickets
        /// during enumeration throws InvalidOperationException from the List enumerator.
        /// </summary>
        public IEnumerable<WaterTicketModel> GetAllWaterTicketsRecursively() {
            foreach ( var possibleParentWaterTicket in this.WaterTickets ) {
                yield return possibleParentWaterTicket;

                foreach ( var childWaterTicket in possibleParentWaterTicket.Children ) {
                    yield return childWaterTicket;
                }
            }
        }

        /// <summary>
        /// Calls PerformPostLoadLogic on each top-level ticket in the three lists; water tickets
        /// reachable only through Children are not called from this loop.
        /// </summary>
        public void PerformPostLoadLogic() {
            foreach ( var ixleRia in IxleRias ) {
                ixleRia.PerformPostLoadLogic();
            }

            foreach ( var meteredTicket in MeteredTickets ) {
                meteredTicket.PerformPostLoadLogic();
            }

            foreach ( var waterTicket in WaterTickets ) {
                waterTicket.PerformPostLoadLogic();
            }
        }
    }

    public class UnsentData {
        public List<IxleRiaModel> IxleRias { get; set; } = new List<IxleRiaModel>();
        public List<MeteredTicket> MeteredTickets { get; set; } = new List<MeteredTicket>();

        /// <summary>
        /// Recomputed on every read. The two lists are viewed as TicketBase and merged with Union,
        /// which drops a ticket that appears twice under the default equality comparer. The result
        /// is sorted by SaveTime ascending, and OrderBy keeps the list order for equal times.
        /// </summary>
        public IOrderedEnumerable<TicketBase> AllUnsentTickets => this.IxleRias.AsEnumerable<TicketBase>().Union( this.MeteredTickets ).OrderBy( t => t.SaveTime );

        public List<IImageContainingTicket> SentTicketsWithUnsentImages { get; set; } = new List<IImageContainingTicket>();
        public List<PumperAppIxleRia> ReviewedIxleRias { get; set; } = new List<PumperAppIxleRia>();
        public List<PumperAppMeteredTicket> ReviewedMeteredTickets { get; set; } = new List<PumperAppMeteredTicket>();
        public List<PumperAppWaterTicket> ReviewedWaterTickets { get; set; } = new List<PumperAppWaterTicket>();
        public List<DeliveryComment> DeliveryComments { get; set; } = new List<DeliveryComment>();
        public List<DeliveryTicketModel> DeliveryTickets { get; set; } = new List<DeliveryTicketModel>();
        public List<PaperTicketNumberModel> PaperTicketNumbers { get; set; } = new List<PaperTicketNumberModel>();
        public List<AdditionalFreightChargesModel> AddFrtCharges { get; set; } = new List<AdditionalFreightChargesModel>();

        public List<WaterTicketModel> WaterTickets { get; set; } = new List<WaterTicketModel>();
        public List<WaterDeliveryTicket> WaterDeliveryTickets { get; set; } = new List<WaterDeliveryTicket>();

        public List<LoadRequestModel> LoadRequests { get; set; } = new List<LoadRequestModel>();

        public List<ManualSealEventModel> ManualSealEvents { get; set; } = new List<ManualSealEventModel>();

        public List<TicketImageModel> UnsentImages { get; set; } = new List<TicketImageModel>();

        /// <summary>
        /// Adds up the count of each queued list. For images it counts only the unsent images of
        /// SentTicketsWithUnsentImages; UnsentImages is not included. Example: 2 IxleRias, 1
        /// delivery comment and one sent ticket with 3 images, of which 1 is sent, give 2 + 1 + 2 =
        /// 5.
        /// </summary>
        public int TotalItemsToSend {
            get {
                var total = 0;

                total += this.IxleRias.Count;
                total += this.MeteredTickets.Count;

                total += this.SentTicketsWithUnsentImages.SelectMany( item => item.AssociatedImages ).Where( item=>! item.IsSent).Count();
                total += this.DeliveryComments.Count;
                total += this.DeliveryTickets.Count;
                total += this.PaperTicketNumbers.Count;
                total += this.AddFrtCharges.Count;

                total += this.WaterTickets.Count;
                total += this.WaterDeliveryTickets.Count;

                total += this.ReviewedIxleRias.Count;
                total += this.ReviewedMeteredTickets.Count;
                total += this.ReviewedWaterTickets.Count;

                total += this.LoadRequests.Count;
                total += this.ManualSealEvents.Count;

                return total;
            }
        }

        /// <summary>
        /// Returns the queued ticket whose child list contains the given ticket, or null if none
        /// does. Only IxleRia and MeteredTicket are searched; any other TicketType throws
        /// NotImplementedException. A null ticket throws NullReferenceException when its TicketType
        /// is read.
        /// </summary>
        public TicketBase GetUnsentParentTicketFor( TicketBase ticket ) {
            TicketBase parentTicket = null;

            switch ( ticket.TicketType ) {
                case TicketType.IxleRia: {
                        parentTicket = this.IxleRias.FirstOrDefault( candidate => candidate.ChildIxleRias.Contains( ticket ) );
                        break;
                    }
                case TicketType.MeteredTicket: {
                        parentTicket = this.MeteredTickets.FirstOrDefault( candidate => candidate.ChildMeteredTickets.Contains( ticket ) );
                        break;
                    }
                default: {
                        throw new NotImplementedException( "Cannot get parent ticket for ticket of type: " + ticket.TicketType );
                    }
            }

            return parentTicket;
        }

        /// <summary>
        /// Searches only the direct Children of queued water tickets and returns null when none
        /// contains the given ticket.
        /// </summary>
        public WaterTicketModel GetUnsentParentTicketFor( WaterTicketModel waterTicket ) {
            return this.WaterTickets.FirstOrDefault( item => item.Children.Contains( waterTicket ) );
        }

        /// <summary>
        /// Uses the same filter as the image term in TotalItemsToSend, but evaluates lazily, so an
        /// image marked sent before enumeration is left out.
        /// </summary>
        public IEnumerable<TicketImageModel> GetUnsentImages() {
            return this.SentTicketsWithUnsentImages.SelectMany( item => item.AssociatedImages ).Where( item => !item.IsSent );
        }

    }

    public abstract class TruckerUserAgnosticData : UserAgnosticData {
        public DeviceCompany DeviceCompany { get; set; }
        
        /// <summary>
        /// This alias reads and writes LastLoggedInUserKey. JsonIgnore stops Json.NET from writing
        /// the same value a second time under the old name.
        /// </summary>
        [JsonIgnore]
        [Obsolete( "Use LastLoggedInUserKey" )]
        public string LastLoggedInUserName { get => LastLoggedInUserKey; set => LastLoggedInUserKey = value; }

        public string LastLoggedInUserKey { get; set; }
        public DateTime? LastCompanyUserListSyncUtc { get; set; }

        public List<PinLoginUserBase> Users { get; set; } = new List<PinLoginUserBase>();
        /// <summary>
        /// Excluded from both JSON and XML serialization, so only Users is stored; each subclass
        /// provides the getter.
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public abstract ICollection<PinLoginUserBase> PinLoginUsers { get; }
    }

    public class TruckInfoModel {
        public string CompanyAddress { get; set; }
        public string CompanyName { get; set; }
        public string CompanyPhoneNumber { get; set; }
        public string EmergencyNumber { get; set; }
        /// <summary>
        /// Joins the last three lines of the address into one line. Example: for "12 Oak
        /// Rd\nSpringfield\nIL\n62701" the breaks are found at 24, 21 and 9. The cut pieces
        /// "\nSpringfield", "\nIL" and "\n62701" are joined as "Springfield, IL 62701" once the
        /// breaks are removed. The method returns "12 Oak Rd\nSpringfield, IL 62701\n" followed by
        /// the phone number.
        /// </summary>
        public string GetFormattedCompanyAddress() {
            if ( !string.IsNullOrEmpty( CompanyAddress ) ) {
                try {
                    var address = CompanyAddress;
                    var otherStuff = string.Empty;
                    var lastLineBreak = CompanyAddress.LastIndexOf( "\n" );
                    var secondLastLineBreak = CompanyAddress.LastIndexOf( "\n", lastLineBreak - 1 );
                    var thirdLastLineBreak = CompanyAddress.LastIndexOf( "\n", secondLastLineBreak - 1 );
                    var substring1 = address.Substring( thirdLastLineBreak, secondLastLineBreak - thirdLastLineBreak );
                    var substring2 = address.Substring( secondLastLineBreak, lastLineBreak - secondLastLineBreak );
                    var substring3 = address.Substring( lastLineBreak, address.Length - lastLineBreak );
                    address = address.Substring( 0, thirdLastLineBreak );
                    otherStuff = substring1 + ", " + substring2 + " " + substring3;
                    otherStuff = otherStuff.Replace( "\n", "" );
                    return address + "\n" + otherStuff + "\n" + CompanyPhoneNumber;
                } catch ( Exception ) {

                }
            }
            // Reached for null, empty or unparsable addresses; a null address or phone number
            // concatenates as an empty string.
            return CompanyAddress + "\n" + CompanyPhoneNumber;
        }
    }

    public class TruckModel {
        public int TruckId { get; set; }
        public string TruckNumber { get; set; }
        public int? MeterId { get; set; }

        /// <summary>
        /// The display text is the truck number alone, which is null when TruckNumber is unset.
        /// </summary>
        public override string ToString() {
            return this.TruckNumber;
        }
    }

    public class UserAgnosticData {
        public List<string> ReservedTicketNumbers { get; set; } = new List<string>();
        public string LastReservedTicketNumberDeviceId { get; set; }
    }

    public class UserBase {
        public string ApiKey { get; set; }
        public int CompanyId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string PIN { get; set; }
        public int UserServerId { get; set; }
        public ServerUserRole UserRole { get; set; }
        public ServerRequestedStartupAction RequestedStartupAction { get; set; }
        public DateTime? LastPinEntryTimeUtc { get; set; }

        public override string ToString() {
            return this.FirstName + " " + this.LastName;
        }
    }

    public class UserDownload {
        public int UserId { get; set; }
        public int CompanyId { get; set; }
        public ServerUserRole Role { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        /// <summary>
        /// Same text as ToString; the single space is present even when one of the names is null or
        /// empty.
        /// </summary>
        public string FullName { get => FirstName + " " + LastName; }

        public override string ToString() {
            return this.FirstName + " " + this.LastName;
        }
    }

    public class UserSpecificSettingsModelBase {
        public string DefaultBluetoothAddress { get; set; }
        public decimal PaperSize { get; set; } = 3m;
        public int PrintFontSize { get; set; } = 16;
        /// <summary>
        /// Starts empty, so a lookup for a device address that was never paired finds no entry.
        /// </summary>
        public Dictionary<string, string> BluetoothDevicePrinterTypeAssociation { get; set; } = new Dictionary<string, string>();
        public bool PrintUsingTicketLayout { get; set; }
        public bool IsPrintingOn4InchPrinter { get; set; }
    }

    public class TimedEventValidation {
        public List<TimedEventType> NotBefore { get; set; } = new List<TimedEventType>();
        public List<TimedEventType> NotAfter { get; set; } = new List<TimedEventType>();
        public bool MustBeInPast { get; set; }
    }
}
