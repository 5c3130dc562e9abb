// Stand-in for Prism.Core and Prism.Forms: bindable base, commands and the view-model locator.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Xamarin.Forms;

namespace Prism.Mvvm
{
    public abstract class BindableBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value))
            {
                return false;
            }
            storage = value;
            RaisePropertyChanged(propertyName);
            return true;
        }

        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        protected virtual void OnPropertyChanged(PropertyChangedEventArgs args)
        {
            PropertyChanged?.Invoke(this, args);
        }
    }

    /// <summary>Which view model a view gets: a registered pair first, the naming convention second.</summary>
    public static class ViewModelLocationProvider
    {
        private static readonly Dictionary<string, Type> Registered = new Dictionary<string, Type>();
        private static Func<object, Type, object> _factory = (view, type) => Activator.CreateInstance(type);

        public static void SetDefaultViewModelFactory(Func<object, Type, object> factory) => _factory = factory;

        public static void Register<TView, TViewModel>() => Register(typeof(TView).ToString(), typeof(TViewModel));

        public static void Register(string viewTypeName, Type viewModelType) => Registered[viewTypeName] = viewModelType;

        public static Type ViewModelTypeFor(Type viewType)
        {
            if (Registered.TryGetValue(viewType.ToString(), out var registered))
            {
                return registered;
            }
            var name = viewType.FullName.Replace(".Views.", ".ViewModels.");
            name += name.EndsWith("View") ? "Model" : "ViewModel";
            return viewType.Assembly.GetType(name);
        }

        public static void AutoWireViewModelChanged(object view, Action<object, object> setDataContext)
        {
            var viewModelType = ViewModelTypeFor(view.GetType());
            if (viewModelType != null)
            {
                setDataContext(view, _factory(view, viewModelType));
            }
        }
    }

    public static class ViewModelLocator
    {
        public static readonly BindableProperty AutowireViewModelProperty = BindableProperty.CreateAttached("AutowireViewModel", typeof(bool?), typeof(ViewModelLocator), null,
            propertyChanged: (bindable, oldValue, newValue) =>
            {
                if ((bool?)newValue == true)
                {
                    ViewModelLocationProvider.AutoWireViewModelChanged(bindable, (view, viewModel) => ((BindableObject)view).BindingContext = viewModel);
                }
            });

        public static bool? GetAutowireViewModel(BindableObject bindable) => (bool?)bindable.GetValue(AutowireViewModelProperty);

        public static void SetAutowireViewModel(BindableObject bindable, bool? value) => bindable.SetValue(AutowireViewModelProperty, value);
    }
}

namespace Prism.Commands
{
    public abstract class DelegateCommandBase : ICommand
    {
        public event EventHandler CanExecuteChanged;

        public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);

        protected abstract bool CanExecute(object parameter);

        protected abstract void Execute(object parameter);

        bool ICommand.CanExecute(object parameter) => CanExecute(parameter);

        void ICommand.Execute(object parameter) => Execute(parameter);
    }

    public class DelegateCommand : DelegateCommandBase
    {
        private readonly Action _execute;
        private readonly Func<bool> _canExecute;

        public DelegateCommand(Action executeMethod) : this(executeMethod, () => true)
        {
        }

        public DelegateCommand(Action executeMethod, Func<bool> canExecuteMethod)
        {
            _execute = executeMethod ?? throw new ArgumentNullException(nameof(executeMethod));
            // Prism throws ArgumentNullException for a null canExecuteMethod. This stub stores it
            // as given.
            _canExecute = canExecuteMethod;
        }

        public void Execute() => _execute();

        public bool CanExecute() => _canExecute();

        protected override bool CanExecute(object parameter) => CanExecute();

        protected override void Execute(object parameter) => Execute();
    }

    public class DelegateCommand<T> : DelegateCommandBase
    {
        private readonly Action<T> _execute;

        public DelegateCommand(Action<T> executeMethod)
        {
            _execute = executeMethod ?? throw new ArgumentNullException(nameof(executeMethod));
        }

        protected override bool CanExecute(object parameter) => true;

        /// <summary>
        /// The parameter goes through XamlConvert.ConvertTo before the cast, so a string such as
        /// "3" can reach an Action&lt;int&gt;. Prism only casts the parameter to T.
        /// </summary>
        protected override void Execute(object parameter) => _execute((T)XamlConvert.ConvertTo(parameter, typeof(T)));
    }
}
