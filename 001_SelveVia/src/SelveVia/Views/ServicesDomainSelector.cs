/*
 * Lays out one grid row with a label on the left and a picker on the right, both bound to the
 * inherited BindingContext, which must expose DisplayText, DomainNames and
 * DomainNamesSelectedIndex. Each change of the picker's selected index raises
 * ServicesDomainChanged.
 */
using System;

using SelveVia.Forms;
using SelveVia.Forms.Views;
using Xamarin.Forms;

namespace SelveVia.Views
{
    #region ServicesDomainSelector
    /// <summary>
    /// Services domain selector.
    /// </summary>
    public class ServicesDomainSelector : Grid
    {
        #region Events
        /// <summary>
        /// Occurs when the selected services domain changes.
        /// </summary>
        public event EventHandler ServicesDomainChanged;
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes the <see cref="T:SelveVia.Views.ServicesDomainSelector"/> class.
        /// </summary>
        public ServicesDomainSelector()
        {
            this.VerticalOptions = LayoutOptions.Center;

            this.BackgroundColor = Styling.StyledListCellBackground;
            // Two equal star columns split the width in half, with the label in column 0 and the
            // picker in column 1.
            this.ColumnDefinitions = new ColumnDefinitionCollection 
            {
                new ColumnDefinition { Width = GridLength.Star },
                new ColumnDefinition { Width = GridLength.Star }
            };

            this.Padding = new Thickness(5, 0);

            var l = new StyledLabel
            {
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Start
            };
            // The binding names no source, so it resolves against whatever BindingContext the
            // parent sets or passes down.
            l.SetBinding(Label.TextProperty, new Binding("DisplayText", BindingMode.OneWay));

            this.Children.Add(l, 0, 0);

            var p = new ExtendedPicker()
            {
                HorizontalOptions = LayoutOptions.Fill
            };

            p.SetBinding(Picker.ItemsSourceProperty, new Binding("DomainNames", BindingMode.Default));
            p.SetBinding(Picker.SelectedIndexProperty, new Binding("DomainNamesSelectedIndex", BindingMode.Default));
            // Fires on any change of SelectedIndex, whether from a user pick or from a value
            // arriving through the binding.
            p.SelectedIndexChanged += (not, used) =>
            {
                // Passes null rather than EventArgs.Empty, so handlers must not read the args.
                this.ServicesDomainChanged?.Invoke(this, null);
            };
  
            // Uses the constant from Ids so UI tests can find the picker by a fixed id.
            p.AutomationId = Ids.Picker;

            this.Children.Add(p, 1, 0);
        }
        #endregion

        #region Properties
        /// <summary>
        /// Automation identifiers.
        /// </summary>
        public class Ids
        {
            public const string Picker = "ServicesPicker";
        }
        #endregion
    }
    #endregion
}
