/*
 * Builds a page where the user sets a count of load requests. A centered row holds a minus button,
 * a numeric entry and a plus button, followed by a small instruction label and back/next buttons.
 * The entry's text is bound to the view model's NumberOfLoadRequests, and the buttons change the
 * count through ModifyNumber. Tapping Next is passed on to whoever handles NextClicked.
 */
using System;
using SelveVia.Forms.Views;
using SelveVia.ViewModels;
using Xamarin.Forms;
using Device = Xamarin.Forms.Device;

namespace SelveVia.Pages
{
  public class NumberOfLoadRequestsPage : FlowPageBase
  {
    public event EventHandler NextClicked;

    /// <summary>
    /// Null when BindingContext is not a NumberOfLoadRequestsPageViewModel; the button handlers
    /// dereference it, so the context must be set before they fire.
    /// </summary>
    public NumberOfLoadRequestsPageViewModel ViewModel => BindingContext as NumberOfLoadRequestsPageViewModel;

    public class Ids : FlowPageBase.Ids
    {
      public static string Entry = nameof(Entry);
      public static string MinusButton = nameof(MinusButton);
      public static string PlusButton = nameof(PlusButton);
    }

    public NumberOfLoadRequestsPage() : base(true, false, true)
    {
      Title = "Number of Load Requests";
      CreateLayout();
    }

    private void CreateLayout()
    {
      View numberOfLoadsUi = CreateNumberOfLoadsUi();
      numberOfLoadsUi.HorizontalOptions = LayoutOptions.Center;
      MainStackLayout.Children.Add(numberOfLoadsUi);

      View textView = CreateInstructionLabel();
      MainStackLayout.Children.Add(textView);

      // NextClicked is invoked without a null check, so a handler must be attached before Next is
      // used.
      AddBackNextButtons(() => NextClicked(this, null));
    }

    View CreateNumberOfLoadsUi()
    {
      Grid loadsGrid = new Grid();
      // Three auto-width columns size to their content: minus goes in column 0, the entry in 1 and
      // plus in 2.
      loadsGrid.ColumnDefinitions = new ColumnDefinitionCollection
      {
        new ColumnDefinition { Width = GridLength.Auto },
        new ColumnDefinition { Width = GridLength.Auto },
        new ColumnDefinition { Width = GridLength.Auto },
      };

      int buttonWidth = 32;
      int entryWidth = 100;

      StyledButton minusButton = new StyledButton
      {
        SupportsHoldRepeatClick = true,
        Text = "-",
        WidthRequest = buttonWidth,
        AutomationId = Ids.MinusButton
      };
      // Hold-repeat is on, so holding the button keeps firing RepeatClick and lowers the count by
      // one each time.
      minusButton.RepeatClick += (not, used) => ViewModel.ModifyNumber(-1);
      loadsGrid.Children.Add(minusButton, 0, 0);

      ExtendedEntry entry = new ExtendedEntry
      {
        WidthRequest = entryWidth,
        HorizontalTextAlignment = TextAlignment.Center,
        FontSize = 36,
        SelectAllOnFocus = true,
        Keyboard = Keyboard.Numeric,
        AutomationId = Ids.Entry
      };
      entry.SetBinding(Entry.TextProperty, nameof(ViewModel.NumberOfLoadRequests));
      loadsGrid.Children.Add(entry, 1, 0);

      StyledButton plusButton = new StyledButton
      {
        SupportsHoldRepeatClick = true,
        Text = "+",
        WidthRequest = buttonWidth,
        AutomationId = Ids.PlusButton,
      };
      plusButton.RepeatClick += (not, used) => ViewModel.ModifyNumber(1);
      loadsGrid.Children.Add(plusButton, 2, 0);

      return loadsGrid;
    }

    View CreateInstructionLabel()
    {
      StyledLabel label = new StyledLabel
      {
        Text = "Tap to enter the number of load requests, or press the + and - buttons",
        FontSize = 10
      };
      return label;
    }
  }
}
