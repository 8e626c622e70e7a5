/*
 * Shows a tank picture with tappable valve markers laid over a 3x3 grid, and re-raises marker taps
 * as ValveTouched. The image spans all nine grid cells. Once a TankValvesViewModel becomes the
 * binding context, a ValveDiagramCell is added on top for each valve location that has a grid
 * position. InternalScale enlarges the grid and grows a transparent spacer above it, so the scaled
 * content moves down instead of overlapping the message label.
 */
using System;
using System.Collections.Generic;
using SelveVia.Content;
using SelveVia.Dto;
using SelveVia.Forms.Views;
using SelveVia.ViewModels;
using Xamarin.Forms;

namespace SelveVia.Views
{
	public class TankValvesView : StackLayout
	{
		Grid grid;
		public const double DefaultHeight = 240;
		BoxView aboveGridBox;

		/// <summary>
		/// Scale grows the grid about its center, so the grid extends (value - 1) × half its height
		/// upward, and the spacer takes that height. For example, a value of 1.5 with height 240
		/// gives a 60-unit spacer.
		/// </summary>
		public double InternalScale
		{
			set
			{
				grid.Scale = value;
				aboveGridBox.HeightRequest = (value - 1) * 0.5 * DefaultHeight;
			}
		}

		Image image;
		public event Action<ValveTypes> ValveTouched;

		List<ValveDiagramCell> valveDiagramCells;

		public TankValvesViewModel ViewModel => BindingContext as TankValvesViewModel;

		/// <summary>
		/// Children are added in display order: message label, spacer, then grid.
		/// </summary>
		public TankValvesView()
		{
			valveDiagramCells = new List<ValveDiagramCell>();
			BindingContextChanged += HandleBindingContextChanged;
			HorizontalOptions = LayoutOptions.Fill;
			Spacing = 0;

			CreateValveNotShownLabel();

			aboveGridBox = new BoxView();
			aboveGridBox.Color = Color.Transparent;
			Children.Add(aboveGridBox);

			CreateGrid();
			CreateTankGraphic();
			// The grid is 240 high and 168 wide (0.7 × 240).
			grid.HeightRequest = DefaultHeight;
			grid.WidthRequest = DefaultHeight * .7f;
		}

		void CreateValveNotShownLabel()
		{
			var label = new StyledLabel();
			label.Text = "The selected valve is not shown due to multiple configurations";
#pragma warning disable
			label.HorizontalOptions = LayoutOptions.CenterAndExpand;
#pragma warning restore
			label.HorizontalTextAlignment = TextAlignment.Center;
			label.FontSize = 13;
			label.TextColor = Color.Yellow;
			label.BackgroundColor = Color.Black;
			label.SetBinding(IsVisibleProperty, nameof(TankValvesViewModel.ShouldShowValveNotShownMessage));
			Children.Add(label);
		}

		void CreateGrid()
		{
			grid = new Grid()
			{
				RowSpacing = 1,
				Margin = 0,
				ColumnSpacing = 0,
#pragma warning disable
				HorizontalOptions = LayoutOptions.Center,
#pragma warning restore
				RowDefinitions = new RowDefinitionCollection()
				{
					new RowDefinition { Height = new GridLength(1, GridUnitType.Star)},
					new RowDefinition { Height = new GridLength(1, GridUnitType.Star)},
					new RowDefinition { Height = new GridLength(1, GridUnitType.Star)}
				},
				ColumnDefinitions = new ColumnDefinitionCollection()
				{
					new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star)},
					new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star)},
					new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star)}
				}
			};


			Children.Add(grid);
		}

		/// <summary>
		/// Valve cells are added only when the new context is a TankValvesViewModel.
		/// </summary>
		void HandleBindingContextChanged(object sender, EventArgs args)
		{
			if (ViewModel != null)
			{
				CreateValveCells();
			}
		}

		void CreateTankGraphic()
		{
			image = new Image();
			string imageEmbeddedPath = "SelveVia.Resources.embedded.tank-wf.png";
			image.Source = Container.Get<ContentManager>().Load(imageEmbeddedPath, this.GetType());
#pragma warning disable
			image.HorizontalOptions = LayoutOptions.Fill;
#pragma warning restore
			image.Aspect = Aspect.AspectFit;
			image.AutomationId = "ID_Tank View";
			// Spans 3 columns and 3 rows from the top-left. Valve cells added later to the same
			// grid draw over it.
			grid.Children.Add(image, 0, 3, 0, 3);
		}

		void CreateValveCells()
		{
			if (ViewModel == null)
			{
				throw new InvalidOperationException("ViewModel cannot be null!");
			}

			foreach (var valve in ViewModel.TankValveLocations)
			{
				TryAddValveToOverlayGrid(valve);
			}
		}

		void HandleValveTouched(ValveTypes valveType)
		{
			ValveTouched?.Invoke(valveType);
		}

		/// <summary>
		/// A row of -1 means the valve type has no grid position, and no cell is created for it.
		/// </summary>
		void TryAddValveToOverlayGrid(ValveInfoViewModel valve)
		{
			ValveDiagramCell.GetGridCell(valve.ValveType, out int row, out int col);
			if (row != -1)
			{
				// Each cell forwards its taps through HandleValveTouched and binds to its own
				// valve's view model; Add takes the column before the row.
				var cell = new ValveDiagramCell();
				cell.ValveTouched += HandleValveTouched;
				cell.BindingContext = valve;
				grid.Children.Add(cell, col, row);
				valveDiagramCells.Add(cell);
			}
		}
	}
}
