/*
 * Turns a StackLayout into a simple repeater. Setting ItemSource or ItemTemplate rebuilds every
 * child by inflating the template once per item and binding it to that item. The whole layout also
 * acts as a button: the constructor registers a tap gesture that raises Clicked and then runs
 * Command with CommandParameter if the command allows it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Input;
using Xamarin.Forms;

namespace ObreNex.Views.ReusableControls
{
    public class BindableStackLayout : StackLayout
    {
        /// <summary>
        /// A change to either property triggers a full rebuild. Only assigning a different
        /// collection counts as a change, because nothing here listens for items added to or
        /// removed from the same collection instance.
        /// </summary>
        public static readonly BindableProperty ItemSourceProperty =BindableProperty.Create("ItemSource", typeof(IEnumerable<object>), typeof(BindableStackLayout), null, BindingMode.TwoWay, propertyChanged: (bindable, o, v) => ((BindableStackLayout)bindable).PopulateItems());
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create("ItemTemplate", typeof(DataTemplate), typeof(BindableStackLayout), null, BindingMode.OneWay, propertyChanged: (bindable, o, v) => ((BindableStackLayout)bindable).PopulateItems());

        public IEnumerable<object> ItemSource
        {
            get => (IEnumerable<object>)GetValue(ItemSourceProperty);
            set => SetValue(ItemSourceProperty, value);
        }

        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }

        public BindableStackLayout()
        {
            RegisterItemTapped();
        }

        private void PopulateItems()
        {
            // Children are cleared before the null check, so a missing source or template leaves
            // the layout empty rather than showing stale items.
            Children.Clear();
            if (ItemSource == null || ItemTemplate == null)
            {
                return;
            }

            foreach (var value in ItemSource)
            {
                // Each item gets a fresh view from the template. Its BindingContext is the item
                // itself, so bindings inside the template resolve against that item's properties.
                View control = ItemTemplate.CreateContent() as View;
                control.BindingContext = value;
                Children.Add(control);
            }
        }
        public static readonly BindableProperty CommandProperty =  BindableProperty.Create("Command", typeof(ICommand), typeof(BindableStackLayout), null, BindingMode.OneWay);

        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create("CommandParameter", typeof(object), typeof(BindableStackLayout), null, BindingMode.OneWay);

        ///  <summary>
        ///  Bind a command to invoke when the layout was clicked.
        ///  </summary>
        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        ///  <summary>
        /// Bindable Command parameter
        ///  </summary>
        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        /// <summary>
        /// Raised when the layout had been clicked.
        /// </summary>
        public event EventHandler Clicked;

        /// <summary>
        /// Setup tap gesture recognizer.
        /// </summary>
        void RegisterItemTapped()
        {
            GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    // Clicked fires first, and it fires even when Command is null or CanExecute
                    // returns false for the current CommandParameter.
                    Clicked?.Invoke(this, EventArgs.Empty);
                    if (Command != null && Command.CanExecute(CommandParameter))
                        Command.Execute(CommandParameter);
                })
            });

        }

    }
}
