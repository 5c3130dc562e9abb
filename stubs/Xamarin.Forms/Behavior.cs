// Stand-in for Xamarin.Forms: behaviors attached to visual elements.
using System;
using System.Collections.ObjectModel;

namespace Xamarin.Forms
{
    public abstract class Behavior : BindableObject
    {
        internal void AttachTo(BindableObject bindable) => OnAttachedTo(bindable);

        internal void DetachFrom(BindableObject bindable) => OnDetachingFrom(bindable);

        protected virtual void OnAttachedTo(BindableObject bindable)
        {
        }

        protected virtual void OnDetachingFrom(BindableObject bindable)
        {
        }
    }

    public abstract class Behavior<T> : Behavior where T : BindableObject
    {
        protected override void OnAttachedTo(BindableObject bindable) => OnAttachedTo((T)bindable);

        protected override void OnDetachingFrom(BindableObject bindable) => OnDetachingFrom((T)bindable);

        protected virtual void OnAttachedTo(T bindable)
        {
        }

        protected virtual void OnDetachingFrom(T bindable)
        {
        }
    }

    /// <summary>The behaviors of an element: attached when added, detached when removed.</summary>
    internal class BehaviorCollection : ObservableCollection<Behavior>
    {
        private readonly BindableObject _owner;

        public BehaviorCollection(BindableObject owner)
        {
            _owner = owner;
        }

        protected override void InsertItem(int index, Behavior item)
        {
            base.InsertItem(index, item);
            item.AttachTo(_owner);
        }

        protected override void RemoveItem(int index)
        {
            this[index].DetachFrom(_owner);
            base.RemoveItem(index);
        }
    }
}
