/*
 * Builds the detail view model for a metered ticket and for the other tickets in its split family,
 * so one view shows a ticket together with its related tickets in FamilyTicketDetailViewModels.
 * SetFrom fills meter, well, field and comment data from finder lookups and the ticket's asset
 * snapshot, hands the ticket to the base class, gives it an ordinal display name, then creates
 * view models for related tickets. Child view models are built with their parent passed in and the
 * flag left false, so they add no further tickets themselves.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Xamarin.Essentials;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System.Net.Http;
using SelveVia.ErrorHandling;
using SelveVia.Managers;
using SelveVia.Models;
using SelveVia.Interfaces;

namespace SelveVia.ViewModels
{
    public class MeteredTicketDetailViewModel : TicketDetailViewModel
    {
        public MeteredTicket MeteredTicket
        {
            get;
            set;
        }
        /// <summary>
        /// Exposes the metered ticket to base members that work on TicketBase. It stays null until
        /// SetFrom assigns MeteredTicket.
        /// </summary>
        public override TicketBase BackingData => MeteredTicket;
        public string MeterId
        {
            get
            {
                return MeteredTicket.MeterId.ToString();
            }
        }
       
        public MeteredTicketDetailViewModel() : base()
        {
            // Every metered view model starts with the LeaseMeter measurement method.
            IxleRiaMeasurementMethod = IxleRiaMeasurementMethod.LeaseMeter;
        }
        /// <summary>
        /// Throws when meteredTicket is null. MeteredTicket and ParentTicket are assigned before
        /// any other step so that later steps see them. With no parent, the ticket heads its family
        /// and each of its ChildMeteredTickets becomes a child view model. With a parent and
        /// isSelectedExistingChildTicket set, the ticket was picked from inside a family, so the
        /// parent is added as a view model first, followed by the other siblings.
        /// </summary>
        public void SetFrom(MeteredTicket meteredTicket, MeteredTicket parentTicket, ICollection<TicketBase> allTickets, PinLoginUserBase user, bool isSelectedExistingChildTicket = false)
        {
            //set the displayed data from the metered ticket
            if (meteredTicket == null)
            {
                throw new Exception("Attempting to set up a metered ticket view model without a metered ticket");
            }
            MeteredTicket = meteredTicket;
            ParentTicket = parentTicket;

            SetDataFromCurrentTicket(meteredTicket);

            base.SetFrom(meteredTicket, parentTicket, allTickets, user);

            SetDisplayName(meteredTicket, parentTicket);
            //add in the child tickets that we have
            //were setting the current ticket as the top ticket of this view model
            if (parentTicket == null)
            {
                //if there is any children ticket information then add it to this view model
                if (meteredTicket.ChildMeteredTickets.Any())
                {
                    foreach (var child in meteredTicket.ChildMeteredTickets)
                    {
                        SetChildDataFrom(child, meteredTicket, user, allTickets);
                    }
                }
            }
            //setting the current ticket as a child ticket from an existing parent ticket
            else
            {
                //it's possible one of the child tickets is selected as a visible ticket, so if it is, we need to add the parent
                //ticket as a child ticket
                if (isSelectedExistingChildTicket)
                {
                    // This view model is built with a null parent, so it gets the first-ticket
                    // name when its ticket has children, and it also loads every one of the
                    // parent's children.
                    var childTicket = new MeteredTicketDetailViewModel();
                    childTicket.SetFrom(parentTicket, null, allTickets, user);
                    FamilyTicketDetailViewModels.Add(childTicket);

                    //and add back in all the remaining child tickets, excluding the child ticket we started with
                    foreach (var child in parentTicket.ChildMeteredTickets)
                    {
                        // Skips the ticket this view model already shows, so it is not listed
                        // again beside itself.
                        if (meteredTicket != child)
                        {
                            SetChildDataFrom(child, parentTicket, user, allTickets);
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Names from AssetSnapShot take precedence over the current meter and well records. When
        /// both are empty, the unknown-well or unknown-meter text is used instead.
        /// </summary>
        private void SetDataFromCurrentTicket(MeteredTicket meteredTicket)
        {
            var meteredTicketFinder = Container.Get<IFinder>();
            // Meter must be set before the next line, because GetWellFromMeter reads it.
            Meter = meteredTicketFinder.GetAllMeters().FirstOrDefault(item => item.MeterId == meteredTicket.MeterId);
            var well = GetWellFromMeter(meteredTicketFinder);
            // Only a missing well gives the unknown-field text. A well whose field is not found
            // leaves FieldName null.
            FieldName = well == null ? Strings.Get("T_UnknownField_SharedTicketDetails") : meteredTicketFinder.GetFieldByKey(well.FieldId)?.FieldName;
            Well = well;
            WellName = (meteredTicket.AssetSnapShot != null && !meteredTicket.AssetSnapShot.SourceLeasePadName.IsNullOrEmpty()) ? meteredTicket.AssetSnapShot.SourceLeasePadName : Well?.Name;
            if (string.IsNullOrEmpty(WellName))
            {
                WellName = Strings.Get("T_UnknownWell_SharedTicketDetails");
            }
            MeterName = (meteredTicket.AssetSnapShot != null && !meteredTicket.AssetSnapShot.SourceMeterName.IsNullOrEmpty()) ? meteredTicket.AssetSnapShot.SourceMeterName : Meter?.MeterName;

            if (string.IsNullOrEmpty(MeterName))
            {
                MeterName = Strings.Get("T_UnknownMeter_SharedTicketDetails");
            }
            MeterTransactionNumber = meteredTicket.MeterTransactionNumber;
            MarketingCompanyName = meteredTicketFinder.GetCompanyByKey(meteredTicket.MarketingCompanyId)?.CompanyName;
            MeterMeasure = meteredTicket.MeterMeasure;
            // LocationComment replaces Comment whenever it is non-null, even if it is empty.
            Comment = meteredTicket.LocationComment != null ? meteredTicket.LocationComment : meteredTicket.Comment;
            Witness = meteredTicket.Witness?.Comments;
            WitnessEmail = meteredTicket.SendToWitnessEmail;

            // Each collection is cleared before it is filled, so calling SetFrom again on the same
            // view model replaces the entries rather than appending to them.
            DeliveryComments.Clear();
            DeliveryComments.AddRange(meteredTicket.DeliveryComments);

            DeliveryTickets.Clear();
            DeliveryTickets.AddRange(meteredTicket.DeliveryTickets);

            PaperTicketNumbers.Clear();
            if(meteredTicket.PaperTicketNumber != null)
            {
                PaperTicketNumbers.Add(meteredTicket.PaperTicketNumber);
            }
            
            DriverComment = meteredTicket?.DriverComment?.Comments;
            ManualEntryComment = meteredTicket?.ManualEntryComment?.Comments;

            AllComments.Clear();
            AllComments.AddRange(meteredTicket.AllComments);
        }

        /// <summary>
        /// Names a ticket by its position. The parent is called the first ticket only when it has
        /// children, and a child at ChildMeteredTickets index 0 to 3 becomes the second to fifth
        /// ticket; for example, index 2 gives the fourth ticket. A ticket missing from its parent's
        /// list gets no name, and index 4 or higher throws.
        /// </summary>
        private void SetDisplayName(MeteredTicket meteredTicket, MeteredTicket parentTicket)
        {
            //if there is no parent ticket, then this is the top level ticket
            if (parentTicket == null)
            {
                if (meteredTicket.ChildMeteredTickets.Any())
                {
                    DisplayName = Strings.Get("T_FirstTicket_SharedTicketDetails");
                }
                else
                {
                    DisplayName = null;
                }
            }
            else
            {
                var index = parentTicket.ChildMeteredTickets.IndexOf(meteredTicket);

                switch (index)
                {
                    case -1:
                        DisplayName = null;
                        break;
                    case 0:
                        DisplayName = Strings.Get("T_SecondTicket_SharedTicketDetails");
                        break;
                    case 1:
                        DisplayName = Strings.Get("T_ThirdTicket_SharedTicketDetails");
                        break;
                    case 2:
                        DisplayName = Strings.Get("T_FourthTicket_SharedTicketDetails");
                        break;
                    case 3:
                        DisplayName = Strings.Get("T_FifthTicket_SharedTicketDetails");
                        break;
                    default:
                        throw new Exception("Attempting to add a display name for a ticket with more than 4 child tickets");
                }
            }
        }

        /// <summary>
        /// Sets the search ticket up as a top-level ticket, which already adds its
        /// ChildMeteredTickets, then adds each SplitMeteredTickets entry with the search ticket as
        /// parent. A split ticket that is not in that parent's ChildMeteredTickets gets a null
        /// display name.
        /// </summary>
        public void SetDataFrom(SearchIxleRiaResponseModel searchIxleRiaResponseModel, PinLoginUserBase user, ICollection<TicketBase> allTickets)
        {
            SetFrom(searchIxleRiaResponseModel.MeteredTicket, null, allTickets, user);

            //add in the other tickets if there is any
            if (searchIxleRiaResponseModel.SplitMeteredTickets != null && searchIxleRiaResponseModel.SplitMeteredTickets.Any())
            {
                foreach (var childTicket in searchIxleRiaResponseModel.SplitMeteredTickets)
                {
                    SetChildDataFrom(childTicket, searchIxleRiaResponseModel.MeteredTicket, user, allTickets);
                }
            }
        }

        private void SetChildDataFrom(MeteredTicket childMeteredTicket, MeteredTicket parentMeteredTicket, PinLoginUserBase user, ICollection<TicketBase> allTickets)
        {
            var childTicket = new MeteredTicketDetailViewModel();
            childTicket.SetFrom(childMeteredTicket, parentMeteredTicket, allTickets, user);
            FamilyTicketDetailViewModels.Add(childTicket);
        }
        /// <summary>
        /// Returns null when there is no Meter or the Meter has no WellId.
        /// </summary>
        protected Well GetWellFromMeter(IFinder finder)
        {
            Well well = null;
            if (Meter != null)
            {
                if (Meter.WellId.HasValue)
                {
                    well = finder.GetWellByKey(Meter.WellId.Value);
                }
            }
            return well;
        }

        protected override void AddValidationRules()
        {
        }
    }
}
