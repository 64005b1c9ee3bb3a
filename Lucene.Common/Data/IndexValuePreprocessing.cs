namespace Lucene.Common.Data
{
    /// <summary>
    /// Enumeration to index preprocessing to make some operation before index value on lucene field
    /// </summary>
    public enum IndexValuePreprocessing
    {
        /// <summary>
        /// Each member names the change AddFieldValue makes before a value is indexed. Date drops
        /// the dashes. ZeroNFilled pads the number to at least N digits, so 7 with Zero3Filled
        /// becomes "007".
        /// </summary>
        None, Date, Zero2Filled, Zero3Filled, Zero4Filled, Zero8Filled, Zero9Filled,

        #region Aliases (names used by callers)
        /// <summary>Date as year-month-day without separators: <see cref="Date"/>.</summary>
        DateTimeYMD = Date,
        /// <summary>Count padded with zeros on the left so that text order is number order: <see cref="Zero4Filled"/>.</summary>
        OrderPaddLeft = Zero4Filled,
        /// <summary>Count padded for ordering (only zeros on the left keep number order in text): <see cref="Zero4Filled"/>.</summary>
        OrderPaddRight = Zero4Filled
        #endregion
    }
}
