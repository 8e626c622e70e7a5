/*
 * Builds a list cell with an image and five text labels, bound by name to the Image, Title,
 * Detail, Date, Type and Id properties of the binding context. They sit in a three-by-three grid.
 * The image fills the first column, the title and detail sit in the middle, and the date, id and
 * type are right-aligned in the last column. The file also holds a search-filter helper for
 * four-text view models, which can decide whether an item passes a filter.
 */
using System;
using Xamarin.Forms;
using SelveVia.Forms.Views;

namespace SelveVia.Forms.Cells
{
    public class FiveTextImageCell : ViewCell
    {
        public FiveTextImageCell()
        {
            View = CreateInnerGrid();
        }

        Grid CreateInnerGrid()
        {
            // The row weights 0.2, 0.1 and 0.1 give the top row half the height and each other row
            // a quarter. The first column is Auto, so it sizes to the image and its 0.1 has no
            // effect. The two star columns then share the rest of the width about 59 to 41 (0.5
            // against 0.35).
            Grid internalGrid = new Grid()
            {
                BackgroundColor = Styling.StyledListCellBackground,
                RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition { Height = new GridLength(0.2, GridUnitType.Star)},
                    new RowDefinition { Height = new GridLength(0.1, GridUnitType.Star)},
                    new RowDefinition { Height = new GridLength(0.1, GridUnitType.Star)},
                },
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition {Width = new GridLength(0.1, GridUnitType.Auto)},
                    new ColumnDefinition {Width = new GridLength(0.5, GridUnitType.Star)},
                    new ColumnDefinition {Width = new GridLength(0.35, GridUnitType.Star)}
                },
                Margin = new Thickness(0, 1)
        };

            var widgetImage = new Image
            {
                Aspect = Aspect.AspectFit,
                HeightRequest = 50,
                WidthRequest = 50,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
            };
            widgetImage.SetBinding(Image.SourceProperty, "Image");

            var titleLabel = new StyledLabel
            {
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                FontSize = 13,
                FontAttributes = FontAttributes.Bold,
            };
            titleLabel.SetBinding(Label.TextProperty, "Title");

            var detailLabel = new StyledLabel
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                FontSize = 11,
            };
            detailLabel.SetBinding(Label.TextProperty, "Detail");

            var dateLabel = new StyledLabel
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                HorizontalTextAlignment = TextAlignment.End,
                FontAttributes = FontAttributes.Bold,
                FontSize = 13
            };
            dateLabel.SetBinding(Label.TextProperty, "Date");

            var typeLabel = new StyledLabel
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                HorizontalTextAlignment = TextAlignment.End,
                FontSize = 11
            };

            typeLabel.SetBinding(Label.TextProperty, "Type");

            var idLabel = new StyledLabel
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                HorizontalTextAlignment = TextAlignment.End,
                FontSize = 11
            };

            idLabel.SetBinding(Label.TextProperty, "Id");

            // The arguments are left, right, top and bottom edges. So the image spans column 0
            // across rows 0 to 2, and the title spans only column 1 across rows 0 and 1.
            internalGrid.Children.Add(widgetImage, 0, 1, 0, 3);
            internalGrid.Children.Add(titleLabel, 1, 2, 0, 2);
            internalGrid.Children.Add(idLabel, 2, 1);
            internalGrid.Children.Add(detailLabel, 1, 2);
            internalGrid.Children.Add(dateLabel, 2, 0);
            internalGrid.Children.Add(typeLabel, 2, 2);

            return internalGrid;
        }
    }

    public static class IFourTextViewModelExtensions
    {
        /// <summary>
        /// When IsNullOrEmpty reports the search text as null or empty, this returns true, so every
        /// item passes an empty filter. Only the view model texts are lowercased here, so the
        /// caller must pass the search text already in lower case.
        /// </summary>
        public static bool Matches(this IFourTextViewModel vm, string toLowerText)
        {
            if(!toLowerText.IsNullOrEmpty())
            {
                // If a property is null, ?. yields null and the comparison with true is false. A
                // null text therefore never matches, and any single matching property is enough to
                // return true.
                return vm.TopLeftText?.ToLowerInvariant().Contains(toLowerText) == true
                    || vm.TopRightText?.ToLowerInvariant().Contains(toLowerText) == true
                    || vm.BottomLeftText?.ToLowerInvariant().Contains(toLowerText) == true
                    || vm.BottomRightText?.ToLowerInvariant().Contains(toLowerText) == true;
            }
            return true;
        }
    }
}
