/*
 * Base class for view models that raise property-change events for data binding. Setters write a
 * field by ref, then call Notify, which raises one event for the named property and one for each
 * extra name. The conditional setters skip both the write and the events when the values are equal
 * or are the same reference, and return whether anything changed.
 */
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace DocuApp.ViewModel
{
    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        [DebuggerStepThroughAttribute]
        public virtual void Notify([CallerMemberName] string propertyName = "", params string[] further)
        {
            // With no subscribers nothing is raised, and the extra names are never enumerated.
            if (PropertyChanged != null)
            {
                NotifyPropertyChanged(new PropertyChangedEventArgs(propertyName));
                foreach (var item in further)
                    NotifyPropertyChanged(new PropertyChangedEventArgs(item));
            }
        }

        [DebuggerStepThroughAttribute]
        protected void SetAndNotify<TRef>(ref TRef field, TRef value, [CallerMemberName] string propertyName = null, params string[] further)
        {
            // Writes and notifies even when the value is unchanged.
            field = value;
            this.Notify(propertyName, further);
        }

        [DebuggerStepThroughAttribute]
        private void NotifyPropertyChanged(PropertyChangedEventArgs e)
        {
            // Copies the delegate so a handler removed after the check cannot cause a null
            // invocation.
            var tmp = PropertyChanged;
            if (tmp != null) tmp(this, e);
        }

        protected bool SetAndNotifyIfChanged<T>(ref T oldValue, T newValue, [CallerMemberName] string propertyName = null, params string[] further)
        {
            if (!object.Equals(oldValue, newValue))
            {
                oldValue = newValue;
                this.Notify(propertyName, further);
                return true;
            }
            return false;
        }

        protected bool SetAndNotifyIfRefChanged<T>(ref T oldValue, T newValue, string propertyName, params string[] further)
        {
            // Value types are boxed separately here, so they always count as changed.
            if (!object.ReferenceEquals(oldValue, newValue))
            {
                oldValue = newValue;
                this.Notify(propertyName, further);
                return true;
            }
            return false;
        }
    }
}
