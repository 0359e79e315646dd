// Stand-in for the host program's common library (ManagedCommon), which can't be had.
namespace ManagedCommon.Utils
{
    /// <summary>
    /// The host program's feature switches.
    /// </summary>
    public static class Featuresbridge
    {
        // The host can turn the duplicate invoice number fix off; the stand-in leaves it on.
        public static bool IsDuplicateInvoiceTransactionNumberFixDisabled()
        {
            return false;
        }
    }
}
