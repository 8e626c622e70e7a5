/*
 * Extends the four-text image cell with a second image column, which moves both text columns one
 * place to the right.
 */
using Xamarin.Forms;

namespace SelveVia.Forms.Cells
{
    public class FourTextTwoImageCell : FourTextImageCell
    {
        protected Image Image2 { get; set; }
        protected ColumnDefinition Image2Column { get; private set; }

        /// <summary>
        /// The base constructor places the text in columns 2 and 3. Inserting the new column at
        /// index 1 then gives the order: image, second image, first text, second text.
        /// </summary>
        protected override int FirstTextColumnIndex => 2;
        protected override int SecondTextColumnIndex => 3;

        public FourTextTwoImageCell() : base() 
        {
            Image2Column = new ColumnDefinition();
            // This column shares the ImageColumnWidth path, so both image columns get the same
            // width.
            Image2Column.SetBinding(ColumnDefinition.WidthProperty, "ImageColumnWidth");
            innerGrid.ColumnDefinitions.Insert(1, Image2Column);

            Image2 = new Image()
            {
                Aspect = Aspect.AspectFit,
                HeightRequest = 40,
                WidthRequest = 40,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };

            Image2.SetBinding(Image.SourceProperty, nameof(Image2));

            innerGrid.Children.Add(Image2, 1, 0);
            // The second image spans both rows, like the first.
            Grid.SetRowSpan(Image2, 2);
        }
    }
}
