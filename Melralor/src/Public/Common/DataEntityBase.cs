/*
 * Serializable base for data objects that raise property-change events and keep a list of errors.
 * The event and the error list are not serialized. After deserialization the list is therefore
 * null until the ErrorList getter recreates it. Errors are added under a lock on the instance, and
 * duplicates are detected by message. The ContainsSevereError notification is raised only when the
 * list actually changes.
 */
using System;
using System.Linq;
using System.ComponentModel;

namespace Melralor.Public.Common
{
    [Serializable]
    public abstract class DataEntityBase: INotifyPropertyChanged
    {
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(String propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                var e = new PropertyChangedEventArgs(propertyName);
                handler(this, e);
            }
        }

        [NonSerialized]
        ObservableCollectionFT2<Error> errorList;
        public ObservableCollectionFT2<Error> ErrorList
        {
            get 
            {
                // Double-checked creation under a lock on the instance, so concurrent first reads
                // share a single list.
                if (errorList == null)
                {
                    lock (this)
                    {
                        if (errorList == null)
                        {
                            errorList = new ObservableCollectionFT2<Error>();
                        }
                    }
                }

                return errorList; 
            }
        }

        public void AddErrorInfo(Error error)
        {
            bool isNewItemAdded = false;
            lock (this)
            {
                if (error != null)
                {
                    // An error whose Message is already in the list is dropped even if its
                    // severity differs. A null error is ignored.
                    if (ContainsErrorMessage(error.Message) == false)
                    {
                        this.ErrorList.Add(error);
                        isNewItemAdded = true;
                    }
                }
            }
            // The notification is raised after the lock is released, so handlers never run while
            // the lock is held.
            if (isNewItemAdded == true)
            {
                OnPropertyChanged("ContainsSevereError");
            }
        }

        /// <summary>
        /// Called from AddErrorInfo while the lock is held. Messages are compared with ordinary
        /// string equality.
        /// </summary>
        private Boolean ContainsErrorMessage(String errorMessage)
        {
            Error error = this.ErrorList.FirstOrDefault(e => e.Message == errorMessage);
            if (error != null)
            {
                return true;
            }
            return false;
        }

        public void ClearErrors()
        {
            // Nothing is raised when the list is already empty.
            if (this.ErrorList.Count > 0)
            {
                this.ErrorList.Clear();
                OnPropertyChanged("ContainsSevereError");
            }
        }

        public Boolean ContainsSevereError
        {
            get
            {
                // True when at least one entry has ErrorSeverity.ERROR. Entries of any other
                // severity do not count.
                Int32 count = this.ErrorList.Where(e => 
                    e.ErrorSeverity == ErrorSeverity.ERROR).
                        Count();
                return count > 0 ? true : false;
            }
        }
    }
}
