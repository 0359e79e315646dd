// Stand-in for the host program's common library (ManagedCommon), which can't be had.
namespace ManagedCommon
{
    /// <summary>
    /// Texts of the send-forms messages; callers join them with the size limit and line breaks.
    /// </summary>
    public static class StringResources
    {
        // Followed by the size limit and "MB size limit.", then a line break and StrSFAttachAlert2.
        public static string StrSFAttachAlert => "The attachments of this email are over the ";
        public static string StrSFAttachAlert2 => "Remove some attachments, or uncheck this email, before sending.";
        // Joined by a line break and answered Yes or No.
        public static string StrSFAttachAlert3 => "You attached files to emails that have not been sent.";
        public static string StrSFAttachAlert4 => "Do you want to save your changes and close?";
        public static string StrMessageCaptionWarning => "Warning";
        // {0} is the file's name, {1} a line break.
        public static string StrMsgFileInUse => "The attachment {0} is open in another program.{1}Close it, then send again.";
        public static string StrMsgFileInUseCaption => "Attachment in use";
    }
}
