namespace Lucene.Common.Data
{
    /// <summary>
    /// Enumeration to index preprocessing to make some operation before index value on lucene field
    /// </summary>
    public enum IndexValuePreprocessing
    {
        None, Date, Zero2Filled, Zero3Filled, Zero4Filled, Zero8Filled, Zero9Filled
    }
}
