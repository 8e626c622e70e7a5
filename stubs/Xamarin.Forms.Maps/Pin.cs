// Stand-in for Xamarin.Forms.Maps' Pin: a labelled place on the map.
namespace Xamarin.Forms.Maps
{
    public class Pin
    {
        public PinType Type { get; set; }

        public Position Position { get; set; }

        public string Label { get; set; }
    }

    public enum PinType
    {
        Generic,
        Place
    }
}
