/*
 * Adds a caption and a text entry to a parent StackLayout, arranged according to the device idiom.
 * It returns both controls so the caller can set text, bindings and handlers on them.
 */
using Xamarin.Forms;

using SelveVia.Content;
using SelveVia.Forms.Views;

namespace SelveVia.Views
{
    public class Layouts
    {
        // Adds a label and entry field in a horizontal layout for a larger screen and a vertical layout for a smaller screen
        public static (StyledLabel Label, ExtendedEntry Entry) AddLabeledEntry(StackLayout parent)
        {
            StyledLabel label = new StyledLabel();
            ExtendedEntry entry = new ExtendedEntry();

            // Phone and every idiom other than Tablet stack the label directly above the entry in
            // the parent.
            switch (Device.Idiom)
            {
                case TargetIdiom.Phone:
                default:
                    parent.Children.Add(label);
                    parent.Children.Add(entry);
                    break;
                case TargetIdiom.Tablet:
                    // On tablets the label takes only its own width in an Auto column, and the
                    // entry fills the rest in a Star column, both on row 0. The label is centred
                    // vertically so it lines up with the entry.
                    Grid grid = new Grid
                    {
                        ColumnDefinitions = new ColumnDefinitionCollection
                        {
                            new ColumnDefinition { Width = GridLength.Auto },
                            new ColumnDefinition { Width = GridLength.Star },
                        },
                    };
                    label.VerticalOptions = LayoutOptions.Center;
                    label.VerticalTextAlignment = TextAlignment.Center;
                    grid.Children.Add(label);
                    grid.Children.Add(entry, 1, 0);
                    parent.Children.Add(grid);
                    break;
            }


            return (label, entry);
        }
    }
}
