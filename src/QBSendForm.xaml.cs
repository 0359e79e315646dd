/*
 * Backs an email-sending screen that lists forms in a ListView (SendFormlist) beside a shared
 * message editor (EmailContent), and keeps the row data, check boxes, count labels,
 * attachment-size total and Send button consistent as the user works. Each row holds its own
 * message in Msg[0]. On a selection change the editor's fields are written back into the
 * previously selected row, and the new row's message is loaded into the editor. Most actions end
 * by passing a QBSendFormCmdArgs to SendFormDataMgr.ExecuteQBSendFormCmd, which acts on the row
 * given by index. Row state lives in the static SendFormMgr, and re-entrant selection and check
 * events are controlled through the g_ flag fields.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using ManagedCommon.Utils;
using WpfQBMailEdit;
using System.Windows.Threading;
using ManagedCommon.Model;

namespace WPFQBSendForms
{
	/// <summary>
	/// Interaction logic for QBSendForm.xaml
	/// </summary>
	public partial class QBSendForm : UserControl
	{
		/// <summary>
		/// Header "select all" check box, found by name in UserControl_Loaded; it stays null if the
		/// template has no element named "AllCheck", and every use checks for that.
		/// </summary>
		private CheckBox g_foundCheckBox = null;

		/// <summary>
		/// Index of the row whose message the editor currently shows. Selection handlers save the
		/// editor into this row before loading another, and they snap back to it when validation or
		/// a size check fails.
		/// </summary>
		public int g_PrevSelectionRowIndex = 0;
		public bool g_prevSelectedRowEnabled = true;
		public string g_PrevSelectedRowItemNum = "";
		public string g_prevSelectedRowItemType = "";
		public int g_CurrentSelectionRowIndex = -1;

		/// <summary>
		/// Set once an attachment is added or removed in the editor; Close then asks for
		/// confirmation before it saves and closes.
		/// </summary>
		public bool g_NewFileattached = false;

		/// <summary>
		/// While true, ValidateFail reports success without validating, so the first programmatic
		/// selection after loading or removing rows is not blocked by an empty or partial editor.
		/// </summary>
		public bool g_bfirstTime = false;
		/// <summary>
		/// Raised around the selection reset that follows a failed validation, so the nested
		/// SelectionChanged that the reset raises fails at once without running field validation
		/// and showing a second message.
		/// </summary>
		public bool g_bMultiplePopUp = false;
		/// <summary>
		/// Guards the attachment-size path in the selection handlers: while true, the nested event
		/// raised by a snap-back skips the reload, and the size warning is not shown.
		/// </summary>
		public bool g_fileExceedPopUP = false;

		/// <summary>
		/// True only while code sets or clears the header box itself, so AllCheckBox_Checked and
		/// AllCheckBox_UNChecked skip their bulk work for that change.
		/// </summary>
		public bool g_bCheckAll = false;
		/// <summary>
		/// True while the header box updates every row; the per-row check handlers then do not move
		/// the selection and do not refresh the labels for each row.
		/// </summary>
		private bool g_bGlobalCheckBoxClicked = false;

		public enum ColumnHeader
		{
			NONE,
			TYPE,
			NUM,
			DATE,
			SENDTO,
			AMOUNT
		}

		private GridViewColumnHeader currentSortedByColumn = null;
		private SendFormSortAdorner currentSortAdorner = null;

		/// <summary>
		/// Static, so every instance of this control shares one data manager and row list; the
		/// SENDFORMMGR setter replaces it for all of them.
		/// </summary>
		public static SendFormDataMgr SendFormMgr = new SendFormDataMgr();
		public static SendFormInfo FormInfo = new SendFormInfo();

		public QBSendForm()
		{
			InitializeComponent();
			this.PreviewKeyDown += HandleEsc;
			// Registered with handledEventsToo set to true, so column-resize drags reach
			// RestrictColumnWidth even after the header thumb marks the event handled.
			SendFormlist.AddHandler(System.Windows.Controls.Primitives.Thumb.DragDeltaEvent, new System.Windows.Controls.Primitives.DragDeltaEventHandler(RestrictColumnWidth), true);
			// Bindings in the XAML resolve against the shared manager. SendBtn_Click and Close
			// read the manager back from DataContext.
			this.DataContext = SendFormMgr;
		}
		public static bool IsDuplicateInvoiceTransactionNumberFixDisabled()
		{
			return ManagedCommon.Utils.Featuresbridge.IsDuplicateInvoiceTransactionNumberFixDisabled();
		}

		public SendFormInfo SENDFORMINFO
		{
			get
			{
				return FormInfo;
			}
			set
			{
				FormInfo = value;
			}
		}

		public SendFormDataMgr SENDFORMMGR
		{
			get
			{
				return SendFormMgr;
			}
			set
			{
				SendFormMgr = value;
			}
		}

		/// <summary>
		/// Escape anywhere in the control, caught on the tunnelling preview pass, sends the
		/// close-all command for row 0.
		/// </summary>
		private void HandleEsc(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Escape)
			{
    			QBSendFormCmdArgs Args = new QBSendFormCmdArgs(0, (int)QBSendFormCmdArgs.Cmd.enCloseAll, 1);
		        SendFormDataMgr.ExecuteQBSendFormCmd(this, Args);
			}
		}

		/// <summary>
		/// Attachment add and remove notices from the editor arrive in obj_WPFEmailCmd once the
		/// editor has loaded.
		/// </summary>
		private void QBMailEdit_Loaded(object sender, RoutedEventArgs e)
		{
			EmailContent.WPFEmailCmd += new EventHandler<WpfQBMailEdit.WPFMailCmdArgs>(obj_WPFEmailCmd);
		}

		/// <summary>
		/// Raises g_bCheckAll around the change, so the Checked handler that fires leaves the rows
		/// alone and only the header's look changes.
		/// </summary>
		private void SetCheckAll_CheckBox()
		{
			if (g_foundCheckBox != null)
			{
				if (g_foundCheckBox.IsChecked == false)
				{
					g_bCheckAll = true;
					g_foundCheckBox.IsChecked = true;
					g_bCheckAll = false;
				}
			}
		}
		private void ResetCheckAll_CheckBox()
		{
			if (g_foundCheckBox != null)
			{
				if (g_foundCheckBox.IsChecked == true)
				{
					g_bCheckAll = true;
					g_foundCheckBox.IsChecked = false;
					g_bCheckAll = false;
				}
			}
		}

		/// <summary>
		/// Returns false when any checked row's first message is larger than the editor's limit.
		/// The limit is MaxFileSize * 1024 * 1000, so a limit of 10 gives 10,240,000. Unchecked
		/// rows never block sending.
		/// </summary>
		private bool SetSendBtnActive()
		{
			bool bVal = true;
			for (int loop = 0; loop < SENDFORMMGR.GetSendFormInfoList().Count; loop++)
			{
				if (SENDFORMMGR.SendFormInfoObj.ElementAt(loop).Data_Check == true)
				{
					if (SENDFORMMGR.SendFormInfoObj.ElementAt(loop).Msg.ElementAt(0).FileSize > (EmailContent.EmailMSG.MaxFileSize * 1024 * 1000))
					{
						bVal = false;
						break;
					}
				}
			}
			return bVal;
		}
		/// <summary>
		/// Keeps both the running total and the affected row's size in step with each attachment
		/// change. It then decides the Send button state for a checked row and recolours the
		/// attachment text from the event's Show_SF_SendNow value.
		/// </summary>
		void obj_WPFEmailCmd(object sender, WPFMailCmdArgs e)
		{

			if (SendFormlist.Items.Count > 0)
			{
				g_NewFileattached = true;

				int index = SendFormlist.SelectedIndex;
				// With no row selected, an added or removed attachment is counted against the first
				// row so the running total and the per-row size stay in step.
				if (index == -1) { index = 0; }
				if (e.IsAttachment == true)
				{
					SENDFORMMGR.TotalFileSize += e.FileSize;
					SENDFORMMGR.SendFormInfoObj.ElementAt(index).Msg.ElementAt(0).FileSize += e.FileSize;
				}
				else
				{
					SENDFORMMGR.TotalFileSize -= e.FileSize;
					SENDFORMMGR.SendFormInfoObj.ElementAt(index).Msg.ElementAt(0).FileSize -= e.FileSize;
				}
				if (SENDFORMMGR.SendFormInfoObj.ElementAt(index).Data_Check == true)
				{
					// Both tests below act only when the row is checked and its size is above its
					// MaxFileSize value; in either case the button takes the event's
					// Show_SF_SendNow value.
					if ((SendBtn.IsEnabled == false) && (SENDFORMMGR.SendFormInfoObj.ElementAt(index).Msg.ElementAt(0).FileSize > (SENDFORMMGR.SendFormInfoObj.ElementAt(index).Msg.ElementAt(0).MaxFileSize)) && (SetSendBtnActive() == true))
					{
						SendBtn.IsEnabled = e.Show_SF_SendNow;
					}
					if ((SendBtn.IsEnabled == true) && (SENDFORMMGR.SendFormInfoObj.ElementAt(index).Msg.ElementAt(0).FileSize > (SENDFORMMGR.SendFormInfoObj.ElementAt(index).Msg.ElementAt(0).MaxFileSize)))
					{
						SendBtn.IsEnabled = e.Show_SF_SendNow;
					}
				}
				// The estimate text uses the count of checked rows together with the updated
				// total.
				SENDFORMMGR.SFfileSizeText = SENDFORMMGR.SFCalculateTimetoSendFiles(GetCheckedItemCount(),SENDFORMMGR.TotalFileSize);
				infoLabel.Content = SENDFORMMGR.SFfileSizeText;

                if (e.Show_SF_SendNow == false)
                {
                    EmailContent.changeAttachFileTextBlockColor(true);
                }
                else
                {
                    EmailContent.changeAttachFileTextBlockColor(false);
                }
			}
		}

		/// <summary>
		/// Depth-first search of the visual tree. With an empty childName it returns the first
		/// element of type T. With a name, a T whose name differs is skipped, and its descendants
		/// are not searched. Returns null when nothing matches or parent is null.
		/// </summary>
		public T FindChild<T>(DependencyObject parent, string childName) where T : DependencyObject
		{
			// Confirm parent and childName are valid. 
			if (parent == null) return null;

			T foundChild = null;

			int childrenCount = VisualTreeHelper.GetChildrenCount(parent);
			for (int i = 0; i < childrenCount; i++)
			{
				var child = VisualTreeHelper.GetChild(parent, i);
				// If the child is not of the request child type child
				T childType = child as T;
				// Only elements that are not T are descended into, so a matching element nested
				// inside another T is never reached.
				if (childType == null)
				{
					// recursively drill down the tree
					foundChild = FindChild<T>(child, childName);

					// If the child is found, break so we do not overwrite the found child. 
					if (foundChild != null) break;
				}
				else if (!string.IsNullOrEmpty(childName))
				{
					var frameworkElement = child as FrameworkElement;
					// If the child's name is set for search
					if (frameworkElement != null && frameworkElement.Name == childName)
					{
						// if the child's name is of the request name
						foundChild = (T)child;
						break;
					}
				}
				else
				{
					// child element found.
					foundChild = (T)child;
					break;
				}
			}

			return foundChild;
		}
		/// <summary>
		/// Configures the editor for this screen, then selects row 0 with g_bfirstTime set, so the
		/// first selection change loads that row without validating the empty editor. With no rows,
		/// Send and Remove are disabled and focus goes to Close.
		/// </summary>
		void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
			EmailContent.EmailMSG.ShowDefButtons = false;
			EmailContent.EmailMSG.ShowTemplate = true;
			EmailContent.EmailMSG.ShowBtnBrowse = true;
            EmailContent.bFromSendForms = true;

			// The header check box lives in the GridView header template, so it is found by
			// walking the visual tree rather than through a generated field.
			g_foundCheckBox = FindChild<CheckBox>(this, "AllCheck");

			SetLableString();
			SetSendCountLablestring();

			if (SendFormlist.Items.Count > 0)
			{
				g_bfirstTime = true;
				SendFormlist.SelectedIndex = 0;
				SendFormlist.Focus();
			}
			else
			{
				SendBtn.IsEnabled = false;
				RemoveSelectedBtn.IsEnabled = false;
				CloseBtn.Focus();
			}

			SENDFORMMGR.SFfileSizeText = SENDFORMMGR.SFCalculateTimetoSendFiles(GetCheckedItemCount(),SENDFORMMGR.TotalFileSize);
			infoLabel.Content = SENDFORMMGR.SFfileSizeText;
		}

		/// <summary>
		/// Walks indexes up to SendFormlist.Items.Count and reads them from SendFormInfoObj, so it
		/// relies on the list view showing exactly that collection in the same order.
		/// </summary>
		public int GetCheckedItemCount()
		{
			int checkedCount = 0;
			for (int loop = 0; loop < SendFormlist.Items.Count; loop++)
			{
				if (SENDFORMMGR.SendFormInfoObj.ElementAt(loop).Data_Check == true)
				{
					checkedCount++;
				}
			}
			return checkedCount;
		}
		/// <summary>
		/// Writes the checked and total counts. When every row is checked and there is at least one
		/// row, it also ticks the header box through SetCheckAll_CheckBox, which leaves the rows
		/// untouched.
		/// </summary>
		public void SetLableString()
		{
			int itemCount = SendFormlist.Items.Count;

			int checkedCount = GetCheckedItemCount();

			selectedCountText.Text = checkedCount.ToString();
			totalCountText.Text = itemCount.ToString();

			if ((itemCount > 0) && (itemCount == checkedCount))
			{
				SetCheckAll_CheckBox();
			}
		}
		public void SetSendCountLablestring()
		{
			int checkedCount = GetCheckedItemCount();

			sendCountText.Text = checkedCount.ToString();
		}
		/// <summary>
		/// Used after a bulk header change to show either the full row count or 0 without counting
		/// the rows again.
		/// </summary>
		public void SetLableAllstring(bool value)
		{
			int itemCount = SendFormlist.Items.Count;

			if (value == true)
			{
				selectedCountText.Text = itemCount.ToString();
			}
			else
			{
				selectedCountText.Text = "0";
			}
		}
		public void SetAllSendCountLablestring(bool value)
		{
			int itemCount = SendFormlist.Items.Count;
			if (value == true)
			{
				sendCountText.Text = itemCount.ToString();
			}
			else
			{
				sendCountText.Text = "0";
			}
		}
		
		/// <summary>
		/// Counts checked rows first and warns when there are none. After the user confirms, it
		/// walks backwards so that removing row j does not shift the rows still to be visited. Each
		/// row is first shown in the editor through OnSelection_Changed_force, then removed.
		/// </summary>
		private void RemoveSelectedBtn_click(object sender, RoutedEventArgs e)
		{
			SendFormInfo si;
			int checkedItemCount = 0;

			for (int j = SendFormlist.Items.Count - 1; j >= 0; j--)
			{
				si = (SendFormInfo)SendFormlist.Items[j];
				if (si._Ischecked == true)
				{
					checkedItemCount++;
				}
			}
			if (checkedItemCount == 0)
			{
				System.Windows.Controls.TextBlock textBlock = new System.Windows.Controls.TextBlock();
				textBlock.TextWrapping = TextWrapping.Wrap;
				textBlock.Margin = new Thickness(10);
				textBlock.Inlines.Add("No emails selected to remove.\n");
				textBlock.Inlines.Add("Please select at least one email to remove.");
				CustomMessageBoxExtended.CustomShowOk(textBlock,
					"QuickBooks Information", "OK",
					MessageBoxImage.Asterisk, HorizontalAlignment.Center);
				return;
			}
			// The confirmation wording is fixed here rather than read from the string resources
			// used elsewhere.
			string prompt = "Are you sure you want to remove the selected email?" + Environment.NewLine + Environment.NewLine
				+ "This could take several minutes if you’re removing a lot of email.";
			string title = "QuickBooks Email Forms";
			
			MessageBoxImage icon = System.Windows.MessageBoxImage.Question;
			if (ManagedCommon.Model.CustomMessageBox.ShowOKCancel(prompt, title, "Remove Email", "Cancel", icon) == MessageBoxResult.Cancel)
			{
				if (SendFormlist.Items.Count != 0)
				{
					SendFormlist.Focus();
				}
				return;
			}
			for (int loop = SendFormlist.Items.Count - 1; loop >= 0; loop--)
			{
				si = (SendFormInfo)SendFormlist.Items[loop];
				if (si._Ischecked == true)
				{
					// Loads the row into the editor before removal, so RemoveAtPos finds that
					// row's size in EmailMSG.FileSize when it recomputes the total.
					OnSelection_Changed_force(si, SendFormlist);
					RemoveAtPos(loop);
					checkedItemCount--;
				}
			}
			if (SendFormlist.Items.Count != 0)
			{
				EmailContent.EmailMSG.ResetEmailMessage();
				g_bfirstTime = true;
				// Going through -1 raises SelectionChanged even when row 0 was already selected,
				// so the editor reloads the row now at the top.
				SendFormlist.SelectedIndex = -1;
				SendFormlist.SelectedIndex = 0;
				SendFormlist.Focus();
			}
			else
			{
				EmailContent.EmailMSG.ResetEmailMessage();
				// With every row removed, the estimate text gets a fixed message instead of a
				// computed one.
				SENDFORMMGR.SFfileSizeText = "No email selected to send";
				SendBtn.IsEnabled = false;
				RemoveSelectedBtn.IsEnabled = false;
				ResetCheckAll_CheckBox();
				CloseBtn.Focus();
			}

			SetLableString();
			SetSendCountLablestring();
			infoLabel.Content = SENDFORMMGR.SFfileSizeText;
		}

		/// <summary>
		/// Removes row i through the remove command, then fixes the local list, the total size and
		/// the Send button. Because Items.Count is compared with its value from before the command,
		/// the follow-up work runs only when a row actually went away.
		/// </summary>
		private void RemoveAtPos(int i)
		{
			double remainingTotalFileSize = 0;
			bool calcMaxFileSize = false;
			double PreFileSize = 0;
			double MaxFileSize = 0;

			// A disabled Send button means an oversized checked row exists; raising
			// g_fileExceedPopUP keeps the selection events during removal from showing the size
			// warning.
			if (SendBtn.IsEnabled == false)
			{
				g_fileExceedPopUP = true;
			}

			if (SendFormlist.Items.Count > 0)
			{
				if (SENDFORMMGR.SendFormInfoObj.ElementAt(i).Data_Check == true)
				{
					calcMaxFileSize = true;
					// The editor's FileSize is taken as this row's size because the caller has
					// just loaded the row into the editor. Example: a total of 5,000,000 with a
					// row of 2,000,000 leaves 3,000,000.
					remainingTotalFileSize = SENDFORMMGR.TotalFileSize - EmailContent.EmailMSG.FileSize;
				}
				else
				{
					remainingTotalFileSize = SENDFORMMGR.TotalFileSize;
				}
				// The size and limit for the re-check below are read from row 0, in bytes, using
				// the same * 1024 * 1000 scale.
				PreFileSize = SENDFORMMGR.SendFormInfoObj.ElementAt(0).Msg.ElementAt(0).FileSize;
				MaxFileSize = SENDFORMMGR.SendFormInfoObj.ElementAt(0).Msg.ElementAt(0).MaxFileSize * 1024 * 1000;
			}

			int Cnt = SendFormlist.Items.Count;

			if (i == -1)
			{
    			QBSendFormCmdArgs Args = new QBSendFormCmdArgs(i, (int)QBSendFormCmdArgs.Cmd.enRemoveRow, 1);
   		 		SendFormDataMgr.ExecuteQBSendFormCmd(this, Args);
			}
			else
			{
    			QBSendFormCmdArgs Args = new QBSendFormCmdArgs(i, (int)QBSendFormCmdArgs.Cmd.enRemoveRow, 1);
		        SendFormDataMgr.ExecuteQBSendFormCmd(this, Args);
				// A negative _result means the command refused the removal; the local row is then
				// left in place and the count check below skips the follow-up.
				if (Args._result >= 0)
				{
					SENDFORMMGR.SendFormInfoObj.RemoveAt(i);
					if (SENDFORMMGR.SendFormInfoObj.Count > 0)
					{
						// Data_Index values after the removed row move down by one to match their
						// new positions. Removing index 1 from rows 0 to 3 leaves indexes 0, 1 and
						// 2.
						for (int lcnt = i; lcnt < SENDFORMMGR.SendFormInfoObj.Count; lcnt++)
						{
							SENDFORMMGR.SendFormInfoObj[lcnt].Data_Index -= 1;
						}
					}
				}
				CloseBtn.Focus();
			}
			if (SendFormlist.Items.Count < Cnt)
			{
				if (calcMaxFileSize == true)
				{
					g_fileExceedPopUP = false;
					// If the row read earlier was oversized, the button now follows whether the
					// new first row is checked; otherwise it is re-enabled only when no checked
					// row is left over the limit.
					if ((PreFileSize > MaxFileSize) && (SENDFORMMGR.SendFormInfoObj.Count > 0))
					{
						if (SENDFORMMGR.SendFormInfoObj.ElementAt(0).Data_Check == false)
						{
							SendBtn.IsEnabled = true;
							EmailContent.changeAttachFileTextBlockColor(false);
						}
						else
						{
							SendBtn.IsEnabled = false;
                            EmailContent.changeAttachFileTextBlockColor(true);
						}
					}
					else
						if ((SendBtn.IsEnabled == false) && (SetSendBtnActive() == true))
						{
							SendBtn.IsEnabled = true;
							EmailContent.changeAttachFileTextBlockColor(false);
						}
				}
				SENDFORMMGR.TotalFileSize = remainingTotalFileSize;
				SENDFORMMGR.SFfileSizeText = SENDFORMMGR.SFCalculateTimetoSendFiles(GetCheckedItemCount(),SENDFORMMGR.TotalFileSize);
				Cnt = SendFormlist.Items.Count;
				if (Cnt > 0)
				{
					EmailContent.EmailMSG.ResetEmailMessage();
					g_bfirstTime = true;
					SendFormlist.Focus();
				}
				else
				{
					EmailContent.EmailMSG.ResetEmailMessage();
                    EmailContent.HideorShowEinvoiceLink(string.Empty);
					SENDFORMMGR.SFfileSizeText = "No email selected to send";
					SendBtn.IsEnabled = false;
					ResetCheckAll_CheckBox();
					CloseBtn.Focus();
				}
				SetLableString();
				SetSendCountLablestring();
			}
			infoLabel.Content = SENDFORMMGR.SFfileSizeText;
		}

		/// <summary>
		/// Returns true when the move away from the editor must be blocked. With g_bfirstTime set
		/// it always returns false. With g_bMultiplePopUp set it returns true without calling
		/// ValidateFields.
		/// </summary>
		private Boolean ValidateFail()
		{
			Boolean fInvalid = false;

			if (!g_bfirstTime)
				if (!g_bMultiplePopUp)
				{
					if (!EmailContent.ValidateFields())
					{
						fInvalid = true;
					}
				}
				else
				{
					fInvalid = true;
				}
			return fInvalid;
		}

        /// <summary>
        /// Copies the editor's To and Cc into every row whose Data_Name matches the row being left,
        /// so all forms for the same name get the updated addresses.
        /// </summary>
        private void RefreshToAndCCEmailforNameUpdate(SendFormInfo updatedItem)
        {
            WpfQBMailEdit.EmailMessage msg;

            msg = EmailContent.EmailMSG;
            if (msg == null)
                return;

            foreach (SendFormInfo item in (SendFormMgr.SendFormInfoObj))
            {
                if (item.Data_Name == updatedItem.Data_Name)
                {
                    item.Msg[0].To = msg.To;
                    item.Msg[0].Cc = msg.Cc;
                }
            }
        }

		/// <summary>
		/// Handles both user and programmatic selection. While Send is disabled, it may snap back
		/// to an oversized checked row or load the new row and warn about size. Otherwise it
		/// validates the editor, writes it back into the previous row, loads the new row and asks
		/// the data manager whether the editor may be used for it. Setting SelectedIndex inside
		/// this handler raises it again, and the flags stop that nested call from repeating the
		/// work.
		/// </summary>
		private void OnSelection_Changed(object sender, SelectionChangedEventArgs e)
		{
			ListView bx = (ListView)sender;
			SendFormDataMgr dm = (SendFormDataMgr)bx.DataContext;
			int sfInfoCount = SendFormlist.Items.Count;

			SendFormInfo s = (SendFormInfo)SendFormlist.SelectedItem;

            // Name changes are applied to the rows before the editor is overwritten with the new
            // row's addresses; the flag is cleared afterwards so each update is copied only once.
            if (EmailContent.EmailMSG.NameInfoUpdated == true)
            {
                if (e.RemovedItems.Count > 0)
                {
                    SendFormInfo removedItem = e.RemovedItems[0] as SendFormInfo;
                    if (removedItem != null)
                        RefreshToAndCCEmailforNameUpdate(removedItem);
                }
                EmailContent.EmailMSG.NameInfoUpdated = false;
            }
			if (s != null)
			{
				// A disabled Send button here means some checked row is over the size limit.
				if (SendBtn.IsEnabled == false)
				{
					if (g_fileExceedPopUP == false)
					{
						g_fileExceedPopUP = true;
						g_CurrentSelectionRowIndex = SendFormlist.SelectedIndex;
						// When the row being left is checked and over the limit, the selection
						// goes back to it; the nested event raised by that reset finds
						// g_fileExceedPopUP true and skips this block.
						if ((SENDFORMMGR.SendFormInfoObj.ElementAtOrDefault(g_PrevSelectionRowIndex) != null) && (SENDFORMMGR.SendFormInfoObj.ElementAt(g_PrevSelectionRowIndex).Msg.ElementAt(0).FileSize > (SENDFORMMGR.SendFormInfoObj.ElementAt(g_PrevSelectionRowIndex).Msg.ElementAt(0).MaxFileSize * 1024 * 1000)) && (SENDFORMMGR.SendFormInfoObj.ElementAt(g_PrevSelectionRowIndex).Data_Check == true))
						{
							SendFormlist.SelectedIndex = g_PrevSelectionRowIndex;
						}
						else
						{
						    EmailMessage mg = s.Msg.ElementAt(0);
							//update To, Bcc, Cc values directlty
							EmailContent.EmailMSG.From = mg.From;
							EmailContent.EmailMSG.To = mg.To;
							EmailContent.EmailMSG.Bcc = mg.Bcc;
							EmailContent.EmailMSG.Cc = mg.Cc;
							EmailContent.EmailMSG.IsDirty = mg.IsDirty;
							EmailContent.EmailMSG.FileList = mg.FileList;
							EmailContent.EmailMSG.FromList = mg.FromList;
							EmailContent.EmailMSG.EmailDataList = mg.EmailDataList;
							EmailContent.EmailMSG.ShowDefButtons = false;
                        	EmailContent.EmailMSG.ShowTemplate = true;
							EmailContent.EmailMSG.ShowBtnBrowse = true;

							EmailContent.SetTemplateSelection(mg.TemplateIndex);
							EmailContent.EmailMSG.Text = mg.Text;
							EmailContent.EmailMSG.Sub = mg.Sub;
							EmailContent.EmailMSG.FileSize = mg.FileSize;
							EmailContent.EmailMSG.MaxFileSize = mg.MaxFileSize;
							int pos = 0;
							// The size text is cut at its first dot, so "2.45" shows as "2"; text
							// with no dot is kept as it is.
							if ((pos = mg.FileSizeText.IndexOf(".")) != -1)
							{
								EmailContent.EmailMSG.FileSizeText = mg.FileSizeText.Substring(0, pos);
							}
							else
							{
								EmailContent.EmailMSG.FileSizeText = mg.FileSizeText;
							}
						}

						g_PrevSelectionRowIndex = bx.SelectedIndex;
						g_fileExceedPopUP = false;
					}
					// Shows the size warning once the selection has settled, using the limit in
					// the same * 1024 * 1000 scale.
					if((g_fileExceedPopUP == false) && (EmailContent.EmailMSG.FileSize > (EmailContent.EmailMSG.MaxFileSize * 1024 * 1000)))
					{
						string strFileSizeAlert = ManagedCommon.StringResources.StrSFAttachAlert;
						string strFileSizeAlert2 = ManagedCommon.StringResources.StrSFAttachAlert2;
						ManagedCommon.Model.CustomMessageBox.Show(strFileSizeAlert
																+ EmailContent.EmailMSG.MaxFileSize
                                                                + "MB size limit." + "\r\n"
                                                                + strFileSizeAlert2,
							ManagedCommon.StringResources.StrMessageCaptionWarning, 
							MessageBoxButton.OK, 
							MessageBoxImage.Warning);
					}
				}
				else
				{
					if (ValidateFail())
					{
						g_bMultiplePopUp = true;
						g_fileExceedPopUP = false;
						// Going back to the previous row keeps the user on the form whose fields
						// failed validation.
						SendFormlist.SelectedIndex = g_PrevSelectionRowIndex;
						g_bMultiplePopUp = false;
						if (SendBtn.IsEnabled == true)
						{
							EmailContent.changeAttachFileTextBlockColor(false);
						}
						if (EmailContent.EmailMSG.FileSize > (EmailContent.EmailMSG.MaxFileSize * 1024 * 1000))
						{
							EmailContent.changeAttachFileTextBlockColor(true);
						}
						else
						{
							EmailContent.changeAttachFileTextBlockColor(false);
						}
					}
					else
					{
						g_bMultiplePopUp = false;
						g_fileExceedPopUP = false;
						// The write-back needs a template selection and an index that is still in
						// range; the column sort sets the index to -1 to skip this after rows are
						// reordered.
						if ((EmailContent.GetTemplateSelection() >= 0) && (g_PrevSelectionRowIndex >= 0) && (g_PrevSelectionRowIndex < sfInfoCount))
						{
							dm.SendFormInfoObj[g_PrevSelectionRowIndex].Msg[0].TemplateIndex = EmailContent.GetTemplateSelection();
							dm.SendFormInfoObj[g_PrevSelectionRowIndex].Msg[0].Text = EmailContent.EmailMSG.Text;
							dm.SendFormInfoObj[g_PrevSelectionRowIndex].Msg[0].Bcc = EmailContent.EmailMSG.Bcc;
							dm.SendFormInfoObj[g_PrevSelectionRowIndex].Msg[0].Cc = EmailContent.EmailMSG.Cc;
							dm.SendFormInfoObj[g_PrevSelectionRowIndex].Msg[0].Sub = EmailContent.EmailMSG.Sub;
							dm.SendFormInfoObj[g_PrevSelectionRowIndex].Msg[0].To = EmailContent.EmailMSG.To;
							dm.SendFormInfoObj[g_PrevSelectionRowIndex].Msg[0].From = EmailContent.EmailMSG.From;
							dm.SendFormInfoObj[g_PrevSelectionRowIndex].Msg[0].FileSize = EmailContent.EmailMSG.FileSize;
							dm.SendFormInfoObj[g_PrevSelectionRowIndex].Msg[0].FileSizeText = EmailContent.EmailMSG.FileSizeText;
							dm.SendFormInfoObj[g_PrevSelectionRowIndex].Msg[0].MaxFileSize = EmailContent.EmailMSG.MaxFileSize;
							dm.SendFormInfoObj[g_PrevSelectionRowIndex].Msg[0].IsDirty = EmailContent.EmailMSG.IsDirty;
						}
						
						g_bfirstTime = false;

						EmailMessage mg = s.Msg.ElementAt(0);


                        //E-Invoicing
                        EmailContent.EmailMSG.EinvoiceLink = mg.EinvoiceLink;
                        EmailContent.EmailMSG.IsPayLinkLatest = mg.IsPayLinkLatest;

                        //to get the visibility status of the received email link
                        String einvvoiceLinkForCurrentRow = mg.EinvoiceLink;
                        // An e-invoice link is shown only when it is marked as the latest pay
                        // link; otherwise an empty string hides it.
                        if (!String.IsNullOrEmpty(einvvoiceLinkForCurrentRow))
                        {
                            if (!mg.IsPayLinkLatest)
                            {
                                einvvoiceLinkForCurrentRow = string.Empty;
                            }
                        }
                        
                        //visibility management done for the email link for the newly selected row based on the stored datatag of Email link
                        EmailContent.HideorShowEinvoiceLink(einvvoiceLinkForCurrentRow);
                        //E-Invoicing-done



						//update To, Bcc, Cc values directlty
						EmailContent.EmailMSG.From = mg.From;
						EmailContent.EmailMSG.To = mg.To;
						EmailContent.EmailMSG.Bcc = mg.Bcc;
						EmailContent.EmailMSG.Cc = mg.Cc;
						EmailContent.EmailMSG.IsDirty = mg.IsDirty;
						EmailContent.EmailMSG.FileList = mg.FileList;
						EmailContent.EmailMSG.FromList = mg.FromList;
						EmailContent.EmailMSG.EmailDataList = mg.EmailDataList;
						EmailContent.EmailMSG.ShowDefButtons = false;
                        EmailContent.EmailMSG.ShowTemplate = true;
						EmailContent.EmailMSG.ShowBtnBrowse = true;

						EmailContent.SetTemplateSelection(mg.TemplateIndex);
						EmailContent.EmailMSG.Text = mg.Text;
						EmailContent.EmailMSG.Sub = mg.Sub;
						EmailContent.EmailMSG.FileSize = mg.FileSize;
						EmailContent.EmailMSG.MaxFileSize = mg.MaxFileSize;
						int pos = 0;
						if((pos = mg.FileSizeText.IndexOf(".")) != -1)
						{
							EmailContent.EmailMSG.FileSizeText = mg.FileSizeText.Substring(0, pos);
						}
						else
						{
							EmailContent.EmailMSG.FileSizeText = mg.FileSizeText;
						}

						// The editor stays disabled until the selection command below, or the
						// previous row's saved state, turns it back on.
						EmailContent.IsEnabled =  false;
						SetLableString();
						SetSendCountLablestring();
                        // fix for the duplicate invoice number issue
                        bool IsDuplicateFixNeeded = false;
                        // Invoices whose number matches the previous row still send the selection
                        // command, unless the feature switch reports this handling as disabled.
                        if ((s.Data_Type.Equals("INV")) && (s.Data_No.Equals(g_PrevSelectedRowItemNum)) && (!IsDuplicateInvoiceTransactionNumberFixDisabled()))
                        {
                            IsDuplicateFixNeeded = true;
                        }
                        // The selection command is skipped only when the number and type both
                        // match the previous row and the type is not PST or STMT; in that case the
                        // previous row's enabled state is reused.
                        if ((s.Data_No.Equals(g_PrevSelectedRowItemNum) == false) ||
						   	(s.Data_Type.Equals(g_prevSelectedRowItemType) == false) ||
						   	s.Data_Type.Equals("PST") || s.Data_Type.Equals("STMT") || IsDuplicateFixNeeded)
						{
							QBSendFormCmdArgs Args = new QBSendFormCmdArgs(s.Data_Index, (int)QBSendFormCmdArgs.Cmd.enSelectionChanged, 1);
							SendFormDataMgr.ExecuteQBSendFormCmd(this, Args);
							// A negative result leaves the editor disabled for this row.
							if (Args._result < 0)
							{
								EmailContent.IsEnabled = false;                                 
							}
							else
							{
								EmailContent.IsEnabled = true;
							}
						}
						else
						{
							EmailContent.IsEnabled = g_prevSelectedRowEnabled;
						}
						
						
						if (e.RemovedItems.Count > 0)
						{
							SendFormInfo removedrow = (SendFormInfo)e.RemovedItems[0];
							if(removedrow != null)
							{	
								// An unchecked row that was left gets a deselection command for
								// its Data_Index; checked rows do not.
								if (removedrow.Data_Check == false)
								{
                                    QBSendFormCmdArgs Args = new QBSendFormCmdArgs(removedrow.Data_Index, (int)QBSendFormCmdArgs.Cmd.enDeSelectionChanged, 1);
                                    SendFormDataMgr.ExecuteQBSendFormCmd(this, Args);
								}
							}
						}
						// Records what is now shown in the editor, so the next change knows where
						// to write back and whether it may skip the selection command.
						g_PrevSelectionRowIndex = bx.SelectedIndex;
						g_PrevSelectedRowItemNum = s.Data_No;
						g_prevSelectedRowItemType = s.Data_Type;
						g_prevSelectedRowEnabled =  EmailContent.IsEnabled;
					}
				}
				if (SendBtn.IsEnabled == true)
				{
					EmailContent.changeAttachFileTextBlockColor(false);
				}
				if (EmailContent.EmailMSG.FileSize > (EmailContent.EmailMSG.MaxFileSize * 1024 * 1000))
				{
					EmailContent.changeAttachFileTextBlockColor(true);
				}
				else
				{
					EmailContent.changeAttachFileTextBlockColor(false);
				}
			}
			else
			{
				g_fileExceedPopUP = false;
			}
		}
		
		// Differentiate this from above event method due to race condition issue seen ST-818
		private void OnSelection_Changed_force(SendFormInfo s, ListView bx)
		{
			SendFormDataMgr dm = (SendFormDataMgr)bx.DataContext;
			int sfInfoCount = SendFormlist.Items.Count;

			if (s != null)
			{
				if (SendBtn.IsEnabled == false)
				{
					if (g_fileExceedPopUP == false)
					{
						g_fileExceedPopUP = true;
						g_CurrentSelectionRowIndex = SendFormlist.SelectedIndex;
						// Checks whether the previously shown row is checked and over the limit;
						// if so, the list selection goes back to that row instead of loading the
						// passed row.
						if ((SENDFORMMGR.SendFormInfoObj.ElementAtOrDefault(g_PrevSelectionRowIndex) != null) && (SENDFORMMGR.SendFormInfoObj.ElementAt(g_PrevSelectionRowIndex).Msg.ElementAt(0).FileSize > (SENDFORMMGR.SendFormInfoObj.ElementAt(g_PrevSelectionRowIndex).Msg.ElementAt(0).MaxFileSize * 1024 * 1000)) && (SENDFORMMGR.SendFormInfoObj.ElementAt(g_PrevSelectionRowIndex).Data_Check == true))
						{
							SendFormlist.SelectedIndex = g_PrevSelectionRowIndex;
						}
						else
						{
							EmailMessage msg = s.Msg.ElementAt(0);
							//update To, Bcc, Cc values directlty
							EmailContent.EmailMSG.From = msg.From;
							EmailContent.EmailMSG.To = msg.To;
							EmailContent.EmailMSG.Bcc = msg.Bcc;
							EmailContent.EmailMSG.Cc = msg.Cc;
							EmailContent.EmailMSG.IsDirty = msg.IsDirty;
							EmailContent.EmailMSG.FileList = msg.FileList;
							EmailContent.EmailMSG.FromList = msg.FromList;
							EmailContent.EmailMSG.EmailDataList = msg.EmailDataList;
							EmailContent.EmailMSG.ShowDefButtons = false;
                        	EmailContent.EmailMSG.ShowTemplate = true;
							EmailContent.EmailMSG.ShowBtnBrowse = true;

							EmailContent.SetTemplateSelection(msg.TemplateIndex);
							EmailContent.EmailMSG.Text = msg.Text;
							EmailContent.EmailMSG.Sub = msg.Sub;
							EmailContent.EmailMSG.FileSize = msg.FileSize;
							EmailContent.EmailMSG.MaxFileSize = msg.MaxFileSize;
							int pos = 0;
							if ((pos = msg.FileSizeText.IndexOf(".")) != -1)
							{
								EmailContent.EmailMSG.FileSizeText = msg.FileSizeText.Substring(0, pos);
							}
							else
							{
								EmailContent.EmailMSG.FileSizeText = msg.FileSizeText;
							}
						}

						g_PrevSelectionRowIndex = bx.SelectedIndex;
						g_fileExceedPopUP = false;
					}

					if ((g_fileExceedPopUP == false) && (EmailContent.EmailMSG.FileSize > (EmailContent.EmailMSG.MaxFileSize * 1024 * 1000)))
					{
						string strFileSizeAlert = ManagedCommon.StringResources.StrSFAttachAlert;
						string strFileSizeAlert2 = ManagedCommon.StringResources.StrSFAttachAlert2;
						ManagedCommon.Model.CustomMessageBox.Show(strFileSizeAlert
																+ EmailContent.EmailMSG.MaxFileSize
                                                                + "MB size limit." + "\r\n"
                                                                + strFileSizeAlert2,
							ManagedCommon.StringResources.StrMessageCaptionWarning, 
							MessageBoxButton.OK, 
							MessageBoxImage.Warning);
					}
				}
				else
				{
					if (ValidateFail())
					{
						g_bMultiplePopUp = true;
						g_fileExceedPopUP = false;
						SendFormlist.SelectedIndex = g_PrevSelectionRowIndex;
						g_bMultiplePopUp = false;
						if (SendBtn.IsEnabled == true)
						{
							EmailContent.changeAttachFileTextBlockColor(false);
						}
						if (EmailContent.EmailMSG.FileSize > (EmailContent.EmailMSG.MaxFileSize * 1024 * 1000))
						{
							EmailContent.changeAttachFileTextBlockColor(true);
						}
						else
						{
							EmailContent.changeAttachFileTextBlockColor(false);
						}
					}
					else
					{
						g_bMultiplePopUp = false;
						g_fileExceedPopUP = false;
						if ((EmailContent.GetTemplateSelection() >= 0) && (g_PrevSelectionRowIndex >= 0) && (g_PrevSelectionRowIndex < sfInfoCount))
						{
							// Writes the editor back into the previously shown row before the
							// passed row's message replaces it.
							dm.SendFormInfoObj[g_PrevSelectionRowIndex].Msg[0].TemplateIndex = EmailContent.GetTemplateSelection();
							dm.SendFormInfoObj[g_PrevSelectionRowIndex].Msg[0].Text = EmailContent.EmailMSG.Text;
							dm.SendFormInfoObj[g_PrevSelectionRowIndex].Msg[0].Bcc = EmailContent.EmailMSG.Bcc;
							dm.SendFormInfoObj[g_PrevSelectionRowIndex].Msg[0].Cc = EmailContent.EmailMSG.Cc;
							dm.SendFormInfoObj[g_PrevSelectionRowIndex].Msg[0].Sub = EmailContent.EmailMSG.Sub;
							dm.SendFormInfoObj[g_PrevSelectionRowIndex].Msg[0].To = EmailContent.EmailMSG.To;
							dm.SendFormInfoObj[g_PrevSelectionRowIndex].Msg[0].From = EmailContent.EmailMSG.From;
							dm.SendFormInfoObj[g_PrevSelectionRowIndex].Msg[0].FileSize = EmailContent.EmailMSG.FileSize;
							dm.SendFormInfoObj[g_PrevSelectionRowIndex].Msg[0].FileSizeText = EmailContent.EmailMSG.FileSizeText;
							dm.SendFormInfoObj[g_PrevSelectionRowIndex].Msg[0].MaxFileSize = EmailContent.EmailMSG.MaxFileSize;
							dm.SendFormInfoObj[g_PrevSelectionRowIndex].Msg[0].IsDirty = EmailContent.EmailMSG.IsDirty;
						}

						g_bfirstTime = false;

						EmailMessage msg = s.Msg.ElementAt(0);
						//update To, Bcc, Cc values directlty
						EmailContent.EmailMSG.From = msg.From;
						EmailContent.EmailMSG.To = msg.To;
						EmailContent.EmailMSG.Bcc = msg.Bcc;
						EmailContent.EmailMSG.Cc = msg.Cc;
						EmailContent.EmailMSG.IsDirty = msg.IsDirty;
						EmailContent.EmailMSG.FileList = msg.FileList;
						EmailContent.EmailMSG.FromList = msg.FromList;
						EmailContent.EmailMSG.EmailDataList = msg.EmailDataList;
						EmailContent.EmailMSG.ShowDefButtons = false;
                        EmailContent.EmailMSG.ShowTemplate = true;
						EmailContent.EmailMSG.ShowBtnBrowse = true;

						EmailContent.SetTemplateSelection(msg.TemplateIndex);
						EmailContent.EmailMSG.Text = msg.Text;
						EmailContent.EmailMSG.Sub = msg.Sub;
						EmailContent.EmailMSG.FileSize = msg.FileSize;
						EmailContent.EmailMSG.MaxFileSize = msg.MaxFileSize;
						int pos = 0;
						if ((pos = msg.FileSizeText.IndexOf(".")) != -1)
						{
							EmailContent.EmailMSG.FileSizeText = msg.FileSizeText.Substring(0, pos);
						}
						else
						{
							EmailContent.EmailMSG.FileSizeText = msg.FileSizeText;
						}

						EmailContent.IsEnabled = false;
						SetLableString();
						SetSendCountLablestring();
						// Unlike OnSelection_Changed, matching number and type are not re-sent for
						// invoices, because this path has no duplicate-invoice test.
						if ((s.Data_No.Equals(g_PrevSelectedRowItemNum) == false) ||
							(s.Data_Type.Equals(g_prevSelectedRowItemType) == false) ||
						    s.Data_Type.Equals("PST") || s.Data_Type.Equals("STMT"))
						{
							QBSendFormCmdArgs Args = new QBSendFormCmdArgs(s.Data_Index, (int)QBSendFormCmdArgs.Cmd.enSelectionChanged, 1);
							SendFormDataMgr.ExecuteQBSendFormCmd(this, Args);
							if (Args._result < 0)
							{
								EmailContent.IsEnabled = false;
							}
							else
							{
								EmailContent.IsEnabled = true;
							}
						}
						else
						{
							EmailContent.IsEnabled = g_prevSelectedRowEnabled;
						}
						g_PrevSelectionRowIndex = bx.SelectedIndex;
						g_PrevSelectedRowItemNum = s.Data_No;
						g_prevSelectedRowItemType = s.Data_Type;
						g_prevSelectedRowEnabled = EmailContent.IsEnabled;
					}
				}
				if (SendBtn.IsEnabled == true)
				{
					EmailContent.changeAttachFileTextBlockColor(false);
				}
				if (EmailContent.EmailMSG.FileSize > (EmailContent.EmailMSG.MaxFileSize * 1024 * 1000))
				{
					EmailContent.changeAttachFileTextBlockColor(true);
				}
				else
				{
					EmailContent.changeAttachFileTextBlockColor(false);
				}
			}
			else
			{
				g_fileExceedPopUP = false;
			}
		}

		/// <summary>
		/// Per-row check handler. When clicked directly it selects the row, refreshes the labels,
		/// adds the row's size to the total and re-evaluates Send. A Send button disabled for an
		/// oversized row can clear the check on the row recorded in g_CurrentSelectionRowIndex.
		/// </summary>
		void CheckBox_Checked(object sender, RoutedEventArgs e)
		{
			
			object item = ((CheckBox)sender).DataContext;
			if (SendBtn.IsEnabled == false)
			{
				g_fileExceedPopUP = false;
			}
			if (g_bGlobalCheckBoxClicked == false)
			{
				// Selecting the row first makes SelectedIndex below point at the row whose box
				// changed; during a bulk header change the selection is left alone.
				SendFormlist.SelectedItem = item;
			}

			if (SendBtn.IsEnabled == false)
			{
				if (g_CurrentSelectionRowIndex != -1)
				{
					// The recorded row is unchecked again and the list refreshed, so a row reached
					// while sending was blocked does not stay checked.
					SENDFORMMGR.SendFormInfoObj.ElementAt(g_CurrentSelectionRowIndex).Data_Check = false;
					SendFormlist.Items.Refresh();
					g_CurrentSelectionRowIndex = -1;
				}
			}
			int index = SendFormlist.SelectedIndex;
			// With nothing selected, row 0 is treated as the changed row.
			if (index == -1) { index = 0;}
			if (g_bGlobalCheckBoxClicked == false)
			{
				SetLableString();
				SetSendCountLablestring();
			}
			if (SENDFORMMGR.SendFormInfoObj.ElementAt(index).Data_Check == true)
			{
				if (SendBtn.IsEnabled == false)
				{
					g_fileExceedPopUP = false;
				}
				SENDFORMMGR.TotalFileSize = SENDFORMMGR.TotalFileSize + SENDFORMMGR.SendFormInfoObj.ElementAt(index).Msg.ElementAt(0).FileSize;
				SENDFORMMGR.SFfileSizeText = SENDFORMMGR.SFCalculateTimetoSendFiles(GetCheckedItemCount(),SENDFORMMGR.TotalFileSize);
				if (EmailContent.EmailMSG.FileSize <= (EmailContent.EmailMSG.MaxFileSize * 1024 * 1000))
				{
					EmailContent.changeAttachFileTextBlockColor(false);
				}
				else
				{
					EmailContent.changeAttachFileTextBlockColor(true);
				}
				// Send is enabled again only when this row is within the limit and
				// SetSendBtnActive finds no other checked row over it.
				if (SENDFORMMGR.SendFormInfoObj.ElementAt(index).Msg.ElementAt(0).FileSize <= (EmailContent.EmailMSG.MaxFileSize * 1024 * 1000))
				{
					if (SetSendBtnActive() == true)
					{
						SendBtn.IsEnabled = true;
						g_fileExceedPopUP = false;
					}
				}
				else
				{
					SendBtn.IsEnabled = false;
				}
				EmailContent.IsEnabled = true;
			}
			infoLabel.Content = SENDFORMMGR.SFfileSizeText;
		}
		/// <summary>
		/// Opens the file for reading and closes it at once; any exception is logged and reported
		/// as in use. It is only called after File.Exists, so a missing file does not reach it.
		/// </summary>
		private bool IsFileInUse(string filename)
		{
			bool fileInUse = false;
			try { File.OpenRead(filename).Close(); }
			catch (Exception ex) { fileInUse = true; Tracing.TraceMessage.Error(ex.ToString()); }
			return fileInUse;
		}

		/// <summary>
		/// Returns false as soon as one existing attachment cannot be opened, after warning the
		/// user. Missing files are not an error: they are collected and removed from the message.
		/// Attachments of the default attachment type are skipped entirely.
		/// </summary>
		private bool ProcessMSGAttachmentsBeforeSend(EmailMessage msg)
		{
			List<int> RemoveIndexList = new List<int>();

			//Validate it
			for (int i = 0; i < msg.FileList.Count(); i++)
			{
				FSItemVM fi = msg.FileList[i];
				if (fi.AttachmentType == default(WpfQBMailEdit.FileAttachmentType))
					continue;

				if (File.Exists(fi.FullPath))
				{
					if (IsFileInUse(fi.FullPath))
					{
						ManagedCommon.Model.CustomMessageBox.Show(
							string.Format(ManagedCommon.StringResources.StrMsgFileInUse,
							fi.DisplayName, "\n\n"), ManagedCommon.StringResources.StrMsgFileInUseCaption,
							MessageBoxButton.OK, MessageBoxImage.Warning);
						return false;
					}
				}
				else
				{
					RemoveIndexList.Add(i);
				}
			}

			//Remove the bogus items
			for (int i = RemoveIndexList.Count() - 1; i >= 0; i--)
			{
				msg.FileList.RemoveAt(RemoveIndexList[i]);
			}
			return true;
		}
		/// <summary>
		/// Checks attachments only for checked rows and stops at the first row that fails, so
		/// nothing is sent if any checked message has a file in use.
		/// </summary>
		private bool ProcessAllAttachmentsBeforeSend()
		{
			for (int i = 0; i < SendFormlist.Items.Count; i++)
			{
				if (SENDFORMMGR.SendFormInfoObj.ElementAt(i).Data_Check == false)
					continue;
					if ( false == ProcessMSGAttachmentsBeforeSend(SENDFORMMGR.SendFormInfoObj.ElementAt(i).Msg[0]))
					return false;
			}
			return true;
		}

		/// <summary>
		/// Validates, saves the editor into the selected row, checks attachments, then sends.
		/// fSendSome stays true only when no row is checked, and that case sends with row index -1;
		/// otherwise the index is 0. Counts and the estimate are then refreshed.
		/// </summary>
		private void SendBtn_Click(object sender, RoutedEventArgs e)
		{
			if ((SendFormlist.Items.Count == 0) || ValidateFail())
			{
				return;
			}

			SendFormDataMgr dm = (SendFormDataMgr)this.DataContext;
			Boolean fSendSome = true;
			int index = SendFormlist.SelectedIndex;
			if (index != -1)
			{
				// Attachments and sizes are not copied here; the editor shares FileList with the
				// row, and sizes are tracked separately.
				dm.SendFormInfoObj[index].Msg[0].TemplateIndex = EmailContent.GetTemplateSelection();
				dm.SendFormInfoObj[index].Msg[0].Text = EmailContent.EmailMSG.Text;
				dm.SendFormInfoObj[index].Msg[0].Bcc = EmailContent.EmailMSG.Bcc;
				dm.SendFormInfoObj[index].Msg[0].Cc = EmailContent.EmailMSG.Cc;
				dm.SendFormInfoObj[index].Msg[0].Sub = EmailContent.EmailMSG.Sub;
				dm.SendFormInfoObj[index].Msg[0].To = EmailContent.EmailMSG.To;
				dm.SendFormInfoObj[index].Msg[0].From = EmailContent.EmailMSG.From;
                dm.SendFormInfoObj[index].Msg[0].IsDirty = EmailContent.EmailMSG.IsDirty;
			}
			for (int j = 0; j < SendFormlist.Items.Count; j++)
			{
				if (SENDFORMMGR.SendFormInfoObj.ElementAt(j).Data_Check == true)
				{
					fSendSome = false;
					break;
				}
			}

			if (false == ProcessAllAttachmentsBeforeSend())
			{
				return;
			}

			if (fSendSome)
			{
    			QBSendFormCmdArgs Args = new QBSendFormCmdArgs(-1, (int)QBSendFormCmdArgs.Cmd.enSend, 1);
				SendFormDataMgr.ExecuteQBSendFormCmd(this, Args);
			}
			else
			{
    			QBSendFormCmdArgs Args = new QBSendFormCmdArgs(0, (int)QBSendFormCmdArgs.Cmd.enSend, 1);
				SendFormDataMgr.ExecuteQBSendFormCmd(this, Args);
			}
			SetLableString();
			SetSendCountLablestring();
			// The total is cleared only if the previously selected row is still present and
			// checked; the estimate is then recomputed with a count of 0.
			if ((SENDFORMMGR.SendFormInfoObj.Count > 0) && (index != -1) && (SENDFORMMGR.SendFormInfoObj.ElementAt(index).Data_Check == true))
			{
				SENDFORMMGR.TotalFileSize = 0;
			}
			SENDFORMMGR.SFfileSizeText = SENDFORMMGR.SFCalculateTimetoSendFiles(0,SENDFORMMGR.TotalFileSize);
			infoLabel.Content = SENDFORMMGR.SFfileSizeText;
		}

		/// <summary>
		/// Closing goes ahead only when the list is empty or the editor passes validation, in which
		/// case the editor is saved into the selected row first. If an attachment was added or
		/// removed during the session and rows remain, the user must answer Yes before the
		/// save-and-close command is sent.
		/// </summary>
		private void Close()
		{
			bool fSaveTmpl = true;
			if (SendFormlist.Items.Count == 0)
			{
				fSaveTmpl = false;
			}
			else
			{
				if ((SendFormlist.Items.Count != 0) && !(ValidateFail()))
				{
					fSaveTmpl = false;
					SendFormDataMgr dm = (SendFormDataMgr)this.DataContext;
					int index = SendFormlist.SelectedIndex;
					if (index != -1)
					{
						dm.SendFormInfoObj[index].Msg[0].TemplateIndex = EmailContent.GetTemplateSelection();
						dm.SendFormInfoObj[index].Msg[0].Text = EmailContent.EmailMSG.Text;
						dm.SendFormInfoObj[index].Msg[0].Bcc = EmailContent.EmailMSG.Bcc;
						dm.SendFormInfoObj[index].Msg[0].Cc = EmailContent.EmailMSG.Cc;
						dm.SendFormInfoObj[index].Msg[0].Sub = EmailContent.EmailMSG.Sub;
						dm.SendFormInfoObj[index].Msg[0].To = EmailContent.EmailMSG.To;
						dm.SendFormInfoObj[index].Msg[0].From = EmailContent.EmailMSG.From;
                        dm.SendFormInfoObj[index].Msg[0].IsDirty = EmailContent.EmailMSG.IsDirty;
					}
				}
			}
			if (!fSaveTmpl)
			{
				if (g_NewFileattached && SendFormlist.Items.Count != 0)
				{
					string strFileSizeWarning = ManagedCommon.StringResources.StrSFAttachAlert3;
					string strFileSizeWarning_Response = ManagedCommon.StringResources.StrSFAttachAlert4;
					if (ManagedCommon.Model.CustomMessageBox.Show(strFileSizeWarning
																+ Environment.NewLine
																+ strFileSizeWarning_Response,
	                                            ManagedCommon.StringResources.StrMessageCaptionWarning, 
												MessageBoxButton.YesNo,
												MessageBoxImage.Warning) == System.Windows.MessageBoxResult.Yes)
					{
						QBSendFormCmdArgs Args = new QBSendFormCmdArgs(0, (int)QBSendFormCmdArgs.Cmd.enSaveandClose, 1);
						SendFormDataMgr.ExecuteQBSendFormCmd(this, Args);
					}
				}
				else
				{
					QBSendFormCmdArgs Args = new QBSendFormCmdArgs(0, (int)QBSendFormCmdArgs.Cmd.enSaveandClose, 1);
					SendFormDataMgr.ExecuteQBSendFormCmd(this, Args);
				}
			}
		}
		/// <summary>
		/// Shares the close path with other callers through Close().
		/// </summary>
		private void CloseBtn_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}

		private void HelpBtn_Click(object sender, RoutedEventArgs e)
		{
			QBSendFormCmdArgs Args = new QBSendFormCmdArgs(0, (int)QBSendFormCmdArgs.Cmd.enHelp, 1);
			SendFormDataMgr.ExecuteQBSendFormCmd(this, Args);
		}

		/// <summary>
		/// Marks the changed row unchecked, subtracts its size from the total, and re-enables Send
		/// when this row was the oversized one and no other checked row is over the limit. The
		/// header box is always cleared, through ResetCheckAll_CheckBox, which does not touch the
		/// rows.
		/// </summary>
		void CheckBox_UnChecked(object sender, RoutedEventArgs e)
		{
			object item = ((CheckBox)sender).DataContext;
			if (SendBtn.IsEnabled == false)
			{
				g_fileExceedPopUP = true;
			}
			if (g_bGlobalCheckBoxClicked == false)
			{
				SendFormlist.SelectedItem = item;
			}
			int index = SendFormlist.SelectedIndex;
			if (index == -1) { index = 0; }
			SENDFORMMGR.SendFormInfoObj.ElementAt(index).Data_Check = false;
			if (SENDFORMMGR.SendFormInfoObj.ElementAt(index).Data_Check == false)
			{
				if (SendBtn.IsEnabled == false)
				{
					g_fileExceedPopUP = false;
				}
				SENDFORMMGR.TotalFileSize = SENDFORMMGR.TotalFileSize - SENDFORMMGR.SendFormInfoObj.ElementAt(index).Msg.ElementAt(0).FileSize;
				SENDFORMMGR.SFfileSizeText = SENDFORMMGR.SFCalculateTimetoSendFiles(GetCheckedItemCount(),SENDFORMMGR.TotalFileSize);
				// The size is read after the total is adjusted; it is only used for the limit
				// comparison below, in the * 1024 * 1000 scale.
				double PreFileSize = SENDFORMMGR.SendFormInfoObj.ElementAt(index).Msg.ElementAt(0).FileSize;
				if (EmailContent.EmailMSG.FileSize <= (EmailContent.EmailMSG.MaxFileSize * 1024 * 1000))
				{
					EmailContent.changeAttachFileTextBlockColor(false);
				}
				else
				{
					EmailContent.changeAttachFileTextBlockColor(true);
				}
				double MaxFileSize = (SENDFORMMGR.SendFormInfoObj.ElementAt(index).Msg.ElementAt(0).MaxFileSize * 1024 * 1000);
				if ((SendBtn.IsEnabled == false) && (PreFileSize > MaxFileSize) && (SetSendBtnActive() == true))
				{
					SendBtn.IsEnabled = true;
				}
			}
			infoLabel.Content = SENDFORMMGR.SFfileSizeText;
			ResetCheckAll_CheckBox();
			if (g_bGlobalCheckBoxClicked == false)
			{
				SetLableString();
				SetSendCountLablestring();
			}
		}

		/// <summary>
		/// When the user ticks the header, every row is checked and the total is rebuilt from all
		/// rows. Send is disabled if any row exceeds the editor's limit. In all cases it then
		/// checks whether any row is still unchecked, to decide between clearing the header with a
		/// count-changed command and showing full counts.
		/// </summary>
		private void AllCheckBox_Checked(object sender, RoutedEventArgs e)
		{
			Boolean IsUnSelected;
			if (g_bCheckAll == false)
			{
				if (SendBtn.IsEnabled == false)
				{
					g_fileExceedPopUP = true;
				}
				g_bGlobalCheckBoxClicked = true;
				int length = SENDFORMMGR.GetSendFormInfoList().Count;
				if (length > 0)
				{
					// CopyAllFlag is true only while row 0 is updated, false for the rest of the
					// loop, and set back to true afterwards.
					SendFormInfo.CopyAllFlag = true;
					for (int i = 0; i < length; i++)
					{
						if (i == 1)
						{
							SendFormInfo.CopyAllFlag = false;
						}
						// Data_CheckAll is true only for the moment Data_Check is set, so that
						// setter can tell a bulk check from a single one.
						SENDFORMMGR.SendFormInfoObj.ElementAt(i).Data_CheckAll = true;
						SENDFORMMGR.SendFormInfoObj.ElementAt(i).Data_Check = true;
						SENDFORMMGR.SendFormInfoObj.ElementAt(i).Data_CheckAll = false;
					}
					SendFormInfo.CopyAllFlag = true;
				}
				g_bGlobalCheckBoxClicked = false;
				SendFormlist.Items.Refresh();
				// The total is rebuilt from scratch rather than adjusted, since each row's check
				// handler skipped that work while g_bGlobalCheckBoxClicked was set.
				SENDFORMMGR.TotalFileSize = 0;
				for (int i = 0; i < SENDFORMMGR.GetSendFormInfoList().Count; i++)
				{
					SENDFORMMGR.TotalFileSize = SENDFORMMGR.TotalFileSize + SENDFORMMGR.SendFormInfoObj.ElementAt(i).Msg.ElementAt(0).FileSize;
					if (SENDFORMMGR.SendFormInfoObj.ElementAt(i).Msg.ElementAt(0).FileSize > (EmailContent.EmailMSG.MaxFileSize * 1024 * 1000))
					{
						SendBtn.IsEnabled = false;
						g_fileExceedPopUP = false;
					}
				}
				SENDFORMMGR.SFfileSizeText = SENDFORMMGR.SFCalculateTimetoSendFiles(GetCheckedItemCount(), SENDFORMMGR.TotalFileSize);
				infoLabel.Content = SENDFORMMGR.SFfileSizeText;
				if (EmailContent.EmailMSG.FileSize <= (EmailContent.EmailMSG.MaxFileSize * 1024 * 1000))
				{
					EmailContent.changeAttachFileTextBlockColor(false);
				}
				else
				{
					EmailContent.changeAttachFileTextBlockColor(true);
				}
				if (SendBtn.IsEnabled == false)
				{
					g_fileExceedPopUP = false;
				}
				
			}
			
			IsUnSelected = false;
			for (int k = 0; k < SENDFORMMGR.GetSendFormInfoList().Count; k++)
			{
				if (SENDFORMMGR.SendFormInfoObj.ElementAt(k).Data_Check == false)
				{
					IsUnSelected = true;
					break;
				}
			}
			// A row left unchecked means the header should not stay ticked; ResetCheckAll_CheckBox
			// clears it without undoing the rows.
			if (IsUnSelected == true)
			{
				ResetCheckAll_CheckBox();
				QBSendFormCmdArgs Args = new QBSendFormCmdArgs(0, (int)QBSendFormCmdArgs.Cmd.enSendFormCountViewChanged, 1);
				SendFormDataMgr.ExecuteQBSendFormCmd(this, Args);
				SetLableString();
				SetSendCountLablestring();
			}
			else
			{
				SetLableAllstring(true);
				SetAllSendCountLablestring(true);
			}
		}

		/// <summary>
		/// Clearing the header unchecks every row, enables Send if rows remain, and sets the total
		/// to 0. Programmatic clears through ResetCheckAll_CheckBox skip all of this.
		/// </summary>
		private void AllCheckBox_UNChecked(object sender, RoutedEventArgs e)
		{
			
			if (g_bCheckAll == false)
			{
				if ((SendFormlist.Items.Count != 0) && (SendBtn.IsEnabled == false))
				{
					SendBtn.IsEnabled = true;
					g_fileExceedPopUP = true;
				}
				g_bGlobalCheckBoxClicked = true;
				int length = SENDFORMMGR.GetSendFormInfoList().Count;
				if (length > 0)
				{
					SendFormInfo.CopyAllFlag = true;
					for (int i = 0; i < length; i++)
					{
						if (i == 1)
						{
							SendFormInfo.CopyAllFlag = false;
						}
						SENDFORMMGR.SendFormInfoObj.ElementAt(i).Data_CheckAll = false;
						SENDFORMMGR.SendFormInfoObj.ElementAt(i).Data_Check = false;
					}
					SendFormInfo.CopyAllFlag = true;
				}
				g_bGlobalCheckBoxClicked = false;
				SendFormlist.Items.Refresh();
				SENDFORMMGR.TotalFileSize = 0;
				SENDFORMMGR.SFfileSizeText = SENDFORMMGR.SFCalculateTimetoSendFiles(0, SENDFORMMGR.TotalFileSize);
				infoLabel.Content = SENDFORMMGR.SFfileSizeText;
				if (SendBtn.IsEnabled == false)
				{
					g_fileExceedPopUP = false;
				}
				SetLableAllstring(false);
				SetAllSendCountLablestring(false);
			}
		}

		/// <summary>
		/// Shows the size warning when the editor's message is over the limit and no size handling
		/// is in progress, and returns true when it did, so a column sort can be stopped.
		/// </summary>
		private bool CheckAttachmentSizeAndShowPopup()
		{
			bool isFileSizePopupShown = false;
			if ((g_fileExceedPopUP == false) && (EmailContent.EmailMSG.FileSize > (EmailContent.EmailMSG.MaxFileSize * 1024 * 1000)))
			{
				string strFileSizeAlert = ManagedCommon.StringResources.StrSFAttachAlert;

				string strFileSizeAlert2 = ManagedCommon.StringResources.StrSFAttachAlert2;
				ManagedCommon.Model.CustomMessageBox.Show(strFileSizeAlert
															+ EmailContent.EmailMSG.MaxFileSize
                                                            + "MB size limit." + "\r\n"
                                                            + strFileSizeAlert2,
					ManagedCommon.StringResources.StrMessageCaptionWarning,
					MessageBoxButton.OK,
					MessageBoxImage.Warning);
				isFileSizePopupShown = true;
			}
			return isFileSizePopupShown;
		}

		/// <summary>
		/// Sorts by the clicked header. It blocks when the editor is oversized or invalid, sends
		/// the sort command, and then restores the selected row and the checked rows by matching
		/// type and number. Finally it moves the sort arrow to the clicked header. Any exception is
		/// logged and the click is dropped.
		/// </summary>
		private void ListViewColumn_Click(object sender, RoutedEventArgs e)
		{
            try{
                if (SendFormlist.Items.Count == 0)
                {
                    SendFormlist.Focus();
                    return;
                }
               
                if ((CheckAttachmentSizeAndShowPopup()) || (ValidateFail()))
                {
                    SendFormlist.Focus();
                    return;
                }

                System.Diagnostics.Stopwatch stopWatch = System.Diagnostics.Stopwatch.StartNew();
                ListView currentlistView = sender as ListView;

                if (currentlistView == null)
                    return;

                SendFormInfo selectedRowItem = currentlistView.SelectedItem as SendFormInfo;

                GridViewColumnHeader columnHeader = e.OriginalSource as GridViewColumnHeader;

                if (columnHeader == null)
                    return;
				// Rows are about to be reordered, so the stored index may point at a different
				// row; -1 makes the next selection change skip writing the editor back.
				g_PrevSelectionRowIndex = -1;

                System.Windows.Controls.TextBlock columnheaderTextBox = columnHeader.Column.Header as System.Windows.Controls.TextBlock;

                if (columnheaderTextBox == null)
                    return;

                string columnHeaderString = columnheaderTextBox.Text;
                int comand = 0;

                if (string.IsNullOrEmpty(columnHeaderString))
                {
                    Tracing.TraceMessage.Error("Missing Column Header String!!!");
                    return;
                }

                // Checked rows are remembered by type plus number, such as "INV" and "1001" as
                // "INV1001", because their positions change with the sort.
                HashSet<string> currentCheckedItems = new HashSet<string>();

                foreach (var item in SENDFORMMGR.SendFormInfoObj)
                {
                    if (item.Data_Check)
                    {
                        currentCheckedItems.Add(item.Data_Type + item.Data_No);
                    }
                }

				// Header text is matched exactly; any other text leaves the command at 0, and the
				// click is logged and ignored.
				switch (columnHeaderString)
				{
                    case "SEND TO":
						comand = (int)QBSendFormCmdArgs.Cmd.enColumnSortSendTo;
                        break;
                    case "TYPE":
						comand = (int)QBSendFormCmdArgs.Cmd.enColumnSortType;
                        break;
                    case "NUM":
						comand = (int)QBSendFormCmdArgs.Cmd.enColumnSortNum;
                        break;
                    case "DATE":
                        comand = (int)QBSendFormCmdArgs.Cmd.enColumnSortDate;
                        break;
                    case "AMOUNT":
                        comand = (int)QBSendFormCmdArgs.Cmd.enColumnSortAmount;
						break;
                    default:
                        break;
                }
                if (comand == 0)
                {
                    Tracing.TraceMessage.Error(columnHeaderString + " - Unidentified Column Header String encountered!!!");
                    return;
                }

                if (currentSortedByColumn != null)
                {
                    AdornerLayer.GetAdornerLayer(currentSortedByColumn).Remove(currentSortAdorner);
                }

                QBSendFormCmdArgs Args = new QBSendFormCmdArgs(0, comand, 1);
                SendFormDataMgr.ExecuteQBSendFormCmd(this, Args);

                // With no selection before the sort, the first row after sorting is selected.
                if (selectedRowItem == null)
                {
                    selectedRowItem = SENDFORMMGR.SendFormInfoObj[0];
                }

                for (int i = 0; i < SENDFORMMGR.SendFormInfoObj.Count; i++)
                {
                    var item = SENDFORMMGR.SendFormInfoObj[i];
                    if (item.Data_Type == selectedRowItem.Data_Type && item.Data_No == selectedRowItem.Data_No)
                    {
                        currentlistView.SelectedIndex = i;
                        break;
                    }
                }

                ResetCheckAll_CheckBox();

                // The header box is cleared first and ticked again only if every row was checked
                // before the sort.
                bool AllItemsChecked = true;

                foreach (var item in SENDFORMMGR.SendFormInfoObj)
                {
                    if (currentCheckedItems.Contains(item.Data_Type + item.Data_No))
                    {
                        item.Data_Check = true;
                    }
                    else
                    {
                        item.Data_Check = false;
                        AllItemsChecked = false;
                    }
                }

                if(AllItemsChecked && (g_foundCheckBox != null))
                {
                    g_foundCheckBox.IsChecked = true;
                }
                SetLableString();
                SetSendCountLablestring();

                // A second click on the same header while it is ascending switches to descending;
                // any other click sorts ascending.
                ListSortDirection newDir = ListSortDirection.Ascending;

                if(currentSortedByColumn == columnHeader && currentSortAdorner.Direction == newDir)
                {
                    newDir = ListSortDirection.Descending;
                }

                currentSortedByColumn = columnHeader;
                currentSortAdorner = new SendFormSortAdorner(currentSortedByColumn, newDir);

                AdornerLayer.GetAdornerLayer(currentSortedByColumn).Add(currentSortAdorner);

                stopWatch.Stop();
                Tracing.TraceMessage.Info("Sorting Time: " + stopWatch.ElapsedMilliseconds.ToString());
            }
            catch (Exception ex)
            {
                Tracing.TraceMessage.Error("Exception while sorting::" + ex.ToString());
            }
		}

		/// <summary>
		/// Stops a column from being dragged below 15 units wide; once the width reaches 15 or less
		/// it is set to 15.
		/// </summary>
		private void RestrictColumnWidth(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
		{
			GridViewColumnHeader columnHeader = (e.OriginalSource as System.Windows.Controls.Primitives.Thumb).TemplatedParent as GridViewColumnHeader;

			if (columnHeader == null || columnHeader.Column == null)
			{
				return;
			}

			if (columnHeader.Column.ActualWidth <= 15)
			{
				columnHeader.Column.Width = 15;
			}
		}
        
	}
}
