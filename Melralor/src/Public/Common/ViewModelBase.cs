/*
 * Serializable base for view models that provides property-change notification and a disposal
 * hook. The event is not serialized, so subscribers are not carried along with the object. Dispose
 * only forwards to OnDispose, which subclasses override to release their resources.
 */
using System;
using System.Diagnostics;
using System.ComponentModel;

namespace Melralor.Public.Common
{
    [Serializable]
    public abstract class ViewModelBase : INotifyPropertyChanged, IDisposable
    {
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        protected ViewModelBase()
        {
        }

        /// <summary>
        /// Returns the user-friendly name of this object.
        /// Child classes can set this property to a new value,
        /// or override it to determine the value on-demand.
        /// </summary>
        public virtual string CLRObjectDisplayName { get; protected set; }

        /// <summary>
        /// Because of the Conditional attribute, calls to this method are removed in builds without
        /// DEBUG. It throws when the name is not a property of this instance as reported by
        /// TypeDescriptor. OnPropertyChanged does not call it, so callers must invoke it
        /// themselves.
        /// </summary>
        [Conditional("DEBUG")]
        [DebuggerStepThrough]
        public void VerifyPropertyName(string propertyName)
        {
            if (TypeDescriptor.GetProperties(this)[propertyName] == null)
            {
                String msg = @"Invalid property name: " + propertyName;
                throw new Exception(msg);
            }
        }

        protected virtual bool ThrowOnInvalidPropertyName { get; private set; }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                var e = new PropertyChangedEventArgs(propertyName);
                handler(this, e);
            }
        }

        public void Dispose()
        {
            OnDispose();
        }

        protected virtual void OnDispose()
        {
        }
    }
}
