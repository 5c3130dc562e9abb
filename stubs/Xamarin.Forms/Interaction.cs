// Stand-in for Xamarin.Forms: gestures, behaviors, toolbar items, commands, the messaging center and animations.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Xamarin.Forms
{
    public interface IGestureRecognizer
    {
    }

    public class GestureRecognizer : Element, IGestureRecognizer
    {
    }

    public sealed class TapGestureRecognizer : GestureRecognizer
    {
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(TapGestureRecognizer));
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(TapGestureRecognizer));

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        /// <summary>
        /// Listeners get EventArgs.Empty, where Xamarin.Forms passes TappedEventArgs holding the
        /// command parameter.
        /// </summary>
        public event EventHandler Tapped;

        /// <summary>What a tap on the view does: runs the command and tells the listeners.</summary>
        internal void SendTapped(View sender)
        {
            if (Command != null && Command.CanExecute(CommandParameter))
            {
                Command.Execute(CommandParameter);
            }
            Tapped?.Invoke(sender, EventArgs.Empty);
        }
    }

    public abstract class Behavior : BindableObject
    {
        internal abstract void Attach(BindableObject bindable);
    }

    public abstract class Behavior<T> : Behavior where T : BindableObject
    {
        internal override void Attach(BindableObject bindable) => OnAttachedTo((T)bindable);

        protected virtual void OnAttachedTo(T bindable)
        {
        }

        protected virtual void OnDetachingFrom(T bindable)
        {
        }
    }

    public enum ToolbarItemOrder
    {
        Default,
        Primary
    }

    public class ToolbarItem : Element
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(ToolbarItem));
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(ToolbarItem));

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public ToolbarItemOrder Order { get; set; }

        public int Priority { get; set; }

        /// <summary>
        /// The command always gets null here and the class has no CommandParameter, where the
        /// Xamarin.Forms toolbar item passes its CommandParameter.
        /// </summary>
        internal void Activate()
        {
            if (Command != null && Command.CanExecute(null))
            {
                Command.Execute(null);
            }
        }
    }

    public class Command : ICommand
    {
        private readonly Action _execute;

        public Command(Action execute)
        {
            _execute = execute;
        }

        /// <summary>
        /// Handlers are dropped and CanExecute is always true; the Xamarin.Forms Command also
        /// accepts a canExecute function and raises this event from ChangeCanExecute.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add
            {
            }
            remove
            {
            }
        }

        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter) => _execute();
    }

    /// <summary>Messages from a sender type to subscribers, delivered at once on the sender's thread.</summary>
    public class MessagingCenter
    {
        /// <summary>
        /// Subscribers are held strongly and cannot be removed, unlike Xamarin.Forms, which holds
        /// them weakly and offers Unsubscribe.
        /// </summary>
        private static readonly List<(object Subscriber, string Message, Type Sender, Type Args, object Source, Action<object, object> Callback)> Subscriptions =
            new List<(object, string, Type, Type, object, Action<object, object>)>();

        public static void Subscribe<TSender>(object subscriber, string message, Action<TSender> callback, TSender source = null) where TSender : class =>
            Add(subscriber, message, typeof(TSender), null, source, (s, a) => callback((TSender)s));

        public static void Subscribe<TSender, TArgs>(object subscriber, string message, Action<TSender, TArgs> callback, TSender source = null) where TSender : class =>
            Add(subscriber, message, typeof(TSender), typeof(TArgs), source, (s, a) => callback((TSender)s, (TArgs)a));

        public static void Send<TSender>(TSender sender, string message) where TSender : class => Deliver(sender, message, typeof(TSender), null, null);

        public static void Send<TSender, TArgs>(TSender sender, string message, TArgs args) where TSender : class =>
            Deliver(sender, message, typeof(TSender), typeof(TArgs), args);

        private static void Add(object subscriber, string message, Type sender, Type args, object source, Action<object, object> callback)
        {
            lock (Subscriptions)
            {
                Subscriptions.Add((subscriber, message, sender, args, source, callback));
            }
        }

        private static void Deliver(object sender, string message, Type senderType, Type argsType, object args)
        {
            List<Action<object, object>> callbacks;
            lock (Subscriptions)
            {
                callbacks = Subscriptions.Where(s => s.Message == message && s.Sender == senderType && s.Args == argsType && (s.Source == null || s.Source == sender))
                    .Select(s => s.Callback).ToList();
            }
            foreach (var callback in callbacks)
            {
                callback(sender, args);
            }
        }
    }

    public class Easing
    {
        public static readonly Easing Linear = new Easing();
    }

    /// <summary>Animations: the value is reached when the time is up (the console draws no frames in between).</summary>
    public static class ViewExtensions
    {
        public static Task<bool> FadeTo(this VisualElement view, double opacity, uint length = 250, Easing easing = null) =>
            Animate(length, () => view.Opacity = opacity);

        public static Task<bool> ScaleTo(this VisualElement view, double scale, uint length = 250, Easing easing = null) =>
            Animate(length, () => view.Scale = scale);

        public static Task<bool> TranslateTo(this VisualElement view, double x, double y, uint length = 250, Easing easing = null) =>
            Animate(length, () =>
            {
                view.TranslationX = x;
                view.TranslationY = y;
            });

        /// <summary>
        /// Sets the value in one step after the delay and ignores easing, where Xamarin.Forms moves
        /// it gradually; false still means the animation finished, not that it was cancelled.
        /// </summary>
        private static async Task<bool> Animate(uint length, Action finish)
        {
            await Task.Delay((int)Math.Max(length, 1));
            finish();
            return false;
        }
    }
}
