/*
 * Shows a ticket's images as tappable thumbnails in a four-column grid followed by an add button,
 * plus a section that groups delivery tickets' images under one label per delivery ticket. The
 * layout is built once in the constructor. When the binding context becomes an
 * ITicketImagesViewModel, the view listens to its TicketImages collection and property changes,
 * rebuilds the grids, and then syncs the visibility of the add button, the X buttons and both
 * sections. User actions are not handled here but are raised as three events, two of which carry
 * the tapped TicketImageModel. The xButtons list is shared state that lets visibility updates
 * reach every X button built during a rebuild.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using SelveVia.Forms;
using SelveVia.Forms.Views;
using SelveVia.Interfaces;
using SelveVia.Managers;
using SelveVia.Models;
using SelveVia.Models.Interfaces;
using Microsoft.AppCenter.Crashes;
using System.Threading.Tasks;
using Xamarin.Forms;
using ImageButton = SelveVia.Forms.Views.ImageButton;


namespace SelveVia.Views
{
    public class TicketImagesView : StackLayout
    {

        #region Controls
        // UI elements
        StackLayout mainTicketStack;
        /// <summary>
        /// Holds the main ticket thumbnails and the add button, and is emptied and refilled on each
        /// rebuild.
        /// </summary>
        Grid mainTicketImageAndAddButtonGrid;
        Grid deliveryTicketGrid;
        /// <summary>
        /// Holds one nested grid per delivery ticket that has images, one per row.
        /// </summary>
        Grid innerDeliveryImageGrid;
        /// <summary>
        /// Created once and put back at the end of the main grid after each rebuild, so it survives
        /// Children.Clear.
        /// </summary>
        ImageButton addImageButton;

        /// <summary>
        /// Starts not running, and IsRunning follows the view model's IsActivityIndicatorVisible.
        /// </summary>
        ActivityIndicator activityIndicator;
        #endregion


        #region Properties 

        public ImageSource AddImageButtonImageSource { get; set; }

        /// <summary>
        /// Null whenever the binding context is absent or of another type; callers either check it
        /// or use ?. with false as the fallback.
        /// </summary>
        ITicketImagesViewModel ViewModel => BindingContext as ITicketImagesViewModel;

        #endregion

        #region Events

        /// <summary>
        /// Raised by the add button with ?.Invoke, so a tap does nothing when no handler is
        /// attached.
        /// </summary>
        public event Func<Task> AddImageButtonClicked;
        /// <summary>
        /// Raised with the model of the thumbnail that was tapped, in either section.
        /// </summary>
        public event Func<TicketImageModel, Task> ViewImageClicked;
        /// <summary>
        /// Raised with the model behind the X button that was clicked.
        /// </summary>
        public event Func<TicketImageModel, Task> XButtonClicked; 
        #endregion

        #region Fields

        /// <summary>
        /// Collects the X button of every thumbnail built since the last main grid rebuild, main
        /// and delivery alike, so RefreshAddButtonVisibilityAndSource can toggle them together.
        /// </summary>
        List<StyledButton> xButtons = new List<StyledButton>();

        #endregion

        #region Lifecycle 

        public TicketImagesView()
        {
            // Builds the controls before any binding context exists, so the refresh methods can
            // assume the grids and add button are non-null.
            CreateView();
        }

        protected override void OnBindingContextChanged()
        {
            // With no matching view model only the visibility sync below runs, which hides the add
            // button, the X buttons and both sections through the false fallbacks.
            if (ViewModel != null)
            {
                // Setup bindings and handlers
                ViewModel.TicketImages.CollectionChanged += HandleTicketImagesChanged;
                // Only three property names are handled and other changes are ignored; a change to
                // editability re-syncs visibility without rebuilding the thumbnails.
                ViewModel.PropertyChanged += (object sender, System.ComponentModel.PropertyChangedEventArgs args) =>
                {
                    switch (args.PropertyName)
                    {
                        case nameof(ViewModel.CanEditCurrentTicketImages):
                            RefreshAddButtonVisibilityAndSource();
                            break;
                        case nameof(ViewModel.IsActivityIndicatorVisible):
                            if (activityIndicator is object)
                            {
                                activityIndicator.IsRunning = ViewModel?.IsActivityIndicatorVisible ?? false;
                            }
                            break;
                        case nameof(ViewModel.ShowMainTicketImageUi):
                            mainTicketStack.IsVisible = ViewModel?.ShowMainTicketImageUi ?? false;
                            break;
                    }
                };

                // Builds thumbnails for the images already present, since CollectionChanged only
                // reports later changes.
                RefreshTicketImagesView();
            }

            RefreshAddButtonVisibilityAndSource();
        }

        #endregion

        #region Methods 

        /// <summary>
        /// Pushes the view model's editability and section flags onto the controls; with a null
        /// view model every flag reads false and the add button's image source becomes null.
        /// </summary>
        void RefreshAddButtonVisibilityAndSource()
        {
            addImageButton.IsVisible = ViewModel?.CanEditCurrentTicketImages ?? false;
            addImageButton.ImageSource = ViewModel?.AddImageButtonImage;
            
            mainTicketStack.IsVisible = ViewModel?.ShowMainTicketImageUi ?? false;
            deliveryTicketGrid.IsVisible = ViewModel?.ShowDeliveryTicketImageUi ?? false;

            // X buttons are built hidden, so this loop is what reveals them when editing is
            // allowed.
            foreach(var xButton in xButtons)
            {
                xButton.IsVisible = ViewModel?.CanEditCurrentTicketImages ?? false;
            }
        }

        /// <summary>
        /// Every change kind, whether add, remove or reset, triggers a full rebuild rather than an
        /// incremental update.
        /// </summary>
        void HandleTicketImagesChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RefreshTicketImagesView();

        }

        void CreateView()
        {
            // Children are added in the order indicator, main section, delivery section, so they
            // stack from top to bottom.
            activityIndicator = new ActivityIndicator
            {
                IsRunning = false,
                IsVisible = true,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Start
            };
            Children.Add(activityIndicator);

            //main ticket images

            mainTicketStack = new StackLayout()
            {
                Margin = new Thickness(2),
                VerticalOptions = LayoutOptions.Start
            };
            Children.Add(mainTicketStack);
            // Main Ticket Images View
            var mainTicketLabel = new StyledLabel
            {
                Text = Strings.Get(nameof(Strings.T_AssociatedImagesTitle_TicketImages)),
                VerticalOptions = LayoutOptions.Center,
                FontSize = Styling.LargeFontSize
            };
            mainTicketStack.Children.Add(mainTicketLabel);

            // Main Ticket Image Grid
            if (mainTicketImageAndAddButtonGrid == null)
            {
                // Four equal star columns, each a quarter of the width, give four thumbnails per
                // row.
                mainTicketImageAndAddButtonGrid = new Grid
                {
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(.25, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(.25, GridUnitType.Star)},
                        new ColumnDefinition { Width = new GridLength(.25, GridUnitType.Star)},
                        new ColumnDefinition { Width = new GridLength(.25, GridUnitType.Star)},
                    }
                };

                mainTicketImageAndAddButtonGrid.AddRow(GridLength.Auto);
                mainTicketImageAndAddButtonGrid.Margin = 5;
            }

            int gridRow = 0;
            int gridColumn = 0;

            // Add Image Button
            addImageButton = new ImageButton
            {
                ImageHorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = 80,
                ImageHeight = 60
            };

            addImageButton.Clicked += (_, e) =>
            {
                AddImageButtonClicked?.Invoke();
            };

            // This is the initial position only; RefreshIxleRiaImagesGrid moves the button to
            // the slot after the last image.
            mainTicketImageAndAddButtonGrid.Children.Add(addImageButton, gridColumn, gridRow);

            mainTicketStack.Children.Add(mainTicketImageAndAddButtonGrid);
            // Binds by property name on the inherited binding context, so it resolves once the
            // view model is set.
            mainTicketStack.SetBinding(IsVisibleProperty, new Binding(nameof(ViewModel.ShowMainTicketImageUi)));

            // Delivery Ticket Images View

            deliveryTicketGrid = new Grid()
            {
                Margin = new Thickness(2), RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition()
                    {
                        Height = GridLength.Auto
                    }
                }
            };

            var deliveryTicketLabel = new StyledLabel
            {
                Text = Strings.Get(nameof(Strings.T_DeliveryAssociatedImagesTitle_TicketImages)),
                VerticalOptions = LayoutOptions.Center,
                FontSize = Styling.LargeFontSize,
                Padding = new Thickness(5)
            };
            // The title sits in row 0, and the per-ticket grids go into row 1 below it.
            deliveryTicketGrid.Children.Add(deliveryTicketLabel, 0, 0);
            deliveryTicketGrid.SetBinding(IsVisibleProperty, new Binding(nameof(ViewModel.ShowDeliveryTicketImageUi)));

            // Filled by RefreshDeliveryTicketImagesGrid with one child grid per delivery ticket
            // that has images.
            innerDeliveryImageGrid = new Grid
            {
            };

            deliveryTicketGrid.Children.Add(innerDeliveryImageGrid, 0, 1);

            Children.Add(deliveryTicketGrid);
        }

        /// <summary>
        /// Refresh stack layouts for ticket and delivery tickets, then re-add non editable ticket images to both
        /// </summary>
        void RefreshTicketImagesView()
        {
            if (ViewModel != null)
            {
                // The main grid must be rebuilt first because it clears xButtons; in the reverse
                // order the delivery X buttons would be dropped from the list and left out of
                // visibility updates.
                RefreshIxleRiaImagesGrid();
                RefreshDeliveryTicketImagesGrid();
                // Runs last so the X buttons just created pick up the current editability.
                RefreshAddButtonVisibilityAndSource();
            }
        }

        void RefreshDeliveryTicketImagesGrid()
        {
            if (ViewModel.ShowDeliveryTicketImageUi)
            {
                // Clearing both the children and the row definitions discards the old per-ticket
                // grids before rebuilding.
                innerDeliveryImageGrid.Children.Clear();
                innerDeliveryImageGrid.RowDefinitions.Clear();

                var row = 0;
                foreach (var deliveryTicket in ViewModel.DeliveryTickets)
                {
                    // Delivery tickets without images get no grid and no row, so the rows stay
                    // contiguous; for tickets with 0, 3 and 2 images, the second and third take
                    // rows 0 and 1.
                    if (deliveryTicket.AssociatedImages.Count > 0)
                    {
                        var deliveryTicketGrid = CreateDeliveryTicketImageGrid(deliveryTicket);

                        innerDeliveryImageGrid.Children.Add(deliveryTicketGrid, 0, row);

                        row++;
                    }
                }
            }
            else
            {
                // When the delivery section is off, its whole outer grid is removed from this
                // layout instead of being cleared.
                if (deliveryTicketGrid != null)
                {
                    Children.Remove(deliveryTicketGrid);
                }
            }
        }

        void RefreshIxleRiaImagesGrid()
        {
            // This also removes the add button, which is put back at the end.
            mainTicketImageAndAddButtonGrid.Children.Clear();
            mainTicketImageAndAddButtonGrid.RowDefinitions.Clear();
            xButtons.Clear();

            // Restores the single auto row that Clear removed; row 0 is needed even with no images
            // so the add button has a place.
            mainTicketImageAndAddButtonGrid.AddRow(GridLength.Auto);

            var thereAreTicketImages = ViewModel.TicketImages.Count > 0;

            int gridRow = 0;
            int gridColumn = 0;

            if (thereAreTicketImages)
            {
                // Rows needed at four per row: 5 images give ceil(1.25) = 2, so one row is added
                // after the initial one, while 4 images give 1 and none is added.
                var numberOfRows = (int)System.Math.Ceiling(ViewModel.TicketImages.Count / 4.0);

                for (var i=0; i< numberOfRows-1;i++)
                {
                    var secondRow = new RowDefinition
                    {
                        Height = GridLength.Auto
                    };

                    mainTicketImageAndAddButtonGrid.RowDefinitions.Add(secondRow);
                }

                 // Add ticket images
                foreach (TicketImageModel ticketImage in ViewModel.TicketImages)
                {
                    AbsoluteLayout imageButton = CreateImageButtonLayout(ticketImage);

                    mainTicketImageAndAddButtonGrid.Children.Add(imageButton, gridColumn, gridRow);
                    
                    gridColumn++;
                    // Wraps after column 3, so images 1 to 4 fill row 0 and image 5 goes to column
                    // 0 of row 1.
                    if (gridColumn > 3)
                    {
                        gridColumn = 0;
                        gridRow++;
                    }
                }
            }

            // The add button takes the slot after the last image: (0,0) with no images, (1,1) with
            // 5 images, and (0,1) with exactly 4, since the column has already wrapped.
            mainTicketImageAndAddButtonGrid.Children.Add(addImageButton, gridColumn, gridRow);
        }

        /// <summary>
        /// Builds one delivery ticket's block, with a label in row 0 and a four-column thumbnail
        /// grid in row 1 that uses the same wrap rule as the main grid.
        /// </summary>
        private Grid CreateDeliveryTicketImageGrid(IImageContainingTicket deliveryTicket)
        {
            var deliveryTicketGrid = new Grid
            {
                RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition()
                    {
                        Height = GridLength.Auto
                    }
                }
            };

            var deliveryTicketLabel = new StyledLabel
            {
                Text = "Delivery Ticket " + deliveryTicket.SelveViaTicketNumber,
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
            };
            deliveryTicketGrid.Children.Add(deliveryTicketLabel, 0, 0);

            var innerImageGrid = new Grid
            {
                ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(.25, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(.25, GridUnitType.Star)},
                        new ColumnDefinition { Width = new GridLength(.25, GridUnitType.Star)},
                        new ColumnDefinition { Width = new GridLength(.25, GridUnitType.Star)},
                    },
                Margin = 5
            };

            innerImageGrid.AddRow(GridLength.Auto);

            // Placement starts at row 1 of the inner grid, so the first image lands at (0,1) and a
            // fifth at (0,2).
            int gridRow = 1;
            int gridColumn = 0;
            foreach (TicketImageModel ticketImage in deliveryTicket.AssociatedImages)
            {
                AbsoluteLayout imageButton = CreateImageButtonLayout(ticketImage);

                innerImageGrid.Children.Add(imageButton, gridColumn, gridRow);
                gridColumn++;
                if (gridColumn > 3)
                {
                    gridColumn = 0;
                    gridRow++;
                }
            }

            deliveryTicketGrid.Children.Add(innerImageGrid, 0, 1);

            return deliveryTicketGrid;
        }

        /// <summary>
        /// Wraps one image in an AbsoluteLayout with an X button pinned over its top edge; both
        /// raise this view's events with the given model.
        /// </summary>
        AbsoluteLayout CreateImageButtonLayout(TicketImageModel ticketImage)
        {
            // We're going to use something kind of special - an absolutelayout - to keep the X's from being the same 'size' as the images. Since other controls will only use what they
            // need and not fill the space, we need to leverage the absolute bits. Going to leave the setting of the button bounds in codebehind

            AbsoluteLayout ui = new AbsoluteLayout()
            {
                HeightRequest = 100,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            var image = new Image()
            {
                Source = ImageSource.FromStream(() => new System.IO.MemoryStream(ticketImage.ImageAsByteArray)),
                VerticalOptions = LayoutOptions.FillAndExpand,
                Aspect = Aspect.AspectFit,
                Margin = 5
            };

            var imagePressed = new TapGestureRecognizer();
            imagePressed.Tapped += (_, e) =>
            {
                ViewImageClicked?.Invoke(ticketImage);
            };

            image.GestureRecognizers.Add(imagePressed);
            // No layout flags are set for the image, so all four values are absolute: x 0.5, y 0,
            // 75 wide and 125 tall.
            AbsoluteLayout.SetLayoutBounds(image, new Rectangle(.5,0,75,125));
            ui.Children.Add(image);

            var xButton = new StyledButton
            {
                Text = "X",
                FontSize = 16,
                BackgroundColor = Color.IndianRed,
                CornerRadius = 15,
                TextColor = Color.White
            };
            xButton.Clicked += (_, e) =>
            {
                XButtonClicked?.Invoke(ticketImage);
            };

            // Starts hidden, and RefreshAddButtonVisibilityAndSource later sets its visibility
            // from the view model through the xButtons list.
            xButton.SetBinding(IsVisibleProperty, new Binding("CanEditCurrentTicketImages"));
            xButton.IsVisible = false;

            // The X button's position is proportional and its 20 by 20 size is absolute; x 1 puts
            // it at the right edge, while on UWP x 0.75 and a larger corner radius are used.
            if (Container.Get<IDevice>().OperatingSystem == "UWP")
            {
                xButton.CornerRadius = 20;
                AbsoluteLayout.SetLayoutBounds(xButton, new Rectangle(.75, 0, 20, 20));
                AbsoluteLayout.SetLayoutFlags(xButton, AbsoluteLayoutFlags.PositionProportional);
            }
            else
            {
                AbsoluteLayout.SetLayoutBounds(xButton, new Rectangle(1, 0, 20, 20));
                AbsoluteLayout.SetLayoutFlags(xButton, AbsoluteLayoutFlags.PositionProportional);
            }

            // Registering the button here is what lets later visibility updates reach it.
            xButtons.Add(xButton);
            ui.Children.Add(xButton);

            return ui;
        }

        /// <summary>
        /// Places a transparent BoxView gapSize tall in column 0 of the given row, giving blank
        /// vertical space in any grid.
        /// </summary>
        public void AddGap(Grid grid, int gapSize = 10, int row = 0)
        {
            var gap = new BoxView() { HeightRequest = gapSize, Color = Color.Transparent };
            grid.Children.Add(gap, 0, row);
        }

        #endregion
    }
}
