/*
 * Builds a list cell with a title and detail stacked on the left and a toggle switch on the right,
 * bound to Title, Detail and IsSelected on the binding context. CreateLayout builds the whole view
 * and assigns it to View, so calling it again replaces the previous layout. The base constructor
 * builds the plain layout. WellCellInvertSelection then calls CreateLayout(true), which swaps in a
 * layout whose switch binding passes through InverterConverter.
 */
using SelveVia.Forms.ValueConverters;
using SelveVia.Forms.Views;
using SelveVia.ViewModels;
using SelveVia.Views;
using Xamarin.Forms;

namespace SelveVia.Forms.Cells
{
    public class TwoTextSelectableCell : ViewCell
    {
        public TwoTextSelectableCell()
        {
            CreateLayout(false);
        }

        /// <summary>
        /// Null when the binding context is missing or is not a MultiSelectViewModel.
        /// </summary>
        private MultiSelectViewModel ViewModel
        {
            get
            {
                return BindingContext as MultiSelectViewModel;
            }
        }

        /// <summary>
        /// Each call creates fresh labels, a fresh switch and fresh grids; nothing is reused from
        /// an earlier call.
        /// </summary>
        protected void CreateLayout(bool invertSelection)
        {
            var innerGrid = CreateGrid(invertSelection);
            
            var contentView = new ContentView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(0.5),
                Content = innerGrid
            };
            
            View = contentView;
        }

        private Grid CreateGrid(bool invertSelection)
        {
            // Two half-star rows give the title and the detail equal shares of the fixed 60-unit
            // row, about 30 units each.
            var textGrid = new Grid
            {
                BackgroundColor = Color.Transparent,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(0),
                RowDefinitions =
                {

                    new RowDefinition { Height = new GridLength(0.5, GridUnitType.Star) },
                    new RowDefinition { Height = new GridLength(0.5, GridUnitType.Star) }
                }
            };

            var titleLabel = new StyledLabel
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                FontSize = 13,
                FontAttributes = FontAttributes.Bold
            };
            titleLabel.SetBinding(StyledLabel.TextProperty, "Title");
            
            var detailLabel = new StyledLabel
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                FontSize = 13,
                FontAttributes = FontAttributes.Bold
            };
            detailLabel.SetBinding(StyledLabel.TextProperty, "Detail");

            var switchToggle = new ExtendedToggleSwitch();

            // The choice is made once here; changing it later needs a new layout built through
            // CreateLayout.
            if(invertSelection)
            {
                switchToggle.SetBinding(ExtendedToggleSwitch.IsToggledProperty, "IsSelected", BindingMode.Default,
                    new InverterConverter());
            }
            else
            {
                switchToggle.SetBinding(ExtendedToggleSwitch.IsToggledProperty, "IsSelected");
            }

            // End places the switch at the bottom of its 60-unit row.
            switchToggle.HorizontalOptions = LayoutOptions.Center;
            switchToggle.VerticalOptions = LayoutOptions.End;
            
            // Columns split the width 0.8 to 0.2, so of 250 usable units the text gets 200 and the
            // switch 50.
            var innerGrid = new Grid
            {
                BackgroundColor = Styling.StyledListCellBackground,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(1, 3),

                // The two columns have relative widths
                ColumnDefinitions =
                {
                   new ColumnDefinition { Width = new GridLength(0.8, GridUnitType.Star) },
                   new ColumnDefinition { Width = new GridLength(0.2, GridUnitType.Star) }
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(60)}
                },
                Margin = new Thickness(0, 1),
                Children =
                {
                    { textGrid, 0, 0 },
                        { switchToggle, 1, 0 }
                }
            };
            
            // The labels are added after the outer grid is built, but textGrid is the same
            // instance already placed in it, so they still appear.
            textGrid.Children.Add(titleLabel, 0, 0);
            textGrid.Children.Add(detailLabel, 0, 1);

            return innerGrid;
        }
    }

    public class WellCellInvertSelection : TwoTextSelectableCell
    {
        public WellCellInvertSelection()
        {
            // By now the base constructor has already built a non-inverted layout; this call
            // replaces it.
            CreateLayout(true);
        }
    }
}
