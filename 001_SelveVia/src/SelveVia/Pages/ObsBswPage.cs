/*
 * Lays out the OBS/BSW page and turns its button taps into view-model changes, confirmation popups
 * and events for the owning flow. CreateLayout stacks a crude type button, the grind-out values
 * view, an authorization number button, a gauger comment view and two button sets. The visibility
 * of those button sets is bound to ShowAcceptRejectUi and ShowGaugerReviewUi, so the view model
 * decides which set shows. Accepting or rejecting sets IsAccepted and runs Validate, raising
 * NextClicked after a successful result and showing the failure message otherwise. Cancel either
 * returns to gauger review or pops the navigation stack, and in the gauger app the hardware back
 * button also pops.
 */
using System;
using System.Threading.Tasks;
using SelveVia.ErrorHandling;
using SelveVia.Forms.Views;
using SelveVia.Interfaces;
using SelveVia.Managers;
using SelveVia.ViewModels;
using SelveVia.Views;
using Xamarin.Forms;
using Device = Xamarin.Forms.Device;

namespace SelveVia.Pages
{
  public class ObsBswPage : FlowScrollingPageBase
  {
    public ObsBswViewModel ViewModel => BindingContext as ObsBswViewModel;

    public event EventHandler CrudeTypeClicked;
    /// <summary>
    /// Receives an optional Task; the reject flow hands it the NextClicked task, and other callers
    /// pass null.
    /// </summary>
    public event Func<Task, Task> AuthorizationNumberClicked;
    public event Func<Task> NextClicked;
    public event Func<Task> BswButtonClicked;

    public class Ids : FlowPageBase.Ids
    {
      public const string CrudeTypeButton = "CrudeType_Button";
      public const string DisagreementComment = nameof(DisagreementComment);
      public const string HeightSelector = nameof(HeightSelector);
      public const string ObsGravityEntry = "OBSGravity_Entry";
      public const string ObsTempEntry = "ObsTemp_Entry";
      public const string BswPercentButton = "BSW_Button";
      public const string BswPercentEntry = "BSW_Entry";
      public const string GaugerDisagreementComment = nameof(GaugerDisagreementComment);
    }

    public ObsBswPage(ObsBswViewModel viewModel) : base(true)
    {
      // BindingContext must be set before CreateLayout, which reads ViewModel directly to pick the
      // button set.
      BindingContext = viewModel;
      CreateLayout();
    }

    protected void CreateLayout()
    {
      View crudeTypeButton = CreateCrudeTypeButton();
      MainStackLayout.Children.Add(crudeTypeButton);

      ObsBswView obsBswView = CreateObsBswView();
      MainStackLayout.Children.Add(obsBswView);

      AddGap(15);
      AddAuthorizationNumberButton();
      AddGap();

      AddGaugerDisagreementCommentView(nameof(ViewModel.IsGaugerCommentsVisibile), nameof(ViewModel.CommentText), Ids.GaugerDisagreementComment);

      AddGap(30);

      Grid gaugerNextBackgrid;
      // Read once while building, so a later change to CanUserAcceptAndReject does not swap
      // between the accept/reject/cancel and back/next button sets.
      if (ViewModel.CanUserAcceptAndReject)
      {
        gaugerNextBackgrid = AddAcceptRejectCancelButtons(HandleAcceptClicked, HandleRejectClicked, HandleCancelClicked);
      }
      else
      {
        // Without accept/reject rights, Next still goes through HandleAcceptClicked, which then
        // skips the popup and only validates before raising NextClicked.
        gaugerNextBackgrid = AddBackNextButtons(HandleAcceptClicked, HandleCancelClicked);
      }
      gaugerNextBackgrid.SetBinding(IsVisibleProperty, nameof(ViewModel.ShowAcceptRejectUi));

      AddGaugerControls(HandleAgreeWithGauger, HandleDisagreeWithGauger,
        nameof(ViewModel.ShowGaugerReviewUi), MainStackLayout);

      AddGap();

      var gaugerBackButton = AddBackButton();
      gaugerBackButton.SetBinding(IsVisibleProperty, nameof(ViewModel.ShowGaugerReviewUi));
    }

    SelveVia.Views.ObsBswView CreateObsBswView()
    {
      ObsBswView view = new ObsBswView();
      view.BswButtonClicked += () => { return BswButtonClicked(); };
      view.SetBinding(IsVisibleProperty, nameof(ViewModel.ShowGrindoutValues));
      return view;
    }

    View CreateCrudeTypeButton()
    {
      StyledButton button = new StyledButton
      {
        AutomationId = Ids.CrudeTypeButton,
      };
      button.SetBinding(Button.TextProperty, nameof(ViewModel.CrudeTypeDisplay));
      button.SetBinding(IsEnabledProperty, nameof(ViewModel.CanChangeCrudeType));
      button.SetBinding(IsVisibleProperty, nameof(ViewModel.IsCrudeTypeVisible));
      button.Clicked += (not, used) =>
      {
        CrudeTypeClicked?.Invoke(this, null);
      };
      return button;
    }

    void AddAuthorizationNumberButton()
    {
      StyledButton button = new StyledButton
      {
        AutomationId = Ids.CrudeTypeButton,
      };
      button.SetBinding(Button.TextProperty, nameof(ViewModel.AuthorizationNumberDisplay));
      button.SetBinding(IsEnabledProperty, nameof(ViewModel.CanAddAuthorizationNumber));
      button.SetBinding(IsVisibleProperty, nameof(ViewModel.IsAuthorizationNumberVisible));
      button.Clicked += async (not, used) =>
      {
        await HandleAuthorizationNumberClicked();
      };
      MainStackLayout.Children.Add(button);
    }

    /// <summary>
    /// Does nothing when no handler is attached, so a nextAction passed in is then not awaited
    /// here.
    /// </summary>
    async Task HandleAuthorizationNumberClicked(Task nextAction = null)
    {
      if (AuthorizationNumberClicked != null)
      {
        await AuthorizationNumberClicked.Invoke(nextAction);
      }
    }

    async Task HandleAgreeWithGauger()
    {
      if (NextClicked != null)
      {
        await NextClicked();
      }
    }

    /// <summary>
    /// Leaving gauger review is only a view-model flag change; the completed Task fits the
    /// Func&lt;Task&gt; callback shape.
    /// </summary>
    Task HandleDisagreeWithGauger()
    {
      ViewModel.IsReviewingGauger = false;
      return Task.CompletedTask;
    }

    async Task HandleAcceptClicked()
    {
      IPopup popup = Container.Get<IPopup>();
      if (ViewModel.CanUserAcceptAndReject)
      {
        // The last callback is HandleRejectClicked, so declining here leads into the reject
        // confirmation.
        await popup.ShowYesNoMessage(
          Strings.Get("T_GoodToHaul_AcceptRejectPopup"),
          async () =>
        {
          // IsAccepted is set before Validate so validation sees the chosen outcome.
          ViewModel.IsAccepted = true;
          var setResult = ViewModel.Validate();
          if (!setResult.Succeeded)
          {
            await popup.ShowMessage(setResult.Message);
            return;
          }
          else if (NextClicked != null)
          {
            await NextClicked();
          }
        },
          HandleRejectClicked);
      }
      else
      {
        var validateResult = ViewModel.Validate();
        if (!validateResult.Succeeded)
        {
          await popup.ShowMessage(validateResult.Message);
        }
        else if (NextClicked != null)
        {
          await NextClicked();
        }
      }
    }

    async Task HandleRejectClicked()
    {
      IPopup popup = Container.Get<IPopup>();
      await popup.ShowYesNoMessage(
           Strings.Get("T_RejectTankLoad_AcceptRejectPopup"),
         async () =>
         {
           ViewModel.IsAccepted = false;
           var setResult = ViewModel.Validate();
           if (!setResult.Succeeded)
           {
             await popup.ShowMessage(setResult.Message);
             return;
           }
           // After a valid rejection the user is asked about an authorization number; either
           // answer ends with NextClicked when a handler is attached.
           await popup.ShowYesNoMessage(Strings.Get("T_RejectLoad_AuthNum_AcceptRejectPopup"),
             async () =>
             {
               if (NextClicked != null)
               {
                 // NextClicked() is called here, so its Task has already started when it is passed
                 // on as nextAction.
                 await HandleAuthorizationNumberClicked(NextClicked());
               }
               else
               {
                 await HandleAuthorizationNumberClicked();
               }
             },
             async () =>
             {
               if (NextClicked != null)
               {
                 await NextClicked();
               }
             });
         });
    }

    async Task HandleCancelClicked()
    {
      // With gauger backing info, cancelling from the editing view returns to gauger review
      // instead of leaving the page.
      if (!ViewModel.IsReviewingGauger && ViewModel.HasGaugerBackingInfo)
      {
        ViewModel.IsReviewingGauger = true;
      }
      else
      {
        INavigation navigation = Container.Get<INavigation>();
        await navigation.PopAsync();
      }
    }

    protected override bool OnBackButtonPressed()
    {
      if (ViewModel.IsInGaugerApp)
      {
        // The pop is posted to the main thread and true is returned at once, telling the platform
        // the back press was handled.
        Device.BeginInvokeOnMainThread(() =>
        {
          var navigation = Container.Get<INavigation>();
          navigation.PopAsync();
        });
        return true;
      }
      else
      {
        return base.OnBackButtonPressed();
      }
    }
  }
}
