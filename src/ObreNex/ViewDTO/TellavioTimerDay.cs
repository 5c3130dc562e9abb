/*
 * Bindable row for one weekday, with two timer slots. Each slot has start and stop times, an
 * enabled flag and a label. Any change to a slot's times or flag rebuilds that slot's label, and
 * the setters keep each stop at or after its start. IsDirty records edits only after IsLoaded is
 * set, so filling the item during loading leaves it clean. CollapseButton toggles RowHeight
 * between zero and automatic height to hide or show the timer details.
 */
using System;
using Prism.Commands;
using Prism.Mvvm;
using Xamarin.Forms;

namespace ObreNex.ViewDTO
{
    public class TellavioTimerDay : BindableBase
    {
        string _weekDay;
        bool _timer1IsEnabled;
        bool _timer2IsEnabled;
        private GridLength _rowHeight;

        private bool _expanded;
        private string _timer1Label;
        private string _timer2Label;
        private TimeSpan _startTime1, _startTime2;
        private TimeSpan _stopTime1, _stopTime2;

        private bool _isDirty = false;
        public GridLength RowHeight
        {
            get => _rowHeight;
            set => SetProperty(ref _rowHeight, value); 
        }
        public string Timer1Label
        {
            get => _timer1Label;
            set => SetProperty(ref _timer1Label, value); 
        }
        public string Timer2Label
        {
            get => _timer2Label;
            set => SetProperty(ref _timer2Label, value); 
        }

        public TellavioTimerDay()
        {
            _expanded = false;
            // Implicit conversion from a number gives an absolute height of 0, so a new row starts
            // collapsed.
            RowHeight = 0;
            CollapseButton = new DelegateCommand(ExpandCollapse);
        }

        public DelegateCommand CollapseButton { get; set; }

        /// <summary>
        /// Switches between zero height and Auto, which sizes the row to its content; _expanded
        /// tracks which one is current.
        /// </summary>
        void ExpandCollapse()
        {
            if(_expanded)
                RowHeight = 0;
            else
                RowHeight = new GridLength(0.0, GridUnitType.Auto);
            _expanded = !_expanded;

        }
        public string WeekDay
        {
            get => _weekDay;
            set => SetProperty(ref _weekDay, value);
        }

        public bool Timer1IsEnabled
        {
            get => _timer1IsEnabled;
            set
            {
                SetProperty(ref _timer1IsEnabled, value);
                SetTimer1();
            }
        }

        public bool Timer2IsEnabled
        {
            get => _timer2IsEnabled;
            set
            {
                SetProperty(ref _timer2IsEnabled, value);
                SetTimer2();
            }
        }

        public TimeSpan StartTime1
        {
            get => _startTime1;

            set
            {
                SetProperty(ref _startTime1, value);
                SetTimer1();
                IsDirty = true;

                // Moving start past stop pulls stop up through its setter. With stop at 08:00,
                // setting start to 09:30 makes stop 09:30, and that also counts as an edit.
                if (StartTime1 > StopTime1)
                {
                    StopTime1 = new TimeSpan(StartTime1.Ticks);
                }
            }
        }

        public TimeSpan StopTime1
        {
            get => _stopTime1;
            set
            {

                // A stop earlier than start is replaced by start and is not counted as an edit.
                // SetProperty raises no event when the stored value already equals start, so the
                // explicit notification makes the bound control show the corrected value.
                if (value < StartTime1)
                {
                    SetProperty(ref _stopTime1, new TimeSpan(StartTime1.Ticks));

                    SetTimer1();

                    RaisePropertyChanged(nameof(StopTime1));
                }
                else
                {
                    SetProperty(ref _stopTime1, value);

                    SetTimer1();
                    IsDirty = true;
                }
            }
        }

        public TimeSpan StartTime2
        {
            get => _startTime2;
            set
            {
                SetProperty(ref _startTime2, value);
                SetTimer2();
                IsDirty = true;

                if (StartTime2 > StopTime2)
                {
                    StopTime2 = new TimeSpan(StartTime2.Ticks);
                }
            }
        }

        public TimeSpan StopTime2
        {
            get => _stopTime2;
            set
            {
                if (value < StartTime2)
                {
                    SetProperty(ref _stopTime2, new TimeSpan(StartTime2.Ticks));
                    SetTimer2();

                    RaisePropertyChanged(nameof(StopTime2));
                }
                else
                {
                    SetProperty(ref _stopTime2, value);
                    SetTimer2();

                    IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Hours and minutes are zero-padded, so 7:05 to 18:30 gives "07:05-18:30". A disabled slot
        /// gets an empty label.
        /// </summary>
        void SetTimer1()
        {
            if (Timer1IsEnabled)
                Timer1Label = $"{StartTime1.Hours:D2}:{StartTime1.Minutes:D2}-{StopTime1.Hours:D2}:{StopTime1.Minutes:D2}";
            else
            {
                Timer1Label = "";
            }
        }

        void SetTimer2()
        {
            if (Timer2IsEnabled)
                Timer2Label = $"{StartTime2.Hours:D2}:{StartTime2.Minutes:D2}-{StopTime2.Hours:D2}:{StopTime2.Minutes:D2}";
            else
            {
                Timer2Label = "";
            }
        }

        public bool IsDirty
        {
            get => _isDirty;
            // Writes, including false, are ignored until IsLoaded is true.
            set
            {
                if (IsLoaded)
                    _isDirty = value;
            }

        }
        public bool IsLoaded { get; set; }
    }
}
