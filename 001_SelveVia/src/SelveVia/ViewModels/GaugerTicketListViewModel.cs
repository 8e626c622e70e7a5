/*
 * Backs a list row with four text slots and an image whose name is kept in ImageName.
 */
using SelveVia.Content;
using SelveVia.Forms.Cells;
using SelveVia.Managers;
using Xamarin.Forms;

namespace SelveVia.ViewModels
{
	public class GaugerTicketListViewModel : ViewModel, IFourTextImageViewModel, IFourTextViewModel
    {
        #region Public Properties

        public object BackingData { get; set; }

		public string ImageName
		{
			get => Get<string>();
			set => Set(value);
		}

		public ImageSource Image
		{
			get
			{
				// Loads the image anew on every read of Image and tags it with ImageName as its
				// automation ID.
				var image = Container.Get<ContentManager>().LoadGlobal(ImageName);
				image.AutomationId = ImageName;

				return image;
			}
		}

		public string AutomationId => ImageName;

		public string TopLeftText { get; set; }

		public string BottomLeftText { get; set; }

		public string TopRightText { get; set; }

		public string BottomRightText { get; set; }

		#endregion Public Properties

		public global::Xamarin.Forms.GridLength ImageColumnWidth => GridLength.Auto;

		/// <summary>
		/// Star widths split the space left after the auto-sized image column in proportion, so
		/// 0.45 against 0.4 gives this column about 53% of what the two take.
		/// </summary>
		public global::Xamarin.Forms.GridLength FirstTextColumnWidth => new GridLength(0.45, GridUnitType.Star);

		public global::Xamarin.Forms.GridLength SecondTextColumnWidth => new GridLength(0.4, GridUnitType.Star);

		protected override void AddValidationRules()
		{
		}
	}
}
