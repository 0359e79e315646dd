// Stand-in for the host program's email editor control (WpfQBMailEdit), which can't be had.
using System;

namespace WpfQBMailEdit
{
    public enum FileAttachmentType
    {
        /// <summary>The form itself, which the host makes at send time, so it has no file yet.</summary>
        GeneratedForm,
        /// <summary>A file the user attached.</summary>
        UserFile
    }

    /// <summary>
    /// One attachment of an email.
    /// </summary>
    public class FSItemVM
    {
        public FileAttachmentType AttachmentType { get; set; }
        public string FullPath { get; set; }
        public string DisplayName { get; set; }
    }

    /// <summary>
    /// Raised by the editor when the user adds or removes an attachment.
    /// </summary>
    public class WPFMailCmdArgs : EventArgs
    {
        /// <summary>True when a file was added, false when one was removed.</summary>
        public bool IsAttachment { get; set; }
        /// <summary>The file's size in bytes.</summary>
        public double FileSize { get; set; }
        /// <summary>Whether the email's attachments are now within its size limit.</summary>
        public bool Show_SF_SendNow { get; set; }
    }
}
