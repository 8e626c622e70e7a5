/*
 * Collects a handwritten signature on a landscape page and raises SignatureConfirmed once the
 * drawing passes a point-count check. The pad fills the top row of a three-column grid, and the
 * Clear and Accept buttons sit below it at left and right with a 20-unit spacer between them.
 * Orientation is set to landscape while the page is visible and back to portrait when it
 * disappears. After confirmation, callers read the drawing as PNG bytes through
 * GetSignatureAsByteArray.
 */
using System;
using System.IO;
using System.Linq;
using SignaturePad.Forms;
using SelveVia.Forms;
using SelveVia.Forms.Views;
using SelveVia.Interfaces;
using SelveVia.Managers;
using Xamarin.Forms;
using System.Threading.Tasks;

namespace SelveVia.Pages
{
	public class SignaturePadPage : SelveViaPageBase
	{
		protected SignaturePadView sigPad;

		public event EventHandler SignatureConfirmed;

		public SignaturePadPage()
		{
			CreateLayout();
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			SetOrientationToLandscape();
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();
			SetOrientationToPortrait();
		}

		void SetOrientationToLandscape()
		{
			Container.Get<IOrientation>().SetLandscape();
		}

		void SetOrientationToPortrait()
		{
			Container.Get<IOrientation>().SetPortrait();
		}

		void CreateLayout()
		{
			Title = Strings.Get("T_SignatureRequired_RegistrationFlow");

			var grid = CreateGrid();
			Content = grid;

			AddSignaturePad(grid);
			AddButtons(grid);
		}

		Grid CreateGrid()
		{
			var grid = new Grid
			{
				Padding = 10,
				RowDefinitions =
				{
					new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
					new RowDefinition { Height = GridLength.Auto }
				},
				ColumnDefinitions =
				{
					new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
					new ColumnDefinition { Width = new GridLength(20) },
					new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
				}
			};

			return grid;
		}

		void AddSignaturePad(Grid grid)
		{
			sigPad = new SignaturePadView
			{
				HorizontalOptions = LayoutOptions.Fill,
				VerticalOptions = LayoutOptions.Fill,
				StrokeWidth = 12,
			};
			// Columns 0 up to 3 and row 0 up to 1, so the pad spans all three columns of the top
			// row.
			grid.Children.Add(sigPad, 0, 3, 0, 1);
		}

		void AddButtons(Grid grid)
		{
			var clearButton = new StyledButton
			{
				Text = Strings.Get("T_ClearSignature_RegistrationFlow"),
				TextColor = Styling.AcceptRejectButtonTextColor,
				BackgroundColor = Styling.RejectButtonColor,
				AutomationId = "ClearSignature_Button"
			};
			clearButton.Clicked += HandleClearClicked;
			grid.Children.Add(clearButton, 0, 1);
				
			var acceptButton = new StyledButton
			{
				Text = Strings.Get("T_AcceptSignature_RegistrationFlow"),
				TextColor = Styling.AcceptRejectButtonTextColor,
				BackgroundColor = Styling.AcceptButtonColor,
				AutomationId = "AcceptSignature_Button"
			};
			acceptButton.Clicked += HandleAcceptClicked;
			grid.Children.Add(acceptButton, 2, 1);
		}

		void HandleAcceptClicked(object sender, EventArgs e)
		{
			// SignatureConfirmed is raised only when GetWhyIsInvalid returns null; otherwise its
			// message is shown in a popup.
			var invalidReason = GetWhyIsInvalid();
			if (!String.IsNullOrEmpty(invalidReason))
			{
				Container.Get<IPopup>().ShowMessage(invalidReason);
				return;
			}
			SignatureConfirmed?.Invoke(this, EventArgs.Empty);
		}

		string GetWhyIsInvalid()
		{
			// Points are summed over all strokes. For example, strokes of 80 and 60 points give
			// 140, which is below 150, so the signature is rejected as not distinct.
			var numPoints = sigPad.Strokes.Sum((item) => item.Count());
			if (numPoints == 0)
			{
				return Strings.Get("T_SignatureRequired_RegistrationFlow");
			}
			if (numPoints < 150)
			{
				return Strings.Get("T_SignatureNotDistinct_RegistrationFlow");
			}
			return null;
		}

		protected override bool OnBackButtonPressed()
		{
			// Returning true marks the hardware back press as handled, so back doesn't leave this
			// page.
			return true;
		}

		void HandleClearClicked(object sender, EventArgs e)
		{
			sigPad.Clear();
		}

		public async Task<byte[]> GetSignatureAsByteArray()
		{
			// The image stream is disposed once its bytes have been copied.
			using (var stream = await sigPad.GetImageStreamAsync(SignatureImageFormat.Png))
			{
				return ReadFully(stream);
			}
		}

		/// <summary>
		/// Copies the stream in 16 KB chunks until Read returns 0; an empty stream gives an empty
		/// array.
		/// </summary>
		public static byte[] ReadFully(Stream input)
		{
			var buffer = new byte[16 * 1024];
			using (var ms = new MemoryStream())
			{
				int read;
				while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
				{
					ms.Write(buffer, 0, read);
					ms.Flush();
				}
				return ms.ToArray();
			}
		}
	}
}
