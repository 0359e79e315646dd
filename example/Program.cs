// Stand-in for the host program: it fills the send-forms list with sample forms, answers every
// command the control raises through SendFormDataMgr.QBSendFormCmd, and sends no mail.
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using WpfQBMailEdit;
using WPFQBSendForms;

namespace Example
{
    public static class Program
    {
        private static Window window;
        private static int sortedColumn;
        private static bool sortedDescending;

        [STAThread]
        public static void Main()
        {
            SendFormDataMgr.QBSendFormCmd += OnSendFormCmd;

            AddForm("INV", "1001", "12/01/2026", "Bayside Cafe", "1,250.00", "bayside@example.com", 58000, "https://pay.example.com/inv/1001");
            AddForm("EST", "2001", "12/03/2026", "Hillview Dental", "980.00", "office@example.com", 61000, null);
            AddForm("STMT", "1201", "12/05/2026", "Bayside Cafe", "2,340.50", "bayside@example.com", 44000, null);
            AddForm("PST", "3001", "12/07/2026", "Greenfield Farms", "415.75", "accounts@example.com", 72000, null);

            window = new Window { Title = "Send Forms", Width = 760, Height = 600, Content = new QBSendForm() };
            new Application().Run(window);
        }

        private static void AddForm(string type, string number, string date, string name, string amount, string to, double fileSize, string payLink)
        {
            EmailMessage message = new EmailMessage
            {
                To = to,
                Sub = type + " " + number + " from Example Company",
                Text = "Dear " + name + ",\n\nPlease find the attached form.\n\nThank you for your business.",
                FileSize = fileSize,
                MaxFileSize = 10,
                FileSizeText = Math.Ceiling(fileSize / 1024) + " KB",
                TemplateIndex = 0,
                EinvoiceLink = payLink,
                IsPayLinkLatest = payLink != null
            };
            message.FileList.Add(new FSItemVM { DisplayName = type + " " + number + ".pdf" });

            SendFormInfo form = new SendFormInfo
            {
                Data_Index = QBSendForm.SendFormMgr.SendFormInfoObj.Count,
                Data_Type = type,
                Data_No = number,
                Data_Date = date,
                Data_Name = name,
                Data_Amount = amount
            };
            form.AddMgs(message);
            form.Data_Check = true;
            QBSendForm.SendFormMgr.AddToCollection(form);
        }

        private static void OnSendFormCmd(object sender, QBSendFormCmdArgs args)
        {
            args._result = 1;
            switch ((QBSendFormCmdArgs.Cmd)args._ID)
            {
                case QBSendFormCmdArgs.Cmd.enColumnSortType:
                case QBSendFormCmdArgs.Cmd.enColumnSortNum:
                case QBSendFormCmdArgs.Cmd.enColumnSortDate:
                case QBSendFormCmdArgs.Cmd.enColumnSortSendTo:
                case QBSendFormCmdArgs.Cmd.enColumnSortAmount:
                    Sort(args._ID);
                    break;
                case QBSendFormCmdArgs.Cmd.enSend:
                    string sent = string.Join("\n", QBSendForm.SendFormMgr.SendFormInfoObj.Where(form => form.Data_Check).Select(form => form.Msg[0].To + ": " + form.Msg[0].Sub));
                    MessageBox.Show("These emails would be sent:\n\n" + sent, "Send");
                    break;
                case QBSendFormCmdArgs.Cmd.enHelp:
                    MessageBox.Show("Check the forms to email, edit the selected form's email below the list, then choose Send Now.\nRemove Selected takes the checked forms off the list; a column header sorts it.", "Help");
                    break;
                case QBSendFormCmdArgs.Cmd.enSaveandClose:
                case QBSendFormCmdArgs.Cmd.enCloseAll:
                    window.Close();
                    break;
            }
        }

        // Orders the rows by the column's value, ascending, reversed when the same column comes again.
        private static void Sort(int column)
        {
            sortedDescending = column == sortedColumn && !sortedDescending;
            sortedColumn = column;
            Func<SendFormInfo, IComparable> value = ColumnValue(column);
            ObservableCollection<SendFormInfo> forms = QBSendForm.SendFormMgr.SendFormInfoObj;
            SendFormInfo[] sorted = (sortedDescending ? forms.OrderByDescending(value) : forms.OrderBy(value)).ToArray();
            for (int i = 0; i < sorted.Length; i++)
            {
                forms.Move(forms.IndexOf(sorted[i]), i);
                sorted[i].Data_Index = i;
            }
        }

        // Amounts and dates compare by value (invariant culture, month/day/year); the other columns by text.
        private static Func<SendFormInfo, IComparable> ColumnValue(int column)
        {
            switch ((QBSendFormCmdArgs.Cmd)column)
            {
                case QBSendFormCmdArgs.Cmd.enColumnSortType:
                    return form => form.Data_Type;
                case QBSendFormCmdArgs.Cmd.enColumnSortNum:
                    return form => form.Data_No;
                case QBSendFormCmdArgs.Cmd.enColumnSortDate:
                    return form => DateTime.Parse(form.Data_Date, CultureInfo.InvariantCulture);
                case QBSendFormCmdArgs.Cmd.enColumnSortSendTo:
                    return form => form.Data_Name;
                default:
                    return form => decimal.Parse(form.Data_Amount, NumberStyles.Number, CultureInfo.InvariantCulture);
            }
        }
    }
}
