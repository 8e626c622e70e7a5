/*
 * Builds one list cell for a document submission as a bordered card. An outer frame with the
 * inverted background holds an inner frame inset by one unit, so the outer color shows as a thin
 * rim. Inside is a two-column, two-row grid: a status image and two text lines on top, and an
 * error/retry area below sharing its cell with a spinner. All content comes from bindings on the
 * cell's BindingContext, and the retry button calls into that context as a
 * DocumentSubmissionViewModel.
 */
using SelveVia.ViewModels;
using SelveVia.Forms;
using SelveVia.Forms.Views;
using Xamarin.Forms;

namespace SelveVia.Cells
{
    public class DocumentSubmissionCell : Frame
    {
        /// <summary>
        /// Resolves to null when the binding context is any other type; the retry handler depends
        /// on it being this view model.
        /// </summary>
        private DocumentSubmissionViewModel ViewModel => BindingContext as DocumentSubmissionViewModel;

        public DocumentSubmissionCell()
        {
            CreateLayout();
        }

        private void CreateLayout()
        {
            Frame innerFrame = StyleAndCreateFrames();

            // Replaces the margin StyleAndCreateFrames just set, so the card ends with 3 above and
            // below and none on the sides.
            Margin = new Thickness(0,3,0,3);

            Grid grid = new Grid();
            // Star widths 1 and 5 give the status image one sixth of the width and the text five
            // sixths; on 300 units that is 50 and 250.
            grid.AddColumn(new GridLength(1, GridUnitType.Star));
            grid.AddColumn(new GridLength(5, GridUnitType.Star));
            grid.AddRow(new GridLength(1, GridUnitType.Auto));
            grid.AddRow(new GridLength(1, GridUnitType.Auto));

            Image statusImage = new Image();
            statusImage.SetBinding(Image.SourceProperty, "StatusImage");
            grid.Children.Add(statusImage, 0, 0);

            View textUi = CreateTextUi();
            grid.Children.Add(textUi, 1, 0);

            View buttonUi = CreateButtonUi();
            grid.Children.Add(buttonUi, 0, 1);
            Grid.SetColumnSpan(buttonUi, 2);

            // Occupies the same cell as the button area, so the two overlap; only their visibility
            // bindings decide which one is seen.
            View activityUi = CreateActivityUi();
            grid.Children.Add(activityUi, 0, 1);
            Grid.SetColumnSpan(activityUi, 2);

            innerFrame.Content = grid;
        }

        private View CreateTextUi()
        {
            var mainGrid = new StackLayout();

            var topLabel = new StyledLabel();
            topLabel.FontSize = Styling.LargeFontSize;
            topLabel.SetBinding(Label.TextProperty, "TopText");
            mainGrid.Children.Add(topLabel);

            var bottomLabel = new StyledLabel();
            bottomLabel.SetBinding(Label.TextProperty, "BottomText");
            mainGrid.Children.Add(bottomLabel);

            return mainGrid;
        }

        private View CreateActivityUi()
        {
            // Always spinning; it is shown or hidden purely through IsVisible.
            var activityIndicator = new ActivityIndicator
            {
                IsRunning = true
            };
            activityIndicator.SetBinding(VisualElement.IsVisibleProperty, "IsActivityIndicatorVisible");
            return activityIndicator;
        }

        private View CreateButtonUi()
        {
            var mainGrid = new StackLayout();

            var errorLabel = new StyledLabel();
            errorLabel.SetBinding(Label.TextProperty, "ErrorMessage");
            mainGrid.Children.Add(errorLabel);

            var button = new StyledButton
            {
                Text = Managers.Strings.Get("T_TrySendingAgain_AfterTicketCreationPage")
            };
            button.SetBinding(VisualElement.IsVisibleProperty, "IsSendAgainButtonVisible");
            // Returns the view model's task, so the button awaits the retry instead of firing and
            // forgetting.
            button.ClickedAsync += () =>
            {
                return ViewModel.HandleTryAgainClicked();
            };
            mainGrid.Children.Add(button);

            return mainGrid;
        }

        private Frame StyleAndCreateFrames()
        {
            // Outer padding 0 and the inner frame's 1-unit margin leave exactly a 1-unit rim of
            // the inverted color; radius 7 inside 8 keeps the rim even at the corners.
            CornerRadius = 8;
            Margin = new Thickness(2, 0, 0, 0);
            Padding = new Thickness(0);
            BackgroundColor = Styling.PageBackgroundColorInverted;

            var innerFrame = new Frame();
            innerFrame.BackgroundColor = Styling.PageBackgroundColor;
            innerFrame.VerticalOptions = Xamarin.Forms.LayoutOptions.Fill;
            innerFrame.HorizontalOptions = Xamarin.Forms.LayoutOptions.Fill;
            innerFrame.Margin = new Thickness(1);
            innerFrame.Padding = 1;
            innerFrame.CornerRadius = 7;

            // The inner frame becomes the card's content here, and CreateLayout fills it
            // afterwards.
            this.Content = innerFrame;
            return innerFrame;
        }
    }
}
