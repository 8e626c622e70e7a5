/*
 * Shows a ticket's review images as tappable thumbnails in a four-column grid, followed by an add
 * button in the next free cell, under a title and an activity indicator. The layout is built once;
 * when the binding context becomes an ITicketReviewImagesViewModel, the view follows its image
 * collection and property changes, rebuilding the grid or toggling visibility. Edit rights drive
 * both the add button and each thumbnail's X button, tracked in xButtons. Clicks are passed out
 * through the three Func events for a subscriber to handle.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Threading.Tasks;
using SelveVia.Forms;
using SelveVia.Forms.Views;
using SelveVia.Interfaces;
using SelveVia.Managers;
using SelveVia.Models;
using Xamarin.Forms;
using ImageButton = SelveVia.Forms.Views.ImageButton;

namespace SelveVia.Views
{
    public class TicketReviewImagesView : StackLayout
    {
        ITicketReviewImagesViewModel ViewModel { get => BindingContext as ITicketReviewImagesViewModel; }
        StackLayout mainTicketReviewStack;
        Grid mainTicketReviewImageAndAddButtonGrid;
        ImageButton addReviewImageButton;
        ActivityIndicator activityIndicator;
        public ImageSource AddReviewImageButtonImageSource { get; set; }

        /// <summary>
        /// X buttons of the thumbnails now in the grid; the list is cleared and refilled at each
        /// rebuild so edit visibility reaches exactly those buttons.
        /// </summary>
        List<StyledButton> xButtons = new List<StyledButton>();
        public TicketReviewImagesView()
        {
            CreateView();
        }

        /// <summary>
        /// With a view model, this subscribes to image collection changes and to the three
        /// properties this view uses. It then builds the grid from the images already present,
        /// which CollectionChanged would not report. The final refresh also runs with no view
        /// model, hiding the add button and the main section through the false fallback.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            if (ViewModel != null)
            {
                ViewModel.TicketReviewImages.CollectionChanged += HandleTicketImagesChanged;
                ViewModel.PropertyChanged += (sender, args) =>
                {
                    switch (args.PropertyName)
                    {
                        case nameof(ViewModel.CanEditTicketReviewImages):
                            RefreshAddButtonVisibilityAndSource();
                            break;
                        case nameof(ViewModel.IsActivityIndicatorVisible):
                            if(activityIndicator != null)
                                activityIndicator.IsRunning = ViewModel?.IsActivityIndicatorVisible ?? false;
                            break;
                        case nameof(ViewModel.ShowMainReviewTicketImageUi):
                            mainTicketReviewStack.IsVisible = ViewModel?.ShowMainReviewTicketImageUi ?? false;
                            break;
                    }
                };
                RefreshTicketReviewImagesView();
            }
           
            RefreshAddButtonVisibilityAndSource();
        }

        private void RefreshAddButtonVisibilityAndSource()
        {
            var canEdit = ViewModel?.CanEditTicketReviewImages ?? false;
            addReviewImageButton.IsVisible = canEdit;
            addReviewImageButton.ImageSource = ViewModel?.AddReviewImageButtonImage;
            mainTicketReviewStack.IsVisible = ViewModel?.ShowMainReviewTicketImageUi ?? false;
            foreach (var button in xButtons)
            {
                button.IsVisible = canEdit;
            }
        }

        private void HandleTicketImagesChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RefreshTicketReviewImagesView();
        }

        /// <summary>
        /// Builds the fixed parts once: the indicator, then the main stack holding the title and
        /// the grid. The add button lives in a field because each grid rebuild clears all cells and
        /// re-adds this same instance.
        /// </summary>
        void CreateView()
        {
            activityIndicator = new ActivityIndicator();
            activityIndicator.IsRunning = false;
            activityIndicator.IsVisible = true;
            activityIndicator.HorizontalOptions = LayoutOptions.Center;
            activityIndicator.VerticalOptions = LayoutOptions.Start;
            Children.Add(activityIndicator);

            mainTicketReviewStack = new StackLayout();
            mainTicketReviewStack.Margin = 2;
            mainTicketReviewStack.VerticalOptions = LayoutOptions.Start;
            Children.Add(mainTicketReviewStack);

            var reviewImagesTitleLabel = new StyledLabel
            {
                Text = Strings.Get("T_ReviewImagesTitle_TicketImages"),
                VerticalOptions = LayoutOptions.Center,
                FontSize = Styling.LargeFontSize
            };

            mainTicketReviewStack.Children.Add(reviewImagesTitleLabel);

            if (mainTicketReviewImageAndAddButtonGrid == null)
            {
                // Four equal star columns split the width into quarters, matching the wrap after
                // column 3 in RefreshReviewTicketImagesGrid.
                mainTicketReviewImageAndAddButtonGrid = new Grid()
                {
                    ColumnDefinitions = new ColumnDefinitionCollection
                        {
                            new ColumnDefinition
                            {
                                Width = new GridLength(.25, GridUnitType.Star)
                            },
                            new ColumnDefinition
                            {
                                Width = new GridLength(.25, GridUnitType.Star)
                            },
                            new ColumnDefinition
                            {
                                Width = new GridLength(.25, GridUnitType.Star)
                            },
                             new ColumnDefinition
                             {
                                 Width = new GridLength(.25, GridUnitType.Star)
                             }
                        }
                };

                mainTicketReviewImageAndAddButtonGrid.AddRow(GridLength.Auto);
                mainTicketReviewImageAndAddButtonGrid.Margin = 5;
            }

            int currentRow = 0;
            int currentColumn = 0;

            addReviewImageButton = new ImageButton()
            {
                ImageHorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = 80,
                ImageHeight = 60
            };

            // The event is invoked directly and its Task isn't awaited, so a handler must be
            // attached before the first click.
            addReviewImageButton.Clicked += (not, used) =>
            {
                AddReviewImageButtonClicked();
            };

            mainTicketReviewImageAndAddButtonGrid.Children.Add(addReviewImageButton, currentColumn, currentRow);

            mainTicketReviewStack.Children.Add(mainTicketReviewImageAndAddButtonGrid);

            // Binds through the inherited binding context; the property handler and
            // RefreshAddButtonVisibilityAndSource also set this value directly.
            mainTicketReviewStack.SetBinding(IsVisibleProperty, nameof(ViewModel.ShowMainReviewTicketImageUi));
        }

        void RefreshTicketReviewImagesView()
        {
            if (ViewModel != null)
            {
                RefreshReviewTicketImagesGrid();
                RefreshAddButtonVisibilityAndSource();
            }
        }

        /// <summary>
        /// Rebuilds from scratch: it removes all cells and rows, lays images left to right four per
        /// row, then puts the add button in the next free cell. For 5 images, row 0 fills and the
        /// fifth image takes row 1, column 0, so the add button lands at row 1, column 1. For
        /// exactly 4 images, the wrap after the fourth puts the button at row 1, column 0.
        /// </summary>
        void RefreshReviewTicketImagesGrid()
        {
            mainTicketReviewImageAndAddButtonGrid.Children.Clear();
            mainTicketReviewImageAndAddButtonGrid.RowDefinitions.Clear();
            xButtons.Clear();
            // Restores the first Auto row that clearing removed, so row 0 exists even with no
            // images and the add button then sits alone at row 0, column 0.
            mainTicketReviewImageAndAddButtonGrid.AddRow(GridLength.Auto);
            var hasReviewImages = ViewModel.TicketReviewImages.Count > 0;
            var currentRow = 0;
            var currentColumn = 0;

            if (hasReviewImages)
            {
                // The division is integer division done before the ceiling, so this is the count
                // divided by 4 rounded down, minus one. For 9 images, 9 / 4 = 2, which adds one
                // row after the first.
                var rowCount = (int)System.Math.Ceiling((double)(ViewModel.TicketReviewImages.Count / 4)) - 1;

                for (int i = 0; i < rowCount; i++)
                {
                    var rowDef = new RowDefinition() { Height = GridLength.Auto };
                    mainTicketReviewImageAndAddButtonGrid.RowDefinitions.Add(rowDef);
                }

                foreach (var ticketImage in ViewModel.TicketReviewImages)
                {
                    var imageLayout = CreateImageButtonLayout(ticketImage);
                    mainTicketReviewImageAndAddButtonGrid.Children.Add(imageLayout, currentColumn, currentRow);
                    currentColumn++;
                    if (currentColumn > 3)
                    {
                        currentColumn = 0;
                        currentRow++;
                    }
                }
            }

            mainTicketReviewImageAndAddButtonGrid.Children.Add(addReviewImageButton, currentColumn, currentRow);
        }

        /// <summary>
        /// Wraps one thumbnail and its X button in an AbsoluteLayout so the button overlaps the
        /// image's top. Both the image tap and the X click raise events carrying this image model.
        /// </summary>
        AbsoluteLayout CreateImageButtonLayout(TicketImageModel ticketImage)
        {
            var absoluteLayout = new AbsoluteLayout()
            {
                HeightRequest = 100,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            var ticketImageView = new Image()
            {
                Source = ImageSource.FromStream(() => new System.IO.MemoryStream(ticketImage.ImageAsByteArray)),
                VerticalOptions = LayoutOptions.FillAndExpand,
                Aspect = Aspect.AspectFit,
                Margin = 5
            };

            var tapGesture = new TapGestureRecognizer();
            tapGesture.Tapped += (not, used) =>
            {
                ViewImageClicked(ticketImage);
            };

            ticketImageView.GestureRecognizers.Add(tapGesture);
            // No layout flags are set for the image, so all four values are absolute: it starts at
            // x 0.5, y 0, in a 75 by 125 box.
            AbsoluteLayout.SetLayoutBounds(ticketImageView, new Rectangle(.5, 0, 75, 125));
            absoluteLayout.Children.Add(ticketImageView);

            var xButton = new StyledButton() { Text = "X", FontSize = 16, BackgroundColor = Color.IndianRed, CornerRadius = 15, TextColor = Color.White };
            xButton.Clicked += (not, used) =>
            {
                ReviewImageXButtonClicked(ticketImage);
            };

            // Bound to edit rights through the inherited binding context and hidden at first;
            // RefreshAddButtonVisibilityAndSource then sets its visibility explicitly through
            // xButtons.
            xButton.SetBinding(IsVisibleProperty, nameof(ViewModel.CanEditTicketReviewImages));
            xButton.IsVisible = false;


            // With PositionProportional, an X of 1 puts the button flush with the right edge and
            // 0.75 puts it three quarters across, while the 20 by 20 size stays absolute. On UWP
            // the corner radius also rises to 20.
            if (Container.Get<IDevice>().OperatingSystem == "UWP")
            {
                xButton.CornerRadius = 20;
                AbsoluteLayout.SetLayoutBounds(xButton, new Rectangle(0.75, 0, 20, 20));
                AbsoluteLayout.SetLayoutFlags(xButton, AbsoluteLayoutFlags.PositionProportional);
            }
            else
            {
                AbsoluteLayout.SetLayoutBounds(xButton, new Rectangle(1, 0, 20, 20));
                AbsoluteLayout.SetLayoutFlags(xButton, AbsoluteLayoutFlags.PositionProportional);
            }

            xButtons.Add(xButton);

            absoluteLayout.Children.Add(xButton);

            return absoluteLayout;
        }

        public void AddGap(Grid grid, int gapSize = 10, int row = 0)
        {
            var gapView = new BoxView()
            {
                HeightRequest = gapSize,
                Color = Color.Transparent
            };

            grid.Children.Add(gapView, 0, row);
        }

        public event Func<Task> AddReviewImageButtonClicked;
        public event Func<TicketImageModel, Task> ViewImageClicked;
        public event Func<TicketImageModel, Task> ReviewImageXButtonClicked;
    }
}
