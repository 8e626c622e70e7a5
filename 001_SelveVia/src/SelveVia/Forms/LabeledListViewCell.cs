/*
 * Lays out one list row as a grid with a bold title over a colored box and a detail text over
 * another box, bound to the item's Label and Detail. When the binding context becomes a
 * LabeledListItem, the row recomputes its height request from the label's line count and then
 * rebuilds its children according to the item's Formatting. The four views are created once and
 * reused, so rebinding only re-adds them. ShowsInDigitalView lists the same formatting cases that
 * RecreateChildren leaves empty.
 */
using SelveVia.ViewModels;
using SelveVia.Forms.Views;
using Xamarin.Forms;

namespace SelveVia.Forms
{
    public class LabeledListViewCell : Grid
    {
        private StyledLabel titleLabel;
        private Label detailLabel;
        private BoxView titleBoxView;
        private BoxView detailBoxView;
        
        public LabeledListViewCell()
        {
            titleLabel = new StyledLabel()
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = 14,
                FontAttributes = FontAttributes.Bold,
            };
            titleLabel.SetBinding(Label.TextProperty, "Label");
            titleBoxView = new BoxView { BackgroundColor = Styling.ListLabelBackgroundColor };

            detailLabel = new StyledLabel
            {
                TextColor = Styling.ListLabelTextColor,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = 12,
            };
            detailLabel.SetBinding(Label.TextProperty, "Detail");

            detailBoxView = new BoxView { BackgroundColor = Styling.ListDetailBackgroundColor };

            VerticalOptions = LayoutOptions.Fill;
            Padding = new Thickness(1, 3);
            this.RowDefinitions = new RowDefinitionCollection
            {
                new RowDefinition(){Height = new GridLength(1, GridUnitType.Star)},
            };
            // The star weights split 0.75 to 1.25, so the title column gets 0.75 / 2 = 37.5% of
            // the width inside the padding and the detail column 62.5%.
            this.ColumnDefinitions = new ColumnDefinitionCollection
            {
                new ColumnDefinition(){Width = new GridLength(.75, GridUnitType.Star)},
                new ColumnDefinition(){Width = new GridLength(1.25, GridUnitType.Star)},
            };
            BindingContextChanged += HandleBindingContextChanged;
        }

        void HandleBindingContextChanged(object sender, System.EventArgs e)
        {
            var labeledListItem = BindingContext as LabeledListItem;
            if (labeledListItem != null)
            {
                SetHeightRequest(labeledListItem);
                RecreateChildren(labeledListItem);
            }
        }

        /// <summary>
        /// Returns false for the print-only, inline, hyperlink and separator formats, which
        /// RecreateChildren renders as an empty row; every other format, SingleEntry included,
        /// counts as shown. item must not be null, since its Formatting is read directly.
        /// </summary>
        public static bool ShowsInDigitalView(LabeledListItem item)
        {
            switch (item.Formatting)
            {
                case FormattingOptions.SingleEntryPrintExclusive:
                case FormattingOptions.BoldSingleEntryPrintExclusive:
                case FormattingOptions.Inline:
                case FormattingOptions.Hyperlink:
                case FormattingOptions.Separator:
                    return false;
                default:
                    return true;
            }
        }

        private void RecreateChildren(LabeledListItem item)
        {
            if (Children != null)
            {
                // Clearing first keeps views from a previous binding out of the grid when a reused
                // row gets an item with a different format.
                Children.Clear();

                switch (item.Formatting)
                {
                    case FormattingOptions.SingleEntryPrintExclusive:
                    case FormattingOptions.BoldSingleEntryPrintExclusive:
                    case FormattingOptions.Inline:
                    case FormattingOptions.Hyperlink:
                    case FormattingOptions.Separator:
                        // These formats get no children, leaving an empty padded row at whatever
                        // height SetHeightRequest chose.
                        break;
                    case FormattingOptions.SingleEntry:
                            // SingleEntry spans the title box and label across the whole width and
                            // leaves out the detail views.
                            Children.Add(titleBoxView, 0, 2, 0, 1); //0,2 is Columns 0 to 1
                            Children.Add(titleLabel, 0, 2, 0, 1);
                            break;
                    default:
                        // All other formats put the title in column 0 and the detail in column 1,
                        // each label added after its box so it draws on top.
                        Children.Add(titleBoxView, 0, 0);
                        Children.Add(titleLabel, 0, 0);
                        Children.Add(detailBoxView, 1, 0);
                        Children.Add(detailLabel, 1, 0);
                        break;
                }
            }
        }

        private void SetHeightRequest(LabeledListItem item)
        {
            string label = item.Label;

            if (label != null)
            {
                // Counts separators, not lines: "A\nB\nC" splits into three parts, giving two
                // newlines and a height of 50 + 15 * 2 = 80. A null label leaves the previous
                // HeightRequest in place.
                int newlineCount = label.Split('\n').Length - 1;
                HeightRequest = 50 + 15 * newlineCount;
            }
        }
    }
}
