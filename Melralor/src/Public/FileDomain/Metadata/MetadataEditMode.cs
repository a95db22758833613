namespace Melralor.Public.FileDomain.Metadata
{
    /// <summary>
    /// How an edited value meets the one already stored.
    /// </summary>
    public enum MetadataEditMode
    {
        ADD,
        OVERWRITE,
        APPEND,
        IGNORE
    }
}
