// Stand-in for the host program's common library (ManagedCommon), which can't be had.
using System.ComponentModel;

namespace ManagedCommon.BusienssObjects
{
    /// <summary>
    /// Base of the objects the views bind to: raises PropertyChanged for a named property.
    /// </summary>
    public class BusinessBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
