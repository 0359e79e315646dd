/*
 * Carries one command through SendFormDataMgr.QBSendFormCmd: a row index, a command ID and a copy
 * flag go to the handler, which writes _result back for the raiser to read once the event returns.
 * The nested enum gives names to the same numbers.
 */
using System;
namespace WPFQBSendForms
{
    public class QBSendFormCmdArgs : EventArgs
    {
        public int _selectedItem;
        public int _ID;
        /// <summary>
        /// The constructor does not set this, so it stays 0 unless the handler writes it.
        /// Data_Check accepts 0 for single clicks but needs 1 for check-all.
        /// </summary>
        public int _result;
        public int _executeTotalListCopy;
        public QBSendFormCmdArgs(int value, int nID, int executeTotalListCopy = 1)
        {
            _selectedItem = value;
            _ID = nID;
            _executeTotalListCopy = executeTotalListCopy;
        }

        /// <summary>
        /// Commands the control raises. The host gets them beside the row IDs of
        /// SendFormInfo.Data_Check, so each takes the SendFormDataMgr constant of the same command.
        /// </summary>
        public enum Cmd
        {
            enSend = SendFormDataMgr.SENDFORM_SEND_NOW,
            enRemoveRow = SendFormDataMgr.SENDFORM_REMOVE,
            enSaveandClose = SendFormDataMgr.SENDFORM_CANCEL,
            enHelp = SendFormDataMgr.SENDFORM_HELP,
            enSelectionChanged = SendFormDataMgr.SENDFORM_MESSAGE_SELECTED,
            enDeSelectionChanged = SendFormDataMgr.SENDFORM_MESSAGE_UNSELECTED,
            enCloseAll = SendFormDataMgr.SENDFORM_EXIT,
            /// <summary>
            /// 15 comes right after SENDFORM_DELAYED_MU_MSG (14) and matches no SendFormDataMgr
            /// constant.
            /// </summary>
            enSendFormCountViewChanged = 15,
            enColumnSortDate = SendFormDataMgr.COL_SEND_FORMS_DATE,
            enColumnSortType = SendFormDataMgr.COL_SEND_FORMS_TYPE,
            enColumnSortNum = SendFormDataMgr.COL_SEND_FORMS_NUM,
            enColumnSortSendTo = SendFormDataMgr.COL_SEND_FORMS_NAME,
            enColumnSortAmount = SendFormDataMgr.COL_SEND_FORMS_AMOUNT
        }
    }
}
