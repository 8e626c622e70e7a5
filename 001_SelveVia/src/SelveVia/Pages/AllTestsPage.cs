/*
 * Builds a test picker: for every category returned by the test container it lists one labelled
 * switch per test name, filtered live by a search bar, and runs the selected test when the run
 * button is pressed. Typing in the search bar rebuilds the whole list, so testSwitches always
 * holds exactly the switches on screen. Running takes the first toggled switch, closes the modal
 * page and hands that switch's category and test name to the container.
 */
using SelveVia.Forms.Views;
using SelveVia.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SelveVia.Pages
{
	public class AllTestsPage : FlowGridPageBase
	{
		private ITestContainer Tests { get { return Container.Get<ITestContainer>(); } }

		public AllTestsPage() : base(true, true)
		{
			CreateLayout();

			BindingContext = new InternalViewModel();
		}

		/// <summary>
		/// The search bar and checkbox stack must exist before RefreshCheckboxes runs, since it
		/// reads searchBar.Text and clears checkboxStack.
		/// </summary>
		private void CreateLayout()
		{
			var searchbar = CreateSearchbar();
			MainStackLayout.Children.Add(searchbar);

			var scroll = CreateCheckboxStack();
			MainStackLayout.Children.Add(scroll);

			RefreshCheckboxes();

			AddBackNextButtons(HandleRunClicked, null, "Run selected");
		}

		private View CreateSearchbar()
		{
			searchBar = new SearchBar();

			searchBar.TextChanged += (not, used) =>
			{
				RefreshCheckboxes();
			};

			return searchBar;
		}

		List<SwitchWithLabel> testSwitches = new List<SwitchWithLabel>();
		/// <summary>
		/// Only the first toggled switch in display order is run, even if several are on; with none
		/// toggled a prompt is shown and nothing is popped.
		/// </summary>
		private async Task HandleRunClicked()
		{
			var toggledSwitch = testSwitches.FirstOrDefault(item => item.IsToggled);
			var viewModel = toggledSwitch?.BindingContext as IndividualTestViewModel;

			if (toggledSwitch == null)
			{
				await Container.Get<IPopup>().ShowMessage("Check a test to run");
			}
			else
			{
				await Container.Get<INavigation>().PopModalAsync();
				Tests.RunTest(viewModel.Category, viewModel.TestName);
			}
		}


		private class InternalViewModel : SelveVia.ViewModels.ViewModel
		{
			protected override void AddValidationRules()
			{
				//Nothing to validate right now.
			}
		}
		private class IndividualTestViewModel : SelveVia.ViewModels.ViewModel
		{
			public string Category { get; set; }			
			public string TestName { get; set; }

			protected override void AddValidationRules()
			{
				//Nothing to validate right now.
			}
		}

		StackLayout checkboxStack;
		SearchBar searchBar;
		/// <summary>
		/// Rebuilding creates fresh switches, so toggle states set before a search change are lost.
		/// Matching is a case-insensitive substring test: the search "tank" includes a test named
		/// "BigTankCheck", since both sides are lowercased first. Search text that is null or
		/// whitespace includes every test.
		/// </summary>
		private void RefreshCheckboxes()
		{
			var testNamesDictionary = Tests.GetTestNames();

			checkboxStack.Children.Clear();
			testSwitches.Clear();
			foreach (var keyValuePair in testNamesDictionary)
			{
				var categoryStack = new StackLayout();
				categoryStack.Margin = new Thickness(5, 0, 0, 0);

				foreach (var testName in keyValuePair.Value)
				{
					var lowercaseSearchTerm = searchBar.Text?.ToLowerInvariant();
					var shouldInclude = searchBar.Text.IsNullOrWhiteSpace();
					if (!shouldInclude)
					{
						shouldInclude = testName.ToLowerInvariant().Contains(lowercaseSearchTerm);
					}

					if (shouldInclude)
					{
						var viewModel = new IndividualTestViewModel();
						viewModel.TestName = testName;
						viewModel.Category = keyValuePair.Key;

						var checkbox = new SwitchWithLabel();
						checkbox.SetBinding(SwitchWithLabel.TextProperty, nameof(IndividualTestViewModel.TestName));
						checkbox.BindingContext = viewModel;
						testSwitches.Add(checkbox);
						categoryStack.Children.Add(checkbox);
					}
				}

				// Categories with no matching tests get no heading, and tapping a heading
				// collapses or expands the tests under it.
				if (categoryStack.Children.Count > 0)
				{
					var categoryLabel = new StyledLabel();
					categoryLabel.FontAttributes = FontAttributes.Bold;
					categoryLabel.Text = keyValuePair.Key;

					var tapper = new TapGestureRecognizer();
					categoryLabel.GestureRecognizers.Add(tapper);
					tapper.Tapped += (not, used) =>
					{
						categoryStack.IsVisible = !categoryStack.IsVisible;
					};

					checkboxStack.Children.Add(categoryLabel);
					checkboxStack.Children.Add(categoryStack);
				}
			}
		}

		private View CreateCheckboxStack()
		{
			checkboxStack = new StackLayout();

			return checkboxStack;
		}
	}
}
