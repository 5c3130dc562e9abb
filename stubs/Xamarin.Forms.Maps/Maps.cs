// Stand-in for Xamarin.Forms.Maps: a map view with its region, type and pins (the console shows the pins).
using System.Collections.ObjectModel;
using Xamarin.Forms.Platform;

namespace Xamarin.Forms.Maps
{
    public struct Position
    {
        public Position(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }

        public double Longitude { get; }

        public override string ToString() => $"{Latitude:0.#####}, {Longitude:0.#####}";
    }

    public struct Distance
    {
        public double Meters { get; private set; }

        public static Distance FromMeters(double meters) => new Distance { Meters = meters };
    }

    public sealed class MapSpan
    {
        /// <summary>
        /// The degree spans are dropped, unlike Xamarin.Forms.Maps, whose MapSpan keeps them as
        /// LatitudeDegrees and LongitudeDegrees.
        /// </summary>
        public MapSpan(Position center, double latitudeDegrees, double longitudeDegrees)
        {
            Center = center;
        }

        public Position Center { get; }

        public static MapSpan FromCenterAndRadius(Position center, Distance radius) => new MapSpan(center, radius.Meters / 111000, radius.Meters / 111000);
    }

    public enum MapType
    {
        Street,
        Satellite,
        Hybrid
    }

    public enum PinType
    {
        Generic,
        Place,
        SavedPin,
        SearchResult
    }

    public class Pin : Element
    {
        public string Label { get; set; }

        public Position Position { get; set; }

        public PinType Type { get; set; }

        public override string ToString() => $"{Label} ({Position})";
    }

    public class Map : View, ITextView
    {
        public static readonly BindableProperty MapTypeProperty = BindableProperty.Create(nameof(MapType), typeof(MapType), typeof(Map), MapType.Street);

        public Map()
        {
        }

        public Map(MapSpan region)
        {
            VisibleRegion = region;
        }

        public MapType MapType
        {
            get => (MapType)GetValue(MapTypeProperty);
            set => SetValue(MapTypeProperty, value);
        }

        public ObservableCollection<Pin> Pins { get; } = new ObservableCollection<Pin>();

        string ITextView.Text => $"Map ({MapType}): {string.Join(", ", Pins)}";

        public MapSpan VisibleRegion { get; private set; }

        public void MoveToRegion(MapSpan mapSpan)
        {
            VisibleRegion = mapSpan;
            OnPropertyChanged(nameof(VisibleRegion));
        }
    }
}
