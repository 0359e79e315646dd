using System;
namespace WPFQBSendForms
{
    /// <summary>
    /// Event data passed with each send-form command. The handler writes _result back into the same
    /// object, and the sender reads it after the event returns.
    /// </summary>
    public class QBSendFormCmdArgs : EventArgs
    {
        public int _selectedItem;
        public int _ID;
        public int _result;
        public int _executeTotalListCopy;
        public QBSendFormCmdArgs(int value, int nID, int executeTotalListCopy = 1)
        {
            _selectedItem = value;
            _ID = nID;
            _executeTotalListCopy = executeTotalListCopy;
        }
    }
}
