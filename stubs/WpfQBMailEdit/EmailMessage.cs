// Stand-in for the host program's email editor control (WpfQBMailEdit), which can't be had.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using ManagedCommon.BusienssObjects;

namespace WpfQBMailEdit
{
    /// <summary>
    /// One email of a form. Its strings are never null; the properties the editor shows raise their change.
    /// </summary>
    public class EmailMessage : BusinessBase
    {
        private string _from;
        private string _to;
        private string _cc;
        private string _bcc;
        private string _sub;
        private string _text;
        private string _fileSizeText;
        private string _einvoiceLink;
        private bool _showBtnBrowse;
        private ObservableCollection<FSItemVM> _fileList;

        public EmailMessage()
        {
            ResetEmailMessage();
        }

        public string From { get => _from; set => SetText(ref _from, value, nameof(From)); }
        public string To { get => _to; set => SetText(ref _to, value, nameof(To)); }
        public string Cc { get => _cc; set => SetText(ref _cc, value, nameof(Cc)); }
        public string Bcc { get => _bcc; set => SetText(ref _bcc, value, nameof(Bcc)); }
        public string Sub { get => _sub; set => SetText(ref _sub, value, nameof(Sub)); }
        public string Text { get => _text; set => SetText(ref _text, value, nameof(Text)); }
        public string FileSizeText { get => _fileSizeText; set => SetText(ref _fileSizeText, value, nameof(FileSizeText)); }
        public string EinvoiceLink { get => _einvoiceLink; set => SetText(ref _einvoiceLink, value, nameof(EinvoiceLink)); }

        public bool ShowBtnBrowse
        {
            get => _showBtnBrowse;
            set
            {
                _showBtnBrowse = value;
                NotifyPropertyChanged(nameof(this.ShowBtnBrowse));
            }
        }

        public ObservableCollection<FSItemVM> FileList
        {
            get => _fileList;
            set
            {
                _fileList = value;
                NotifyPropertyChanged(nameof(this.FileList));
            }
        }

        /// <summary>Total size of the attachments, in bytes.</summary>
        public double FileSize { get; set; }
        /// <summary>Size limit of the attachments, in MB.</summary>
        public double MaxFileSize { get; set; }
        /// <summary>The chosen template; -1 is none.</summary>
        public int TemplateIndex { get; set; }
        public bool IsDirty { get; set; }
        public bool NameInfoUpdated { get; set; }
        public bool IsPayLinkLatest { get; set; }
        public bool ShowDefButtons { get; set; }
        public bool ShowTemplate { get; set; }
        public List<string> FromList { get; set; }
        public List<string> EmailDataList { get; set; }

        /// <summary>
        /// Empties the message. FileList gets a new list, never Clear(): the old one may be a row's own.
        /// </summary>
        public void ResetEmailMessage()
        {
            From = To = Cc = Bcc = Sub = Text = FileSizeText = EinvoiceLink = string.Empty;
            FileSize = 0;
            MaxFileSize = 0;
            TemplateIndex = -1;
            IsDirty = NameInfoUpdated = IsPayLinkLatest = ShowDefButtons = ShowTemplate = ShowBtnBrowse = false;
            FileList = new ObservableCollection<FSItemVM>();
        }

        private void SetText(ref string field, string value, string propertyName)
        {
            field = value ?? string.Empty;
            NotifyPropertyChanged(propertyName);
        }
    }
}
