/*
 * Walks a driver through choosing a delivery location as a chain of pushed pages, each handler
 * deciding which page comes next. When the load request names a location, the driver first agrees
 * or disagrees with it. Otherwise the ixleria's own destination is offered for confirmation if one
 * is set, and disagreeing with either leads to a list of destinations, then facility operators,
 * then account-of companies, or to free-text entry. The result builds up in the Destination,
 * facility, configuration and account-of properties. An optional details page and, after a
 * load-request disagreement, a comment page come before AfterFlowFinished is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SelveVia;
using SelveVia.Interfaces;
using Xamarin.Forms;
using SelveVia.Models;
using SelveVia.Pages;
using SelveVia.Managers;
using IxleRia.Pages;
using IxleRia.ViewModels;
using SelveVia.ViewModels;

namespace IxleRia.Flows
{
    /// <summary>
    /// Inputs such as LoadRequest, ticketBaseDestination, SelectedMarketerId,
    /// PrimaryTruckingCompanyId and TopTitleText are read as pages are built, so they must be set
    /// before StartFlow. The properties with private setters hold the outcome once
    /// AfterFlowFinished runs.
    /// </summary>
    public class DeliveryLocationFlow : SelveVia.Flows.FlowBase
    {
        /// <summary>
        /// Set by the load-request review page. It is read twice: to route to the destination list,
        /// and at the end to decide whether a disagreement comment is asked for.
        /// </summary>
        bool didDisagreeWithLoadRequestDestination;
        /// <summary>
        /// Set by the ixleria destination agree/disagree page. Only DecideOnDestinationPage reads
        /// it.
        /// </summary>
        bool didDisagreeWithIxleRiaDestination;
        /// <summary>
        /// Supplied to StartFlow and called once, when the last page of whichever path was taken
        /// completes.
        /// </summary>
        Action AfterFlowFinished;
        /// <summary>
        /// Stored by StartFlow. DecideOnDestinationInfoPage uses it to choose between showing the
        /// details page and skipping it.
        /// </summary>
        bool showDeliveryLocationDetailsPage;
        
        public string TopTitleText { get; set; }
        public DeliveryDestinationModel deliveryDestination { get; private set; }
        public DeliveryFacilityModel deliveryFacility { get; private set; }
        public string forTheAccountOf { get; private set; }
        public DeliveryConfigurationModel deliveryConfiguration { get; private set; }
        public int? SelectedMarketerId { get; set; }
        public int? PrimaryTruckingCompanyId { get; set; }
        public Destination ticketBaseDestination { get; set; }
        /// <summary>
        /// When the caller sets this before the flow starts, the same object is filled in by
        /// HandleDisagreementCommentNext. Agreeing with the load request sets it to null.
        /// </summary>
        public DisagreementCommentModelShared DisagreementComment{get;set;}
        public Destination Destination { get; private set; }
        public LoadRequestModel LoadRequest { get; set; }

        public DeliveryLocationFlow() : base(true)
        {
        }

        /// <summary>
        /// &amp;&amp; binds tighter than ||, so this is true when all three text fields are
        /// non-empty or when the account-of id is positive. For example, AccountOf "A", an empty
        /// DestinationDescription and FacilityOperator "F" give false with id 0, but true with id
        /// 5.
        /// </summary>
        bool HasLoadRequestSpecifiedDeliveryLocation
        {
            get
            {
                if(LoadRequest != null)
                {
                    return
                        !String.IsNullOrEmpty(LoadRequest.AccountOf) && !String.IsNullOrEmpty(LoadRequest.DestinationDescription) && !String.IsNullOrEmpty(LoadRequest.FacilityOperator) ||
                        LoadRequest.OilDeliveryLocationAccountOfId > 0
                    ;
                }
                
                return false;
            }
        }

        /// <summary>
        /// The callback and the page flag are stored first because later handlers read them long
        /// after this method returns.
        /// </summary>
        public async Task StartFlow(Action afterFlowFinished, bool showDeliveryLocationDetailsPage = false)
        {
            this.AfterFlowFinished = afterFlowFinished;
            this.showDeliveryLocationDetailsPage = showDeliveryLocationDetailsPage;

            await DecideOnLoadRequestAgreeDisagreePage();
        }

        async Task DecideOnLoadRequestAgreeDisagreePage()
        {
            TrackMethod(nameof(DecideOnLoadRequestAgreeDisagreePage));

            if (HasLoadRequestSpecifiedDeliveryLocation)
            {
                await GoToLoadRequestAgreeDisagreePage();
            }
            else
            {
                await ProceedAfterLoadRequestAgreeDisagree(null);
            }
        }
        
        /// <summary>
        /// Text boxes are read-only because the driver is only reviewing the load request's values.
        /// Validating the page counts as agreement, and the page's separate disagree action takes
        /// the other route.
        /// </summary>
        async Task GoToLoadRequestAgreeDisagreePage()
        {
            TrackMethod(nameof(GoToLoadRequestAgreeDisagreePage));

            var viewModel = new DestinationViewModel();
            viewModel.AreTextBoxesEnabled = false;
            viewModel.LoadRequest = this.LoadRequest;
            viewModel.AlternateWarningText = Strings.Get("T_ReviewLoadRequestInfo_AgreeDisagree");
            viewModel.IsReviewingLoadRequest = true;
            viewModel.AfterSuccessfulValidation = () => HandleAgreeWithLoadRequestClicked(viewModel);
            viewModel.DisagreeWithLoadRequestClicked = HandleDisagreeWithLoadRequestClicked;

            var page = new CustomDestinationEntryPage();
            page.Title = TopTitleText;
            page.BindingContext = viewModel;

            await PushPageAsync(page, true);
        }

        /// <summary>
        /// The review view model is passed on so its text and LoadRequest can later fill
        /// Destination through HandleCustomDestinationEntered.
        /// </summary>
        void HandleAgreeWithLoadRequestClicked(DestinationViewModel viewModel)
        {
            didDisagreeWithLoadRequestDestination = false;
            DisagreementComment=null;
            ProceedAfterLoadRequestAgreeDisagree(viewModel);
        }


        /// <summary>
        /// No view model is passed because this route always goes to the destination list, which
        /// builds Destination afresh.
        /// </summary>
        void HandleDisagreeWithLoadRequestClicked()
        {
            didDisagreeWithLoadRequestDestination = true;
            ProceedAfterLoadRequestAgreeDisagree(null);
        }
        
        async Task ProceedAfterLoadRequestAgreeDisagree(DestinationViewModel viewModel)
        {
            await DecideOnIxleRiaAgreeDisagreePage(viewModel);
        }

        async Task DecideOnIxleRiaAgreeDisagreePage(DestinationViewModel viewModel)
        {
            TrackMethod(nameof(DecideOnIxleRiaAgreeDisagreePage));

            // When the load request specifies no location, the ixleria's own destination is
            // offered for confirmation if one exists; otherwise the driver must pick from the
            // list. A disagreement with the load request also leads to the list.
            if (!HasLoadRequestSpecifiedDeliveryLocation && ticketBaseDestination != null)
            {
                await GoToIxleRiaDestinationAgreeDisagreePage();
            }
            else if (!HasLoadRequestSpecifiedDeliveryLocation && ticketBaseDestination == null ||
                     didDisagreeWithLoadRequestDestination)
            {
                await GoToSelectDestinationPage();
            }
            else
            {
                // Reached only when the load request names a location and the driver agreed with
                // it, so viewModel is the review page's model and is non-null here.
                await HandleCustomDestinationEntered(viewModel);
            }
        }

        async Task GoToIxleRiaDestinationAgreeDisagreePage()
        {
            TrackMethod(nameof(GoToIxleRiaDestinationAgreeDisagreePage));

            var vm = new IxleRiaDestinationAgreeDisagreeViewModel(ticketBaseDestination);
            var page = new IxleRiaDestinationAgreeDisagreePage();
            page.BindingContext = vm;

            // Agree is assigned while Disagree is subscribed. Both handlers end in
            // DecideOnDestinationPage.
            page.AgreeClicked = () => HandleAgreeClicked();
            page.DisagreeClicked += HandleDisagreeClicked;

            await PushPageAsync(page, true);
        }

        /// <summary>
        /// Adopts the ixleria destination and looks up the matching configuration to derive a
        /// facility for the details page.
        /// </summary>
        async Task HandleAgreeClicked()
        {
            didDisagreeWithIxleRiaDestination = false;

            // From here on, Destination refers to the same instance as ticketBaseDestination.
            this.Destination = ticketBaseDestination;

            // get the deliveryConfigurationId
            this.deliveryConfiguration = Container.Get<IFinder>().GetAllDestinationConfigurations()?.FirstOrDefault(item =>
                                                    item.AccountOfCompanyName == this.Destination.Account &&
                                                        (item.DeliveryLocationId == this.Destination.DeliveryLocationId
                                                            || item.DestinationName == this.Destination.DestinationDesc) &&
                                                        item.FacilityOperator == this.Destination.FacilityOperator &&
                                                        item.MarketerCompanyId == SelectedMarketerId
                                                    );

            // set the facility
            if (this.deliveryConfiguration != null)
            {
                // When no configuration matches, deliveryFacility keeps whatever it held before,
                // which on a first pass is null.
                this.deliveryFacility = new DeliveryFacilityModel
                {
                    DeliveryLocationId = this.deliveryConfiguration.DeliveryLocationId,
                    TimeZoneId = this.deliveryConfiguration.TimeZoneId,
                    DestinationName = this.deliveryConfiguration.DestinationName,
                    FacilityOperator = this.deliveryConfiguration.FacilityOperator,
                    Latitude = this.deliveryConfiguration.Latitude,
                    Longitude = this.deliveryConfiguration.Longitude,
                    CountyName = this.deliveryConfiguration.CountyName,
                    IsMetered = IsMetered(this.deliveryConfiguration)
                };
            }

            await ProceedAfterIxleRiaDestinationAgreeDisagree();
        }

        async Task HandleDisagreeClicked()
        {
            didDisagreeWithIxleRiaDestination = true;
            
            await ProceedAfterIxleRiaDestinationAgreeDisagree();
        }
        
        async Task ProceedAfterIxleRiaDestinationAgreeDisagree()
        {
            await DecideOnDestinationPage();
        }

        /// <summary>
        /// Disagreeing with the ixleria destination falls back to the same list used when no
        /// destination is known at all.
        /// </summary>
        async Task DecideOnDestinationPage()
        {
            if (!didDisagreeWithIxleRiaDestination)
            {
                await DecideOnDestinationInfoPage();
            }
            else
            {
                await GoToSelectDestinationPage();
            }
        }

        async Task GoToSelectDestinationPage()
        {
            TrackMethod(nameof(GoToSelectDestinationPage));

            var page = new FilterableToStringVmListPage();
            page.Title = TopTitleText;

            var viewModel = CreateDestinationViewModel();

            page.ItemSelected += (not, used) => HandleDestinationSelected(viewModel);

            page.BindingContext = viewModel;

            await PushPageAsync(page, true);
        }

        /// <summary>
        /// Destinations are limited to those that have a configuration for both the effective
        /// trucking company and the selected marketer. A final "not listed" entry is always
        /// appended.
        /// </summary>
        FilterableListSelectionViewModel<ToStringToDescriptionViewModel> CreateDestinationViewModel()
        {
            var viewModel = new FilterableListSelectionViewModel<ToStringToDescriptionViewModel>();
            viewModel.SubtitleText = Strings.Get("T_SelectDestination_DestinationUI");
            viewModel.MessageShownIfNoItems = Strings.Get("T_NoDestinationAvailable_DestinationUi");

            // Case-insensitive substring match on the description. For example, the filter "nor"
            // matches "North Yard".
            viewModel.FilterPredicate = (item) => item.Description.ToLowerInvariant()?.Contains(viewModel.FilterText.ToLowerInvariant()) ?? false;

            var finder = Container.Get<IFinder>();

            IEnumerable<DeliveryDestinationModel> destinations = null;

            if (this.SelectedMarketerId != null)
            {
                // With a marketer chosen, the finder narrows the destinations up front. Otherwise
                // all destinations are fetched and the configuration filter below does the
                // narrowing.
                destinations = finder.GetDestinationsBy(this.SelectedMarketerId.Value);
            }
            else
            {
                destinations = finder.GetDestinations();
            }

            var allDesinationConfigurations = finder.GetAllDestinationConfigurations();

            // Falls back to the logged-in user's company when no primary trucking company was
            // given.
            var effectivePrimaryTruckingId = this.PrimaryTruckingCompanyId != null ? this.PrimaryTruckingCompanyId.GetValueOrDefault() : Container.Get<ILoginManager>().User.CompanyId;

            var destinationConfigurationsForPrimaryTruckingCompany = allDesinationConfigurations?.Where(dc => 
                                        dc.PrimaryTruckingCompanyId == effectivePrimaryTruckingId);

            var destinationIdsForMarketer = destinationConfigurationsForPrimaryTruckingCompany?.Where(dc => dc.MarketerCompanyId == SelectedMarketerId)?
                                                                .Select(dc => dc.DeliveryLocationId);

            // A destination is kept only if its DeliveryLocationId appears among the configuration
            // ids. For example, configurations for locations 3 and 9 keep destinations 3 and 9 and
            // drop 4. Kept destinations are sorted by name before being wrapped.
            var items = destinations?.Where(dm => destinationIdsForMarketer.Contains(dm.DeliveryLocationId))?.OrderBy(item => item.Name)?.Select(d => new ToStringToDescriptionViewModel(d)).ToList();

            if (items != null)
            {
                foreach (var destination in items)
                {
                    viewModel.Add(destination);
                }
            }

            // Added after the sorted items so it stays last. It wraps only a string, so selecting
            // it sends HandleDestinationSelected down the custom-entry path.
            viewModel.Add(new ToStringToDescriptionViewModel(Strings.Get("T_TapHereIfNotListed_DestinationUi")));
            
            return viewModel;
        }

        void HandleDestinationSelected(FilterableListSelectionViewModel<ToStringToDescriptionViewModel> viewModel)
        {
            var selectedItem = viewModel.SelectedItem;
            // The cast yields null for the "not listed" entry, which is how that entry is told
            // apart from a real destination.
            deliveryDestination = selectedItem.BackingData as DeliveryDestinationModel;
            // A fresh Destination is created on every selection, so nothing from an earlier pass
            // or from the ixleria carries over.
            Destination = new Destination();

            if (deliveryDestination != null)
            {
                Destination.DestinationDesc = deliveryDestination.Name;

                // Navigation is wrapped in DoOnce with this method's name as its key.
                DoOnce(GoToSelectFacilityOperator, nameof(HandleDestinationSelected));
                return;
            }

            // Clears values that an earlier pass or HandleAgreeClicked may have set, so a custom
            // entry carries no stale facility, account or configuration.
            deliveryDestination = null;
            deliveryFacility = null;
            forTheAccountOf = null;
            deliveryConfiguration = null;

            Destination.DeliveryLocationId = null;
            Destination.DeliveryLocationAccountOfId = null;

            DoOnce(GoToEnterCustomDestination, nameof(HandleDestinationSelected));
        }

        async Task GoToSelectFacilityOperator()
        {
            TrackMethod(nameof(GoToSelectFacilityOperator));

            var page = new FilterableToStringVmListPage();
            page.Title = TopTitleText;

            var viewModel = CreateFacilityOperatorViewModel();
            page.BindingContext = viewModel;

            page.ItemSelected += (not, used) => HandleFacilityOperatorSelected(viewModel);

            await PushPageAsync(page, true);
        }

        FilterableListSelectionViewModel<ToStringToDescriptionViewModel> CreateFacilityOperatorViewModel()
        {
            var viewModel = new FilterableListSelectionViewModel<ToStringToDescriptionViewModel>();
            viewModel.SubtitleText = Strings.Get("T_SelectFacilityOperator_DestinationUi");
            viewModel.MessageShownIfNoItems = Strings.Get("T_NoFacilitiesAvailable_DestinationUi");

            // Operators come from the finder for the chosen destination and are sorted by operator
            // name.
            var items = Container.Get<IFinder>().GetAssociatedFacilityOperators(deliveryDestination).OrderBy(item => item.FacilityOperator).Select(item => new ToStringToDescriptionViewModel(item)).ToList();

            if (items != null)
            {
                foreach (var item in items)
                {
                    viewModel.Add(item);
                }
            }

            viewModel.FilterPredicate = (item) => item.Description.ToLowerInvariant().Contains(viewModel.FilterText.ToLowerInvariant());

            return viewModel;
        }

        /// <summary>
        /// deliveryFacility becomes the selected operator's facility model. Its DeliveryLocationId
        /// and FacilityOperator drive the account-of lookups that follow.
        /// </summary>
        void HandleFacilityOperatorSelected(FilterableListSelectionViewModel<ToStringToDescriptionViewModel> viewModel)
        {
            var selectedItem = viewModel.SelectedItem;
            deliveryFacility = selectedItem.BackingData as DeliveryFacilityModel;
            Destination.FacilityOperator = deliveryFacility.FacilityOperator;

            ProceedAfterFacilityOperator();
        }

        void ProceedAfterFacilityOperator()
        {
            DecideOnAccountOf();
        }

        void DecideOnAccountOf()
        {
            TrackMethod(nameof(DecideOnAccountOf));

            DoOnce(GoToSelectForTheAccountOf, nameof(DecideOnAccountOf));
        }

        async Task GoToSelectForTheAccountOf()
        {
            TrackMethod(nameof(GoToSelectForTheAccountOf));

            var page = new FilterableToStringVmListPage();
            page.Title = TopTitleText;

            var viewModel = CreateViewModel();
            page.BindingContext = viewModel;

            // The handler runs through DoOnce with this page's method name as the key.
            page.ItemSelected += async (not, used) => await DoOnce(HandleForTheAccountsOfSelected, viewModel, nameof(GoToSelectForTheAccountOf));

            await PushPageAsync(page, true);
        }

        FilterableListSelectionViewModel<ToStringToDescriptionViewModel> CreateViewModel()
        {
            var viewModel = new FilterableListSelectionViewModel<ToStringToDescriptionViewModel>();
            viewModel.SubtitleText = Strings.Get("T_FtacoLabel_DestinationUi");
            viewModel.MessageShownIfNoItems = Strings.Get("T_NoCompaniesAvailable_DestinationUi");

            // Company names are sorted alphabetically by plain string order.
            var items = GetAssociatedForTheAccountOfs(deliveryFacility).OrderBy(item => item).Select(item => new ToStringToDescriptionViewModel(item)).ToList();

            if (items != null)
            {
                foreach (var item in items)
                {
                    viewModel.Add(item);
                }
            }

            viewModel.FilterPredicate = (item) => item.Description.ToLowerInvariant().Contains(viewModel.FilterText.ToLowerInvariant());

            return viewModel;
        }

        /// <summary>
        /// Returns the distinct account-of names across configurations for this location and
        /// operator. For example, configurations (7, X, Alpha), (7, X, Beta), (7, X, Alpha) and (8,
        /// X, Gamma) with facility (7, X) give Alpha and Beta. When the finder returns no
        /// collection, the result is null.
        /// </summary>
        IReadOnlyCollection<string> GetAssociatedForTheAccountOfs(DeliveryFacilityModel facility)
        {
            var deliveryConfigurations = Container.Get<IFinder>().GetAllDestinationConfigurations();

            return deliveryConfigurations?.Where(item =>
                                            item.DeliveryLocationId == facility.DeliveryLocationId &&
                                            item.FacilityOperator == facility.FacilityOperator
                                            )
                                                .Select(item => item.AccountOfCompanyName)
                                                .Distinct()
                                                .ToArray();
        }

        /// <summary>
        /// The account name is kept even when no configuration matches. In that case both location
        /// ids on Destination are cleared rather than left from an earlier selection.
        /// </summary>
        async Task HandleForTheAccountsOfSelected(FilterableListSelectionViewModel<ToStringToDescriptionViewModel> viewModel)
        {
            var selectedItem = viewModel.SelectedItem;
            forTheAccountOf = selectedItem.BackingData as string;
            Destination.Account = forTheAccountOf;

            deliveryConfiguration = GetAssociatedConfiguration(deliveryFacility, forTheAccountOf);
            if (deliveryConfiguration != null)
            {
                Destination.DeliveryLocationId = deliveryConfiguration.DeliveryLocationId;
                Destination.DeliveryLocationAccountOfId = deliveryConfiguration.DeliveryLocationAccountOfId;
            }
            else
            {
                Destination.DeliveryLocationId = null;
                Destination.DeliveryLocationAccountOfId = null;
            }

            await ProceedAfterAccountOfSelected();
        }

        /// <summary>
        /// With several configurations matching account, location and operator, the first in the
        /// finder's order wins.
        /// </summary>
        DeliveryConfigurationModel GetAssociatedConfiguration(DeliveryFacilityModel facility, string accountOfCompanyName)
        {
            var deliveryConfigurations = Container.Get<IFinder>().GetAllDestinationConfigurations();

            return deliveryConfigurations?.FirstOrDefault(item =>
                                                item.AccountOfCompanyName == accountOfCompanyName &&
                                                item.DeliveryLocationId == facility.DeliveryLocationId &&
                                                item.FacilityOperator == facility.FacilityOperator
                                                );
        }

        async Task ProceedAfterAccountOfSelected()
        {
            await DecideOnDestinationInfoPage();
        }

        async Task GoToEnterCustomDestination()
        {
            TrackMethod(nameof(GoToEnterCustomDestination));

            // Editable text boxes, and this view model is given no LoadRequest.
            // HandleCustomDestinationEntered therefore clears both location ids for free-text
            // entries.
            var viewModel = new DestinationViewModel();
            viewModel.AreTextBoxesEnabled = true;
            viewModel.AfterSuccessfulValidation = async () => await HandleCustomDestinationEntered(viewModel);

            var page = new CustomDestinationEntryPage();
            page.Title = TopTitleText;
            page.BindingContext = viewModel;

            await PushPageAsync(page, true);
        }

        /// <summary>
        /// Shared by free-text entry and by agreement with the load request. On the agreement route
        /// no Destination exists yet, so one is created here.
        /// </summary>
        async Task HandleCustomDestinationEntered(DestinationViewModel viewModel)
        {
            if (Destination == null)
            {
                Destination = new Destination();
            }

            Destination.Account = viewModel.ForTheAccountOfText;
            Destination.DestinationDesc = viewModel.DestinationText;
            Destination.FacilityOperator = viewModel.FacilityOperatorText;

            // With a load request, only DeliveryLocationAccountOfId is taken from it.
            // DeliveryLocationId keeps the value Destination already held.
            if (viewModel.LoadRequest == null)
            {
                Destination.DeliveryLocationId = null;
                Destination.DeliveryLocationAccountOfId = null;

            }
            else
            {
                Destination.DeliveryLocationAccountOfId = viewModel.LoadRequest.DeliveryLocationAccountOfId;
            }

            await DecideOnDestinationInfoPage();
        }
        
        async Task DecideOnDestinationInfoPage()
        {
            TrackMethod(nameof(DecideOnDestinationInfoPage));

            if (showDeliveryLocationDetailsPage)
            {
                await GoToDestinationInfoPage();
            }
            else
            {
                await ProceedAfterDestinationInfoPage();
            }
        }

    

    async Task GoToDestinationInfoPage()
        {
            TrackMethod(nameof(GoToDestinationInfoPage));

            var viewModel = new DestinationInfoPageViewModel();
            // On the custom-entry path deliveryFacility is null. After HandleAgreeClicked it is
            // null when no configuration matched.
            viewModel.SetFrom(Destination, deliveryFacility, this.SelectedMarketerId, this.PrimaryTruckingCompanyId);
            // Completion runs through DoOnce keyed by this method's name.
            viewModel.AfterSuccessfulValidation = async () => await DoOnce(ProceedAfterDestinationInfoPage, nameof(GoToDestinationInfoPage));

            var page = new DestinationInfoPage(viewModel);
            page.Title = TopTitleText;

            await PushPageAsync(page, true);
        }

        async Task ProceedAfterDestinationInfoPage()
        {
            // A comment is requested only after disagreeing with the load request. Disagreeing
            // with the ixleria destination alone ends the flow without one.
            if (didDisagreeWithLoadRequestDestination)
            {
                await DoOnce(GoToDisagreementCommentPage, nameof(ProceedAfterDestinationInfoPage));
            }
            else
            {
                AfterFlowFinished();
            }
        }

        async Task GoToDisagreementCommentPage() {
            TrackMethod(nameof(GoToDisagreementCommentPage));

            var viewModel = new CommentViewModel();
            // IsRequired is false on the view model. HandleDisagreementCommentNext still refuses a
            // blank comment, so the flow can only finish from this page with some text.
            viewModel.IsRequired = false;
            viewModel.CommentType = CommentType.Other;
            viewModel.SubtitleText = Strings.Format("T_EnterDisagreementComment_DisagreementNames", Strings.Get("T_Destination_DisagreementNames"));
            viewModel.AfterSuccessfulValidation = () => HandleDisagreementCommentNext(viewModel);

            var page = new CommentsPage();
            page.Title = Strings.Get("T_Title_DisagrementNames");
            page.BindingContext = viewModel;

            await PushPageAsync(page, true);
        }

        /// <summary>
        /// Whitespace-only input shows a popup and leaves the page open. Otherwise the comment
        /// record is created if absent, stamped with the current UTC time and tagged
        /// "DeliveryLocation", and then the flow finishes.
        /// </summary>
        void HandleDisagreementCommentNext(CommentViewModel viewModel)
        {
            string disagreementType = "DeliveryLocation";
            string comments = viewModel.Comment;

            if (string.IsNullOrWhiteSpace(comments))
            {
                Container.Get<IPopup>().ShowMessage(Strings.Get("T_CommentRequired_Comments"));
            }
            else
            {
                if (this.DisagreementComment == null)
                {
                    this.DisagreementComment = new DisagreementCommentModelShared();
                }

                this.DisagreementComment.DisagreementType = disagreementType;
                this.DisagreementComment.Comments = comments;
                this.DisagreementComment.CommentTimeUtc = DateTime.UtcNow;

                AfterFlowFinished?.Invoke();
            }
        }

        /// <summary>
        /// Leaves the flow through the base class's ExitFlow.
        /// </summary>
        public async Task PopAllFlowPages()
        {
            await ExitFlow();
        }

        /// <summary>
        /// Meters with no location id are skipped before comparing. For example, meters at
        /// locations null, 4 and 6 make a configuration at location 6 metered and one at location 5
        /// not. This method fetches all meters on each call.
        /// </summary>
        internal static bool IsMetered(DeliveryConfigurationModel deliveryConfigurationModel)
        {
            return Container.Get<IFinder>().GetAllMeters().Where(x => x.DeliveryLocationId != null )
                .Any(x => x.DeliveryLocationId == deliveryConfigurationModel.DeliveryLocationId);
        }
    }
}
