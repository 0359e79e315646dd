/*
 * Keeps the rows of forms queued to be emailed, one SendFormInfo per form, each holding its
 * EmailMessage list, along with a running total of file sizes for binding. Row checkbox changes go
 * out through the static QBSendFormCmd event, and a change is applied only when the handler's
 * _result allows it. SFCalculateTimetoSendFiles turns an email count and a total size into a
 * sentence about send time, and shows or hides the time panel. Both classes raise change
 * notifications through BusinessBase's NotifyPropertyChanged.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using ManagedCommon.BusienssObjects;
using WpfQBMailEdit;

namespace WPFQBSendForms
{
    // Holds the list of forms queued for sending by email.
    public class SendFormDataMgr : BusinessBase
    {
        /// <summary>
        /// This event is static, so every SendFormInfo row and every manager share it. The host
        /// subscribes once and sets each args' _result to accept or refuse the change.
        /// </summary>
        public static event EventHandler<QBSendFormCmdArgs> QBSendFormCmd;
        // Command IDs raised through QBSendFormCmd
        public const int SENDFORM_CHECKBOX_CLICK = 1;                   //"QBSendFormBoxClick";
        public const int SENDFORM_CHECKBOX_UNCHECK_CLICK = 2;           //"QBSendFormBoxClickUnchecked";
        public const int SENDFORM_SEND_NOW = 3;                         //"QBSendFormSubmitSteamlined";
        public const int SENDFORM_ALLCHECKBOX_CHECK = 4;                //"QBSendFormAllCheckboxSteamlinedCheck";
        public const int SENDFORM_REMOVE = 5;                           //"QBSendFormRemove";
        public const int SENDFORM_ALLCHECKBOX_UNCHECK = 6;              //"QBSendFormAllCheckboxSteamlinedUnCheck";
        public const int SENDFORM_CANCEL = 7;                           //"QBSendFormCancel";
        public const int SENDFORM_COLUMN_SORTING = 8;                   //"QBSendFormColumnSorting";
        public const int SENDFORM_HELP = 9;                             //"QBSendFormHelp";
        public const int SENDFORM_MESSAGE_SELECTED = 10;                //"QBSendFormEmailInfo"
        public const int SENDFORM_MESSAGE_UNSELECTED = 11;              //"QBSendFormEmailUninfo"
        public const int SENDFORM_EXIT = 12;                            //"exit"
        public const int SENDFORM_CHECKBOX_ALLCHECK = 13;               //"QBSendFormBoxClickAllChecked";
        public const int SENDFORM_DELAYED_MU_MSG = 14;                  //"QBSendFormDelayedMU";
        /// <summary>
        /// SFCalculateTimetoSendFiles compares this against the first message's MaxFileSize; at or
        /// above it, no time estimate is shown.
        /// </summary>
        public const int MAPIMAXEMAILFILESIZE = 25;                     //"QB_MAPIMAXMESSAGESIZE"

        #region Constants
        /// <summary>
        /// These column IDs are reused as the sort command values in QBSendFormCmdArgs.Cmd.
        /// </summary>
        public const int COL_SEND_FORMS_DATE = 17335;
        public const int COL_SEND_FORMS_TYPE = 17336;
        public const int COL_SEND_FORMS_NUM = 17337;
        public const int COL_SEND_FORMS_NAME = 17338;
        public const int COL_SEND_FORMS_AMOUNT = 17339;
        #endregion

        private double _totalFileSize;
        private string _SFfileSizeText;
        private Visibility _timeEstimatePanelVisibility;

        /// <summary>
        /// Invoke is called with no null check, so a handler must be subscribed before any row's
        /// Data_Check changes.
        /// </summary>
        public static void ExecuteQBSendFormCmd(QBSendForm sender, QBSendFormCmdArgs args)
        {
            QBSendFormCmd.Invoke(sender, args);
        }

        /// <summary>
        /// Returns a new list over the same SendFormInfo objects. Adding or removing on it leaves
        /// the bound collection alone, while edits to rows still show.
        /// </summary>
        public List<SendFormInfo> GetSendFormInfoList()
        {
            return new List<SendFormInfo>(SendFormInfoObj);
        }
        
        /// <summary>
        /// _timeEstimatePanelVisibility is left at its default, Visibility.Visible.
        /// </summary>
        public SendFormDataMgr()
        {
            SendFormInfoObj = new ObservableCollection<SendFormInfo>();
            _totalFileSize = 0;
            _SFfileSizeText = String.Empty;
        }
        public ObservableCollection<SendFormInfo> SendFormInfoObj { get; set; }
        public  double TotalFileSize
        {
            get => _totalFileSize;
            set
            {
                _totalFileSize = value;
                NotifyPropertyChanged(nameof(this.TotalFileSize));
            }
        }
        public  string SFfileSizeText
        {
            get => _SFfileSizeText;
            set
            {
                _SFfileSizeText = value;
                NotifyPropertyChanged(nameof(this.SFfileSizeText));
            }
        }
        public Visibility TimeEstimatePanelVisibility
        {
            get => _timeEstimatePanelVisibility;
            set
            {
                // Unlike the other setters, this raises a notification only when the value
                // changes.
                if (value != _timeEstimatePanelVisibility)
                {
                    _timeEstimatePanelVisibility = value;
                    NotifyPropertyChanged(nameof(this.TimeEstimatePanelVisibility));
                }
            }
        }

        /// <summary>
        /// Only the first message's FileSize counts toward the total, and ElementAt(0) throws on an
        /// empty Msg, so call AddMgs on the row before adding it here.
        /// </summary>
        public void AddToCollection(SendFormInfo obj)
        {
            SendFormInfoObj.Add(obj);
            TotalFileSize += obj.Msg.ElementAt(0).FileSize;
        }

        public void ClearCollection()
        {
            // On an empty list nothing is reset, so TotalFileSize and SFfileSizeText keep their
            // values.
            if (SendFormInfoObj.Count > 0)
            {
                SendFormInfoObj.Clear();
                TotalFileSize = 0;
                SFfileSizeText = String.Empty;            
            }
        }

        /// <summary>
        /// Builds the time sentence for emailCount emails totalling fileSize, which is divided by
        /// 1000 before use. The panel is set to Visible on each call and hidden only in the MAPI
        /// size case, which returns an empty string. A count of zero returns a notice instead of an
        /// estimate.
        /// </summary>
        public string SFCalculateTimetoSendFiles(int emailCount, double fileSize)
        {
            string estimateTime = string.Empty;  // keeps estimated time to email sent
            fileSize = fileSize / 1000;
            TimeEstimatePanelVisibility = Visibility.Visible;

            if (emailCount == 0)
            {
                estimateTime = "No email is selected to send";
                return estimateTime;
            }

            var maxFileSize = 0.0;

            // With no rows or no messages the limit stays 0, which is below 25, so the estimate
            // goes on.
            if (SendFormInfoObj.Count > 0 && SendFormInfoObj[0].Msg.Count > 0)
            {
                maxFileSize = SendFormInfoObj[0].Msg[0].MaxFileSize;
            }
            
            if (maxFileSize >= MAPIMAXEMAILFILESIZE)
            {
                // No need to show Time later Info, when size exceeds 25 MB and MAPI is selected
                TimeEstimatePanelVisibility = Visibility.Hidden;
                return estimateTime;
            }

            // less than 10 min, exact min need not to be displayed
            if (fileSize <= 1024 && emailCount <= 5)
            {
                estimateTime = "QuickBooks will take 1 min to send these emails & won’t be available";
            }
            else
            {
                //Total Time (SEC) =  [(Total Size kb * .06) + (# of emails * 9)]
                decimal calulatedTime = Convert.ToDecimal(fileSize * 0.06);
                calulatedTime = Math.Round(calulatedTime, 0);
                calulatedTime += (emailCount * 9);
       
                try
                {
                    // 270 seconds gives 0 days, 0 hours and 4 minutes. The leftover 30 seconds are
                    // dropped, so the text reads "QuickBooks will take 4 min ...".
                    TimeSpan t = TimeSpan.FromSeconds((double)Math.Floor(calulatedTime));
                    // Days come from the floored TotalDays, while hours and minutes are the 0-23
                    // and 0-59 parts. So 90000 seconds gives "1 day 1 hour 0 min".
                    string noOfDays = Math.Floor(Convert.ToDecimal(t.TotalDays)).ToString();
                    string noOfHours = t.Hours.ToString();
                    string noOfMin = t.Minutes.ToString();
                    if (noOfDays.CompareTo("0") != 0)
                    {
                        estimateTime = noOfDays + " day";
                    }
                    if (noOfHours.CompareTo("0") != 0)
                    {
                        if (estimateTime.Length > 0)
                            estimateTime += " ";
                        estimateTime = estimateTime + noOfHours + " hour";
                    }
                    // An int's text is never empty, so the minute part is always added, even as "0
                    // min".
                    if (noOfMin.Length > 0)
                    {
                        if (estimateTime.Length > 0)
                            estimateTime += " ";
                        estimateTime = estimateTime + noOfMin + " min";
                    }
                    estimateTime = "QuickBooks will take " + estimateTime;
                    estimateTime += " to send these emails & won’t be available";
                }
                catch (Exception)
                {
                    throw;
                }
            }
            return estimateTime;

        }

        /// <summary>
        /// Resets the message reached through QBMailEdit.msg; nothing in this manager's list
        /// changes.
        /// </summary>
        public void ClearMessage()
        {
            QBMailEdit.msg.ResetEmailMessage();
        }

    }

    /// <summary>
    /// One row of the list: the text fields fill the columns and Msg holds the row's email
    /// messages. _Ischecked backs both Active and Data_Check.
    /// </summary>
    public class SendFormInfo : BusinessBase
    {
        private string _Type;
        private string _No;
        private string _Date;
        private string _Name;
        private string _Amount;
        private string _Method;
        public bool _Ischecked;
        private bool _IscheckedAll;
        private int _Index;
        private bool _fileSizeExeedMsg;
        public ObservableCollection<EmailMessage> Msg { get; set; }
        /// <summary>
        /// This flag is static, so one value governs every row. It picks 1 or 0 as the copy flag on
        /// uncheck and check-all commands.
        /// </summary>
        public static bool CopyAllFlag = false;

        public SendFormInfo()
        {
            _Type = string.Empty;
            _No = string.Empty;
            _Date = string.Empty;
            _Name = string.Empty;
            _Amount = string.Empty;
            _Method = string.Empty;
            _Ischecked = false;
            _Index = 0;

            Msg = new ObservableCollection<EmailMessage>();
            _fileSizeExeedMsg = false;
        }
        public List<EmailMessage> GetEmailMessageList()
        {
            return new List<EmailMessage>(Msg);
        }
        /// <summary>
        /// Adds the size from the mail editor's args to the first message, so Msg needs at least
        /// one message.
        /// </summary>
        private void OnEmailBrowseClick(object sender, WPFMailCmdArgs e)
        {
            Msg.ElementAt(0).FileSize = Msg.ElementAt(0).FileSize + e.FileSize;
        }
        /// <summary>
        /// Sets the check state at once with no command to the host, unlike Data_Check. Each of the
        /// two raises its notification under its own name.
        /// </summary>
        public bool Active
        {
            get => _Ischecked;
            set
            {
                _Ischecked = value;
                NotifyPropertyChanged(nameof(this.Active));
            }
        }
        public int Data_Index
        {
            get => _Index;
            set
            {
                _Index = value;
                NotifyPropertyChanged(nameof(this.Data_Index));
            }
        }

        public bool  FileSizeExeedMsg
        {
            get => _fileSizeExeedMsg;
            set
            {
                _fileSizeExeedMsg = value;
                NotifyPropertyChanged(nameof(this.FileSizeExeedMsg));
            }
        }
        public string Data_Type
        {
            get => _Type;
            set
            {
                _Type = value;
                NotifyPropertyChanged(nameof(this.Data_Type));
            }
        }

        /// <summary>
        /// Raises no notification. When it is true, Data_Check switches to check-all handling.
        /// </summary>
        public bool Data_CheckAll 
        { 
            get => _IscheckedAll;
            set
            {
                _IscheckedAll = value;
            }
        }
        /// <summary>
        /// In normal mode, a real change sends command 1 (check) or 2 (uncheck) with Data_Index,
        /// and it is applied only if _result stays at 0 or above; setting the same value does
        /// nothing. In check-all mode only true is handled: command 13 is sent even for a row
        /// already checked and applies only when _result is exactly 1, and false is ignored.
        /// </summary>
        public bool Data_Check
        {
            get => _Ischecked;
            set
            {
                if (_Ischecked != value && _IscheckedAll == false )
                {
                    QBSendFormCmdArgs Args;

                    if (value == true)
                    {
                        Args = new QBSendFormCmdArgs(Data_Index, SendFormDataMgr.SENDFORM_CHECKBOX_CLICK, 1);
                    }
                    else
                    {
                        if (CopyAllFlag)
                            Args = new QBSendFormCmdArgs(Data_Index, SendFormDataMgr.SENDFORM_CHECKBOX_UNCHECK_CLICK, 1);
                        else
                            Args = new QBSendFormCmdArgs(Data_Index, SendFormDataMgr.SENDFORM_CHECKBOX_UNCHECK_CLICK, 0);
                        
                    }
                    // Raised with a null sender. The handlers run synchronously, so _result is
                    // ready on the next line.
                    SendFormDataMgr.ExecuteQBSendFormCmd(null, Args);
                    if (Args._result >= 0)
                    {
                        _Ischecked = value;
                        NotifyPropertyChanged(nameof(this.Data_Check));
                    }
                }
                else if (_IscheckedAll == true)  // this situation is for clear all
                {
                    if (value == true)
                    {
                        QBSendFormCmdArgs Args;
                        if (CopyAllFlag)
                            Args = new QBSendFormCmdArgs(Data_Index, SendFormDataMgr.SENDFORM_CHECKBOX_ALLCHECK, 1);
                        else
                            Args = new QBSendFormCmdArgs(Data_Index, SendFormDataMgr.SENDFORM_CHECKBOX_ALLCHECK, 0);


                        SendFormDataMgr.ExecuteQBSendFormCmd(null, Args);
                        if (Args._result == 1)
                        {
                            _Ischecked = value;
                            NotifyPropertyChanged(nameof(this.Data_Check));
                        }
                    }
                }
            }
        }

        public string Data_No
        {
            get => _No;
            set
            {
                _No = value;
                NotifyPropertyChanged(nameof(this.Data_No));
            }
        }

        public string Data_Date
        {
            get => _Date;
            set
            {
                _Date = value;
                NotifyPropertyChanged(nameof(this.Data_Date));
            }
        }

        public string Data_Name
        {
            get => _Name;
            set
            {
                _Name = value;
                NotifyPropertyChanged(nameof(this.Data_Name));
            }
        }
        public string Data_Amount
        {
            get => _Amount;
            set
            {
                _Amount = value;
                NotifyPropertyChanged(nameof(this.Data_Amount));
            }
        }

        public string Data_Method
        {
            get => _Method;
            set
            {
                _Method = value;
                NotifyPropertyChanged(nameof(this.Data_Method));
            }
        }

        /// <summary>
        /// Adds an email message to this form
        /// </summary>
        /// <param name="obj"></param>
        public void AddMgs(EmailMessage obj)
        {
            // AddToCollection reads the first message added here to get the row's size.
            Msg.Add(obj);
        }
        
    }
}
