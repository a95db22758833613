namespace PicasaDataSourceLib
{
  #region definitions

  internal enum Kind
  {
    ALBUM,
    PHOTO,
    COMMENT,
    TAG,
    USER
  }

  /// <summary>
  /// This mode is used to input the google gallery URL value in XML dumps, rather than having all base properties as properties in  the dump
  /// </summary>
  public enum PicasaAccessMode
  {
    /// <summary>
    /// Values are implicitly 0, 1 and 2 in declaration order. The access-mode list shows them in
    /// this order, and its converter needs a case for each.
    /// </summary>
    COMMUNITY_SEARCH,
    URL,
    USER_NAME
  }

  /// <summary>
  /// if "PicasaCommunitySearchMode" is was choosen, this notifies about how this is used
  /// </summary>
  public enum CommunitySearchMode
  {
    /// <summary>
    /// simple string to query (by default this obtains ALL the local containers on the google site
    /// </summary>
    STRING_SEARCH,

    /// <summary>
    /// here is a string query to search by location, fox example "london" will return local photos tagged with "london"
    /// </summary>
    GEO_STRING_SEARCH,

    /// <summary>
    /// in this mode the user indicates the coordinates of the bounding box containing the interesting area
    /// </summary>
    GEO_BOUNDINGBOX_SEARCH
  }

  internal enum Projection
  {
    API,
    BASE
  }

  /// <summary>
  /// Inside this namespace the name resolves to this enum, not to System.Windows.Visibility, even
  /// where System.Windows is imported.
  /// </summary>
  enum Visibility
  {
    ALL,
    PRIVATE,
    PUBLIC,
    VISIBLE
  }

  #endregion

}
