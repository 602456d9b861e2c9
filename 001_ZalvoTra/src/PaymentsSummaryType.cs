using ZalvoTra;

namespace ZalvoTra
{
    /// <summary>
    /// Row types in the payments summary list.
    /// </summary>
    public enum PaymentsSummaryType
    {
        /// <summary>
        /// The title.
        /// </summary>
        Title,

        /// <summary>
        /// The emptystate.
        /// </summary>
        Emptystate,

        /// <summary>
        /// The overdue advice.
        /// </summary>
        OverdueAdvice,

        /// <summary>
        /// The next advice.
        /// </summary>
        NextAdvice,

        /// <summary>
        /// The payment.
        /// </summary>
        Payment,

        /// <summary>
        /// The tax document.
        /// </summary>
        TaxDoc
    }

    /// <summary>
    /// Section kinds. They share names with the row types but are a separate enum, so their numeric
    /// values differ.
    /// </summary>
    public enum PaymentsSummarySectionType
    {
        /// <summary>
        /// The overdue advice.
        /// </summary>
        OverdueAdvice,

        /// <summary>
        /// The next advice.
        /// </summary>
        NextAdvice,

        /// <summary>
        /// The payment.
        /// </summary>
        Payment,

        /// <summary>
        /// The tax document.
        /// </summary>
        TaxDoc
    }
}
