// Stand-in for nexus.core's Observer extensions (ble.net helper library): Subscribe with actions,
// handing on to System.Reactive. The optional parameters keep it from clashing with System.ObservableExtensions.
using System;

namespace nexus.core
{
    public static class Observer
    {
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action onComplete = null, Action<Exception> onError = null)
        {
            var observer = onError == null
                ? System.Reactive.Observer.Create(onNext, onComplete ?? (() => { }))
                : System.Reactive.Observer.Create(onNext, onError, onComplete ?? (() => { }));
            return source.Subscribe(observer);
        }
    }
}
