// Stand-in for Xamarin.Forms.Maps' Map: a view holding the map type, whether the user's position
// is shown, whether it scrolls, its pins and the region it was last moved to (VisibleRegion, with
// a PropertyChanged), which the host shows.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Xamarin.Forms.Maps
{
    public class Map : View
    {
        public static readonly BindableProperty MapTypeProperty = BindableProperty.Create(
            nameof(MapType), typeof(MapType), typeof(Map), default(MapType));

        public static readonly BindableProperty IsShowingUserProperty = BindableProperty.Create(
            nameof(IsShowingUser), typeof(bool), typeof(Map), false);

        public static readonly BindableProperty HasScrollEnabledProperty = BindableProperty.Create(
            nameof(HasScrollEnabled), typeof(bool), typeof(Map), true);

        private MapSpan visibleRegion;

        public MapType MapType
        {
            get => (MapType)GetValue(MapTypeProperty);
            set => SetValue(MapTypeProperty, value);
        }

        public bool IsShowingUser
        {
            get => (bool)GetValue(IsShowingUserProperty);
            set => SetValue(IsShowingUserProperty, value);
        }

        public bool HasScrollEnabled
        {
            get => (bool)GetValue(HasScrollEnabledProperty);
            set => SetValue(HasScrollEnabledProperty, value);
        }

        public IList<Pin> Pins { get; } = new ObservableCollection<Pin>();

        public MapSpan VisibleRegion
        {
            get => visibleRegion;
            private set
            {
                visibleRegion = value;
                OnPropertyChanged();
            }
        }

        public void MoveToRegion(MapSpan mapSpan)
        {
            VisibleRegion = mapSpan;
        }
    }

    public enum MapType
    {
        Street,
        Satellite
    }
}
