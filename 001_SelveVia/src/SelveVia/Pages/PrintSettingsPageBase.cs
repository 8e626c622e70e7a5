/*
 * Builds a print-settings page that binds printer selection, paper, font, copy and layout controls
 * and document checkboxes to a PrintSettingsViewModel, and draws a scaled preview of the printer
 * and paper with SkiaSharp. The constructor creates the skeleton: a top options stack, then a
 * two-column grid with an options stack on the left. Derived pages then call the protected Add*
 * methods, which fill those containers, so those calls must come after construction. The preview
 * is redrawn when the binding context changes or when the view model reports a change to the
 * effective printer width, paper width or ticket-layout flag. On print, the checked boxes are
 * gathered per category into the view model before PrintClicked is awaited.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;

using Plugin.InputKit.Shared.Controls;

using SelveVia.Content;
using SelveVia.ErrorHandling;
using SelveVia.Forms;
using SelveVia.Forms.ValueConverters;
using SelveVia.Interfaces;
using SelveVia.Managers;
using SelveVia.Views;

using SkiaSharp;
using SkiaSharp.Views.Forms;

using Xamarin.Forms;

using ImageButton = SelveVia.Forms.Views.ImageButton;
using StyledButton = SelveVia.Forms.Views.StyledButton;
using StyledLabel = SelveVia.Forms.Views.StyledLabel;


namespace SelveVia.Pages
{
	public class PrintSettingsPageBase : FlowGridPageBase
	{
		/// <summary>
		/// Two equal star columns: options on the left, and in column 1 the printer preview once
		/// AddPrinterPaperSizeUi has run.
		/// </summary>
		Grid leftRightGrid;

		StackLayout topOptionsStack;

		StackLayout leftOptionsStack;

		/// <summary>
		/// Stays null until AddPrinterPaperSizeUi creates it, which is why redraw calls use the
		/// null-conditional operator.
		/// </summary>
		SKCanvasView printerImage;

		/// <summary>
		/// Null whenever BindingContext is not a PrintSettingsViewModel.
		/// </summary>
		ViewModels.PrintSettingsViewModel ViewModel => BindingContext as ViewModels.PrintSettingsViewModel;

		/// <summary>
		/// A Func&lt;Task&gt; rather than an EventHandler so HandlePrintClicked can await the
		/// handler's work.
		/// </summary>
		public event Func<Task> PrintClicked;

		public event EventHandler PrintPreviewClicked;

		public event EventHandler RefreshBluetoothButtonClicked;

		/// <summary>
		/// Keyed by category title, and each list's order is the document index reported on print.
		/// Dictionary.Add throws ArgumentException if the same title is added twice.
		/// </summary>
		Dictionary<string, List<DocumentPrintCheckBox>> printCheckBoxes = new Dictionary<string, List<DocumentPrintCheckBox>>();

		public PrintSettingsPageBase() : base(true, true)
		{
			CreateLayout();
			// Subscribed after the layout exists, so a context set later can redraw the preview.
			BindingContextChanged += HandleBindingContextChanged;
		}

		void HandleBindingContextChanged(object sender, EventArgs e)
		{
			// The preview reads the view model directly, so a new context needs a fresh paint.
			printerImage?.InvalidateSurface();

			if (ViewModel != null)
			{
				ViewModel.PropertyChanged += HandlePropertyChanged;
			}
		}

		/// <summary>
		/// Only these three properties change what HandleDrawPrinter draws, so other property
		/// changes skip the repaint.
		/// </summary>
		void HandlePropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			switch (e.PropertyName)
			{
				case nameof(ViewModels.PrintSettingsViewModel.EffectivePrinterWidth):
				case nameof(ViewModels.PrintSettingsViewModel.EffectivePaperWidthInInches):
				case nameof(ViewModels.PrintSettingsViewModel.EffectivePrintUsingTicketLayout):
					printerImage?.InvalidateSurface();
					break;
			}
		}

		protected virtual void CreateLayout()
		{
			Title = Managers.Strings.Get(nameof(SelveVia.Resource.T_PrintSettingsTitle_Printing));

			CreateLayoutViews();
		}

		void CreateLayoutViews()
		{
			// Children of MainStackLayout stack in insertion order: the top options come first,
			// then the grid. Document labels and rows added later appear below them.
			topOptionsStack = new StackLayout();
			MainStackLayout.Children.Add(topOptionsStack);

			leftRightGrid = new Grid();
			leftRightGrid.AddColumn(GridLength.Star);
			leftRightGrid.AddColumn(GridLength.Star);
			MainStackLayout.Children.Add(leftRightGrid);

			leftOptionsStack = new StackLayout();
			leftRightGrid.Children.Add(leftOptionsStack);
		}

		protected void AddPrintButton()
		{
			// The print action is wired as the "next" button of the shared back/next bar, with a
			// localized caption.
			AddBackNextButtons(HandlePrintClicked, nextText: Managers.Strings.Get(nameof(Resource.T_PrintButtonText_Printing)));
		}

		/// <summary>
		/// Example: category "A" has three boxes and boxes 0 and 2 are checked, so "A" maps to [0,
		/// 2]. Categories with nothing checked are left out. If no categories were registered at
		/// all, printing proceeds with an empty dictionary. If categories exist but none are
		/// checked, a message is shown instead.
		/// </summary>
		async Task HandlePrintClicked()
		{
			// Cleared first because the Add calls below would otherwise throw on a duplicate key
			// when print is pressed a second time.
			ViewModel.CategorizedDocumentsToPrint.Clear();
			var response = GeneralResponse.SuccessfulResponse;
			if (printCheckBoxes.Count > 0)
			{
				foreach (var categoryEntry in printCheckBoxes)
				{
					var categoryTitle = categoryEntry.Key;
					var checkBoxes = categoryEntry.Value;
					var checkedDocuments = new List<int>();
					for (var i = 0; i < checkBoxes.Count; i++)
					{
						var checkbox = checkBoxes[i];
						if (checkbox.IsChecked)
						{
							checkedDocuments.Add(i);
						}
					}
					if (checkedDocuments.Count > 0)
					{
						ViewModel.CategorizedDocumentsToPrint.Add(categoryTitle, checkedDocuments);
					}
				}
				if (ViewModel.CategorizedDocumentsToPrint.Count == 0)
				{
					response.Succeeded = false;
					response.Message = Managers.Strings.Get(nameof(Resource.T_PickDocumentsToPrint_Printing));
				}
			}
			if (!response.Succeeded)
			{
				// On failure the message is shown and PrintClicked is not raised.
				await Container.Get<IPopup>().ShowMessage(response.Message);
			}
			else
			{
				await PrintClicked();
			}
		}

		/// <summary>
		/// Adds the 3"/4" printer radio group, two-way bound to PrinterWidth, then the preview
		/// canvas, then the paper, font and copies controls. Each block's visibility follows its
		/// own view-model flag.
		/// </summary>
		protected void AddPrinterPaperSizeUi()
		{
			RadioButtonGroupView radioButtonGroup;
			leftOptionsStack.Children.Add(
				radioButtonGroup = new RadioButtonGroupView
				{
					Margin = new Thickness(0, 5, 0, 0),
					Spacing = 0,
				}
				.Assign(x => x.SetBinding(RadioButtonGroupView.SelectedItemProperty, nameof(ViewModels.PrintSettingsViewModel.PrinterWidth), BindingMode.TwoWay))
				.Assign(x => x.SetBinding(IsVisibleProperty, nameof(ViewModels.PrintSettingsViewModel.ShowPrinterPaperWidthUi))));
			radioButtonGroup.Children.Add(new StyledLabel
			{
				Text = Managers.Strings.Get(nameof(SelveVia.Resource.T_PrinterSizeLabel_Printing))
			});

			radioButtonGroup.Children.Add(new StyledRadioButton
			{
				Text = Managers.Strings.Format(nameof(SelveVia.Resource.T_PrinterSizeInches_Printing), "3"),
				Value = ViewModels.PrinterInches.Three
			});
			radioButtonGroup.Children.Add(new StyledRadioButton
			{
				Text = Managers.Strings.Format(nameof(SelveVia.Resource.T_PrinterSizeInches_Printing), "4"),
				Value = ViewModels.PrinterInches.Four
			});

			printerImage = new SKCanvasView();
			printerImage.PaintSurface += HandleDrawPrinter;
			// The preview is placed beside the options, in the second grid column.
			leftRightGrid.Children.Add(printerImage, column: 1, row: 0);


			AddPaperSizeUi();
			AddFontSizeUi();
			AddNumberOfDocumentsToPrintUi();
		}

		void AddPaperSizeUi()
		{
			var title = Managers.Strings.Get("T_Paper Size");
			var bindingContext = nameof(ViewModels.PrintSettingsViewModel.PaperWidthInchesDisplay);
			// Paper width moves in 1/8-inch steps clamped to 3–4 inches. For example, 3.875 +
			// 0.125 gives 4, and a further plus leaves it at 4.
			var plusMinusUi = CreatePlusMinusButtons(title: title, plusClick: () => ViewModel.PaperWidthInInches = System.Math.Min(4, ViewModel.PaperWidthInInches + 0.125m),
				minusClick: () => ViewModel.PaperWidthInInches = System.Math.Max(3, ViewModel.PaperWidthInInches - 0.125m), labelTextBinding: bindingContext);
			plusMinusUi.SetBinding(IsVisibleProperty, nameof(ViewModels.PrintSettingsViewModel.ShowPaperWidthUi));
			leftOptionsStack.Children.Add(plusMinusUi);
		}

		void AddFontSizeUi()
		{
			var title = Managers.Strings.Get("T_Font Size");
			var bindingContext = nameof(ViewModels.PrintSettingsViewModel.FontSizeDisplay);
			// Font size moves by 1 within 4–20.
			var plusMinusUi = CreatePlusMinusButtons(title: title, plusClick: () => ViewModel.FontSize = (int)System.Math.Min(20, ViewModel.FontSize + 1), 
				minusClick: () => ViewModel.FontSize = (int)System.Math.Max(4, ViewModel.FontSize - 1), labelTextBinding: bindingContext);
			plusMinusUi.SetBinding(IsVisibleProperty, nameof(ViewModels.PrintSettingsViewModel.ShowFontSizePicker));
			leftOptionsStack.Children.Add(plusMinusUi);
		}

		void AddNumberOfDocumentsToPrintUi()
		{
			var title = Managers.Strings.Get(nameof(Resource.T_CopiesToPrint_Printing));
			var bindingContext = nameof(ViewModels.PrintSettingsViewModel.NumberOfCopies);
			// Copies move by 1 within 1–9. The label binds directly to NumberOfCopies rather than
			// to a display string.
			var plusMinusUi = CreatePlusMinusButtons(title: title, plusClick: () => ViewModel.NumberOfCopies = System.Math.Min(9, ViewModel.NumberOfCopies + 1), 
				minusClick: () => ViewModel.NumberOfCopies = System.Math.Max(1, ViewModel.NumberOfCopies - 1), labelTextBinding: bindingContext);
			plusMinusUi.SetBinding(IsVisibleProperty, nameof(ViewModels.PrintSettingsViewModel.ShowNumberOfCopiesUi));
			leftOptionsStack.Children.Add(plusMinusUi);
		}

		/// <summary>
		/// Builds a two-row grid: the title spans all three columns on the first row, and the
		/// second row holds minus, the bound value label, and plus. The label's binding path
		/// resolves against the page's inherited binding context.
		/// </summary>
		static Grid CreatePlusMinusButtons(string title, Action plusClick, Action minusClick, string labelTextBinding)
		{
			var gridLayout = new Grid
			{
				RowSpacing = 0,
				ColumnSpacing = 0,
				ColumnDefinitions = new ColumnDefinitionCollection
				{
					new ColumnDefinition { Width = GridLength.Auto },
					new ColumnDefinition { Width = GridLength.Star },
					new ColumnDefinition { Width = GridLength.Auto }
				},
				RowDefinitions = new RowDefinitionCollection
				{
					new RowDefinition { Height = GridLength.Auto },
					new RowDefinition { Height = GridLength.Auto }
				}
			};

			gridLayout.Children.Add(new StyledLabel
			{
				Text = title
			}, 0, 0);
			// Last() is the title label just added, so it spans the full width.
			Grid.SetColumnSpan(gridLayout.Children.Last(), 3);

			gridLayout.Children.Add(new StyledButton
			{
				Text = "-",
				WidthRequest = 40,
				HeightRequest = 40,
				VerticalOptions = LayoutOptions.Center,
				Command = new Command(not => minusClick())
			}, 0, 1);

			gridLayout.Children.Add(
				new StyledLabel
				{
					FontSize = Styling.LargeFontSize,
					HorizontalOptions = LayoutOptions.Center,
					VerticalOptions = LayoutOptions.Center,
					HorizontalTextAlignment = TextAlignment.Center,
					VerticalTextAlignment = TextAlignment.Center
				}
				.Assign(x => x.SetBinding(Label.TextProperty, labelTextBinding)), 1, 1);

			gridLayout.Children.Add(new StyledButton
			{
				Text = "+",
				WidthRequest = 40,
				HeightRequest = 40,
				VerticalOptions = LayoutOptions.Center,
				Command = new Command(not => plusClick())
			}, 2, 1);
			return gridLayout;
		}

		/// <summary>
		/// Drawing works in a fixed 155×208 design space, scaled uniformly by the smaller of the
		/// two ratios so the whole picture fits. For example, a 310×624 canvas gives scaleX 2 and
		/// scaleY 3, so scale 2 and the width limits the drawing.
		/// </summary>
		void HandleDrawPrinter(object sender, SKPaintSurfaceEventArgs e)
		{
			var info = e.Info;
			var surface = e.Surface;
			var canvas = surface.Canvas;

			canvas.Clear();

			if (BindingContext is ViewModels.PrintSettingsViewModel viewModel)
			{
				var printerWidth = 0f;
				var paperWidth = 0f;
				var paperStartX = 0f;
				var printerAreaWidth = 155f;
				var printerAreaHeight = 208f;
				var scaleX = info.Width / printerAreaWidth;
				var scaleY = info.Height / printerAreaHeight;
				var scale = System.Math.Min(scaleX, scaleY);

				canvas.Scale(scale);

				// Body widths are in design units. Any other enum value leaves printerWidth at 0.
				switch (viewModel.EffectivePrinterWidth)
				{
					case ViewModels.PrinterInches.Three:
						printerWidth = 115f;
						break;

					case ViewModels.PrinterInches.Four:
						printerWidth = 147f;
						break;
				}

				//draw the printer
				var printerBodyFill = new SKPaint
				{
					Color = new SKColor(128, 128, 128, 255),
					IsStroke = false
				};

				var printerBodyOutline = new SKPaint
				{
					Color = new SKColor(0, 0, 0, 255),
					IsStroke = true,
					StrokeWidth = 4
				};

				// The fill is drawn before the outline so the 4-unit stroke stays visible on top.
				canvas.DrawRect(2, 140, printerWidth, 60, printerBodyFill);
				canvas.DrawRect(2, 140, printerWidth, 60, printerBodyOutline);

				//draw the paper line
				var paperFill = new SKPaint
				{
					Color = new SKColor(255, 255, 255, 255),
					IsStroke = false
				};
				var paperOutline = printerBodyOutline;

				// The paper uses 32 units per inch: 3 inches gives 96 and 4 inches gives 128.
				paperWidth = ((float)viewModel.EffectivePaperWidthInInches) * (27 + 5);

				// Centers the paper over the body. For example, a 115-unit body with 3-inch paper
				// gives 57.5 − 48 = 9.5.
				paperStartX = (printerWidth / 2) - ((27 + 5) * ((float)viewModel.EffectivePaperWidthInInches)) / 2;

				// The paper runs from y 4 to 164, overlapping the body top at 140. It is drawn
				// after the body, so it appears to come out of the printer.
				canvas.DrawRect(paperStartX, 4, paperWidth, 160, paperFill);
				canvas.DrawRect(paperStartX, 4, paperWidth, 160, paperOutline);

				//draw the line layout
				var leftX = paperStartX + 9;
				var paperInnerTopY = 18f;

				if (ViewModel.EffectivePrintUsingTicketLayout)
				{
					var rightX = paperStartX + paperWidth - 9;

					// Maps 0–100% onto the inner paper width. For example, with leftX 18.5 and
					// rightX 96.5, 50% gives 57.5.
					float PercentageX(float percentage)
					{
						return leftX + (rightX - leftX) * percentage / 100f;
					}

					// Each divider is 20 units tall, matching one ticket row, and starts at the
					// given row offset.
					void VerticalLineAt(float percentage, float yOffset)
					{
						var x = PercentageX(percentage);
						canvas.DrawLine(x, paperInnerTopY + yOffset, x, paperInnerTopY + yOffset + 20, paperOutline);
					}

					// There are six 20-unit rows in two groups of three, with the 60–80 band left
					// empty as a gap between the groups.
					var ticketSections = new[]
					{
						new SKRect(leftX, paperInnerTopY, rightX, paperInnerTopY + 20),
						new SKRect(leftX, paperInnerTopY + 20, rightX, paperInnerTopY + 40),
						new SKRect(leftX, paperInnerTopY + 40, rightX, paperInnerTopY + 60),
						new SKRect(leftX, paperInnerTopY + 80, rightX, paperInnerTopY + 100),
						new SKRect(leftX, paperInnerTopY + 100, rightX, paperInnerTopY + 120),
						new SKRect(leftX, paperInnerTopY + 120, rightX, paperInnerTopY + 140),
					};

					foreach (var ticketSection in ticketSections)
					{
						canvas.DrawRect(ticketSection, paperOutline);
					}

					// These dividers split the rows into fields, for example the third row at 30%
					// and 75%.
					VerticalLineAt(75, 0);
					VerticalLineAt(75, 20);
					VerticalLineAt(30, 40);
					VerticalLineAt(75, 40);

					VerticalLineAt(25, 100);
					VerticalLineAt(50, 100);
					VerticalLineAt(75, 100);
					VerticalLineAt(50, 120);
				}
				else
				{
					// Line lengths are in design units at 4-inch paper, and a 0 entry leaves a
					// blank line. Each entry advances the y position by 12.
					var lines = new[]
					{
						107,
						87,
						105,
						0,
						60,
						60,
						60,
						0,
						80,
						80,
						66,
						92
					};

					// Shortens every line by 32 units per inch below 4. At 3 inches the offset is
					// 32, so the 107 line becomes 75, which fits inside the 78-unit inner width of
					// 96-unit paper.
					var offsetToMatchPaperWidth = 32 * (float)(4 - viewModel.EffectivePaperWidthInInches);

					var textY = paperInnerTopY;

					foreach (var line in lines)
					{
						if (line > 0)
						{
							var start = new SKPoint(leftX, textY);
							var end = new SKPoint(start.X + line - offsetToMatchPaperWidth, textY);
							canvas.DrawLine(start, end, paperOutline);
						}
						textY += 12;
					}
				}
			}
		}

		protected void AddPrintPreviewButton()
		{
			// The null-conditional invoke lets this button do nothing when no handler is attached.
			MainStackLayout.Children.Add(new StyledButton
			{
				Text = "[Debug]Print Preview",
				Command = new Command(not => PrintPreviewClicked?.Invoke(this, null))
			});
		}


		/// <summary>
		/// Fills the top stack with a no-printer warning and a refresh button, plus device and type
		/// pickers. The whole block's visibility follows ShowPrinterSelectionUi.
		/// </summary>
		protected void AddPrinterSelectionAndDeviceUi()
		{
			var printerSelectionStack = new StackLayout();
			topOptionsStack.Children.Add(printerSelectionStack);

			printerSelectionStack.SetBinding(IsVisibleProperty, nameof(ViewModels.PrintSettingsViewModel.ShowPrinterSelectionUi));

			var noPrinterWarningGrid = new Grid
			{
				ColumnDefinitions = new ColumnDefinitionCollection
				{
					new ColumnDefinition { Width = GridLength.Star },
					new ColumnDefinition { Width = GridLength.Auto }
				}
			};

			// Shown only when the view model reports no Bluetooth devices.
			noPrinterWarningGrid.SetBinding(IsVisibleProperty, nameof(ViewModels.PrintSettingsViewModel.ShowNoBluetoothDevicesMessage));

			printerSelectionStack.Children.Add(noPrinterWarningGrid);

			var textMessage = new StyledWarning
			{
				Text = Managers.Strings.Get(nameof(SelveVia.Resource.T_NoPrinterDetected_Printing)),
				HorizontalOptions = LayoutOptions.FillAndExpand
			};
			noPrinterWarningGrid.Children.Add(textMessage, column: 0, row: 0);

			var refreshBluetoothButton = new ImageButton
			{
				ImageSource = Container.Get<ContentManager>().LoadGlobal("Refresh.png")
			};
			refreshBluetoothButton.Clicked += (not, used) => RefreshBluetoothButtonClicked.Invoke(this, null);
			noPrinterWarningGrid.Children.Add(refreshBluetoothButton, column: 1, row: 0);

			var printerPickerStack = new StackLayout();
			printerSelectionStack.Children.Add(printerPickerStack);

			// Bound to the same flag through InverterConverter, so exactly one of the warning or
			// the pickers is visible.
			printerPickerStack.SetBinding(IsVisibleProperty, nameof(ViewModels.PrintSettingsViewModel.ShowNoBluetoothDevicesMessage), converter: new InverterConverter());


			printerPickerStack.Children.Add(new StyledLabel
			{
				Text = Managers.Strings.Get(nameof(SelveVia.Resource.T_SelectPrinter_Printing))
			});

			// The device list and the selection are both bound to the view model.
			printerPickerStack.Children.Add(new FullPagePickerStandard()
				.Assign(x => x.SetBinding(FullPagePickerStandard.ItemsSourceProperty, nameof(ViewModels.PrintSettingsViewModel.AvailablePrinterDevices)))
				.Assign(x => x.SetBinding(FullPagePickerStandard.SelectedItemProperty, nameof(ViewModels.PrintSettingsViewModel.SelectedPrinterDevice))));

			AddGap(5, printerPickerStack);

			// The type label and its picker share ShowPrinterTypePicker, so they appear and hide
			// together.
			printerPickerStack.Children.Add(new StyledLabel
			{
				Text = Managers.Strings.Get(nameof(SelveVia.Resource.T_SelectDeviceType_Printing))
			}
			.Assign(x => x.SetBinding(IsVisibleProperty, nameof(ViewModels.PrintSettingsViewModel.ShowPrinterTypePicker))));

			printerPickerStack.Children.Add(new FullPagePickerStandard
			{
			}.Assign(x => x.SetBinding(FullPagePickerStandard.ItemsSourceProperty, nameof(ViewModels.PrintSettingsViewModel.PrinterTypes)))
			.Assign(x => x.SetBinding(FullPagePickerStandard.SelectedItemProperty, nameof(ViewModels.PrintSettingsViewModel.SelectedPrinterType)))
			.Assign(x => x.SetBinding(IsVisibleProperty, nameof(ViewModels.PrintSettingsViewModel.ShowPrinterTypePicker))));
		}

		/// <summary>
		/// The Ticket and Receipt options are shown with icons, and the selection is two-way bound
		/// to TicketPrintLayout. Its value feeds the preview through
		/// EffectivePrintUsingTicketLayout.
		/// </summary>
		protected void AddPrintLayoutUi()
		{
			var radioButtonGroup = new RadioButtonGroupExtended();
			radioButtonGroup.Children.Add(new StyledLabel { Text = Managers.Strings.Get(nameof(SelveVia.Resource.T_PrintLayout_Printing)) });

			radioButtonGroup.SetBinding(RadioButtonGroupView.SelectedItemProperty, nameof(ViewModels.PrintSettingsViewModel.TicketPrintLayout), BindingMode.TwoWay);
			radioButtonGroup.SetBinding(IsVisibleProperty, nameof(ViewModels.PrintSettingsViewModel.ShowTicketLayoutPrintUi));
			radioButtonGroup.AddOptionWithIcon(ViewModels.TicketPrintLayout.Ticket, Container.Get<ContentManager>().LoadGlobal("TicketPrint.png"));
			radioButtonGroup.AddOptionWithIcon(ViewModels.TicketPrintLayout.Receipt, Container.Get<ContentManager>().LoadGlobal("ReceiptPrint.png"));
			leftOptionsStack.Children.Add(radioButtonGroup);
		}
		

		/// <summary>
		/// Appends a bold heading to the end of MainStackLayout and returns it so the caller can
		/// adjust it further.
		/// </summary>
		public StyledLabel AddDocumentSelectionInfoLabel()
		{
			var text = Managers.Strings.Get(nameof(Resource.T_SelectDocuments_Printing));
			var label = new StyledLabel
			{
				Text = text,
				AutomationId = "DocumentSelectionLabel",
				FontSize = Styling.LargeFontSize,
				FontAttributes = FontAttributes.Bold
			};
			MainStackLayout.Children.Add(label);
			return label;
		}

		/// <summary>
		/// Adds a titled block of numbered checkboxes, four per row. For example, 10 items give
		/// rows of 4, 4 and 2 labelled "1/10" to "10/10". The list is registered under the title so
		/// HandlePrintClicked can read it.
		/// </summary>
		public List<DocumentPrintCheckBox> AddDocumentSelectionUi(string title, int numberOfItems)
		{
			AddGap(6);

			StackLayout stack = null;

			MainStackLayout.Children.Add(new StyledLabel
			{
				Text = title
			});

			var adjustments = new List<DocumentPrintCheckBox>();
			var checkBoxes = new List<DocumentPrintCheckBox>();
			printCheckBoxes.Add(title, checkBoxes);

			for (var i = 0; i < numberOfItems; i++)
			{
				// A new row starts at every fourth item, and i = 0 always creates the first, so
				// stack is set before use. With zero items only the title is added and an empty
				// list is registered, which counts as nothing checked.
				if (i % 4 == 0)
				{
					stack = CreateDocumentStack();
				}

				var checkbox = new DocumentPrintCheckBox
				{
					Text = $"{i + 1}/{numberOfItems}",
					HeightRequest = 140,
					WidthRequest = 110
				};
				stack.Children.Add(checkbox);

				checkBoxes.Add(checkbox);
			}

			return checkBoxes;
		}

		/// <summary>
		/// Each row is appended to MainStackLayout when created, so the rows follow the title in
		/// order.
		/// </summary>
		StackLayout CreateDocumentStack()
		{
			var stack = new StackLayout();
			stack.Orientation = StackOrientation.Horizontal;
			stack.HorizontalOptions = LayoutOptions.Start;
			MainStackLayout.Children.Add(stack);
			return stack;
		}
	}
}
