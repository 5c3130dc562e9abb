/*
 * A map control that keeps a single pin at PinPosition and centers the view on it. Setting
 * PinPosition replaces all pins with one labeled pin and zooms to a region sized from
 * CircleRadius. OnTap is public, so outside code can report a touched coordinate, which is then
 * raised as the Tap event.
 */
using ObreNex.ViewDTO;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace ObreNex.Views.ReusableControls
{
  public class MapTapEventArgs : EventArgs
   {
     public Position Position { get; set; }
  }

  public class CustomMap : Map
  {
       public CustomCircle  Circle { get; set; }

       public event EventHandler<MapTapEventArgs> Tap;
                 
       public CustomMap()
       {
       }

       public void OnMovePinAndCircle(Position coordinate)
       {
               var pin = new Pin
                                   {
                                        Type = PinType.Generic,
                                        Position = coordinate,
                                        Label = "Your position"

                              };
               
               // Clearing first keeps exactly one pin on the map and drops any pins added by other
               // code.
               this.Pins.Clear();
               this.Pins.Add(pin);
               
               // The span radius is CircleRadius plus 10%, so the default of 1000 gives a region
               // 1100 meters around the pin.
               this.MoveToRegion(MapSpan.FromCenterAndRadius(coordinate, Distance.FromMeters(CircleRadius*1.1)));
       }
       
       public void OnTap(Position coordinate)
       {
            OnTap(new MapTapEventArgs { Position = coordinate });
       }
 
       protected virtual void OnTap(MapTapEventArgs e)
       {
            Tap?.Invoke(this, e);
       }

      /// <summary>
      /// There is no propertyChanged handler here, so a new radius changes the zoom only on the
      /// next PinPosition change.
      /// </summary>
      public static BindableProperty CircleRadiusProperty = BindableProperty.Create(
              propertyName: "CircleRadius",
              returnType: typeof(int),
              declaringType: typeof(CustomMap),
              defaultValue: 1000,
              defaultBindingMode: BindingMode.TwoWay);


       public int CircleRadius
       {
         get { return (int)GetValue(CircleRadiusProperty); }
         set { SetValue(CircleRadiusProperty, value); }

       }

       /// <summary>
       /// propertyChanged fires only when the value actually changes, so the default position is
       /// not pinned or zoomed to at construction, and assigning the same position again does
       /// nothing.
       /// </summary>
       public static BindableProperty PinPositionProperty = BindableProperty.Create(
                 propertyName: "PinPosition",
                 returnType: typeof(Position),
                 declaringType: typeof(CustomMap),
                 defaultValue: new Position(47.9007182, 106.8553586),
                 defaultBindingMode: BindingMode.TwoWay,
                 propertyChanged: (map, oldValue, newValue) => ((CustomMap)map).OnMovePinAndCircle((Position)newValue));


       public Position PinPosition
       {
           get { return (Position)GetValue(PinPositionProperty); }
           set { SetValue(PinPositionProperty, value); }

       }




      }



}
