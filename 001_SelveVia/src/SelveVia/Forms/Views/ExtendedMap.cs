/*
 * Extends the map with bindable center and radius properties and moves the visible region whenever
 * either property changes. The constructor fixes the requested size, turns off scrolling and hooks
 * the change handler. The map moves only after one of these two values is set to something new,
 * not at construction.
 */
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace SelveVia.Forms.Views
{
    public class ExtendedMap : Map
    {
        public static readonly BindableProperty MapCenterProperty = BindableProperty.Create(
            propertyName: nameof(MapCenter),
            returnType: typeof(Position),
            declaringType: typeof(ExtendedMap),
            defaultValue: default(Position),
            defaultBindingMode: BindingMode.OneWay);

        public Position MapCenter
        {
            get { return (Position)GetValue(MapCenterProperty); }
            set { SetValue(MapCenterProperty, value); }
        }

        /// <summary>
        /// The default radius is 0.1 miles, and it is used for any center change made before a
        /// radius is bound.
        /// </summary>
        public static readonly BindableProperty MapRadiusInMilesProperty = BindableProperty.Create(
            propertyName: nameof(MapRadiusInMiles),
            returnType: typeof(double),
            declaringType: typeof(ExtendedMap),
            defaultBindingMode: BindingMode.OneWay,
            defaultValue: 0.1);
        public double MapRadiusInMiles
        {
            get { return (double)GetValue(MapRadiusInMilesProperty); }
            set { SetValue(MapRadiusInMilesProperty, value); }
        }

        public ExtendedMap()
        {
            PropertyChanged += HandlePropertyChanged;
            HeightRequest = 300;
            WidthRequest = 960;
            HasScrollEnabled = false;
            VerticalOptions = LayoutOptions.FillAndExpand;
        }

        private void HandlePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(MapCenter) || e.PropertyName == nameof(MapRadiusInMiles))
            {
                // Setting center and radius one after the other causes two region moves, each
                // using whatever value the other property holds at that moment.
                MoveToRegion(MapSpan.FromCenterAndRadius(MapCenter, Distance.FromMiles(MapRadiusInMiles)));
            }
        }
    }
}
