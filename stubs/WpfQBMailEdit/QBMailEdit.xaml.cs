// Stand-in for the host program's email editor control (WpfQBMailEdit), which can't be had.
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using Microsoft.Win32;

namespace WpfQBMailEdit
{
    /// <summary>
    /// Shows and edits one email: its addresses, subject, text and attachments.
    /// </summary>
    public partial class QBMailEdit : UserControl
    {
        /// <summary>The editor's current message; the view is bound to it.</summary>
        public static EmailMessage msg = new EmailMessage();

        /// <summary>Set by a host that places the editor in its send-forms list.</summary>
        public bool bFromSendForms;

        /// <summary>Raised when the user adds or removes an attachment.</summary>
        public event EventHandler<WPFMailCmdArgs> WPFEmailCmd;

        private static readonly Regex Address = new Regex(@"^[^@\s]+@[^@\s]+$");

        public QBMailEdit()
        {
            InitializeComponent();
        }

        public EmailMessage EmailMSG
        {
            get
            {
                return msg;
            }
        }

        public void SetTemplateSelection(int index)
        {
            EmailMSG.TemplateIndex = index;
        }

        public int GetTemplateSelection()
        {
            return EmailMSG.TemplateIndex;
        }

        public void changeAttachFileTextBlockColor(bool overLimit)
        {
            if (overLimit)
            {
                AttachFileTextBlock.Foreground = Brushes.Red;
            }
            else
            {
                AttachFileTextBlock.ClearValue(TextBlock.ForegroundProperty);
            }
        }

        public void HideorShowEinvoiceLink(string link)
        {
            EinvoiceLinkTextBlock.Visibility = string.IsNullOrEmpty(link) ? Visibility.Collapsed : Visibility.Visible;
        }

        /// <summary>
        /// Every address in To, Cc and Bcc must look like name@domain; empty fields pass.
        /// </summary>
        public bool ValidateFields()
        {
            return ValidateAddresses("To", EmailMSG.To) && ValidateAddresses("Cc", EmailMSG.Cc) && ValidateAddresses("Bcc", EmailMSG.Bcc);
        }

        private static bool ValidateAddresses(string field, string addresses)
        {
            string[] parts = addresses.Split(new[] { ',', ';' }).Select(part => part.Trim()).Where(part => part.Length > 0).ToArray();
            string bad = parts.FirstOrDefault(part => !Address.IsMatch(part));
            if (bad != null)
            {
                MessageBox.Show("\"" + bad + "\" in the " + field + " field is not a valid email address.", "Email", MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }
            return true;
        }

        // Raised only for the user's own edits: values that code assigns do not update the source.
        private void OnUserEdit(object sender, DataTransferEventArgs e)
        {
            EmailMSG.IsDirty = true;
            if (e.TargetObject == ToBox || e.TargetObject == CcBox)
            {
                EmailMSG.NameInfoUpdated = true;
            }
        }

        private void Browse_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            if (dialog.ShowDialog() != true)
            {
                return;
            }
            EmailMSG.FileList.Add(new FSItemVM { AttachmentType = FileAttachmentType.UserFile, FullPath = dialog.FileName, DisplayName = Path.GetFileName(dialog.FileName) });
            ChangeAttachments(true, new FileInfo(dialog.FileName).Length);
        }

        private void Remove_Click(object sender, RoutedEventArgs e)
        {
            FSItemVM item = AttachmentList.SelectedItem as FSItemVM;
            if (item == null || item.AttachmentType != FileAttachmentType.UserFile)
            {
                return;
            }
            EmailMSG.FileList.Remove(item);
            ChangeAttachments(false, File.Exists(item.FullPath) ? new FileInfo(item.FullPath).Length : 0);
        }

        private void ChangeAttachments(bool added, double fileSize)
        {
            EmailMSG.FileSize += added ? fileSize : -fileSize;
            EmailMSG.FileSizeText = Math.Ceiling(EmailMSG.FileSize / 1024) + " KB";
            WPFEmailCmd?.Invoke(this, new WPFMailCmdArgs
            {
                IsAttachment = added,
                FileSize = fileSize,
                Show_SF_SendNow = EmailMSG.FileSize <= EmailMSG.MaxFileSize * 1024 * 1000
            });
        }
    }
}
