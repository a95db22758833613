/*
 * Maps each PicasaAccessMode to its caption from the resource strings and returns an empty string
 * for null. Conversion works in one direction only. The file also declares the value-and-caption
 * pair that the enum list builders fill.
 */
using System;
using System.Windows.Data;
using System.Windows;
using System.Globalization;

namespace PicasaDataSourceLib
{
  /// <summary>
  ///   Converts a <see cref="PicasaAccessMode"/> to a string with the proper
  ///   localized representation.
  /// </summary>
  public class PicasaAccessModeConverter : IValueConverter
  {
    public Object Convert(Object value, Type targetType, Object parameter,
        CultureInfo culture)
    {
      if (value == null)
        return String.Empty;

      switch ((PicasaAccessMode)value)
      {
        case PicasaAccessMode.COMMUNITY_SEARCH:
          return global::PicasaDataSource.Properties.Resources.PicasaAccessMode_CommunitySearch;
        case PicasaAccessMode.URL:
          return global::PicasaDataSource.Properties.Resources.PicasaAccessMode_URL;
        case PicasaAccessMode.USER_NAME:
          return global::PicasaDataSource.Properties.Resources.PicasaAccessMode_GalleryOwnerName;
        default:
          // Reached when an integer cast to PicasaAccessMode names no declared member. Null was
          // already handled above.
          throw new ApplicationException("Unknown Picasa access mode:" + ((value == null) ? "null" : value.ToString()));
      }
    }

    public Object ConvertBack(Object value, Type targetTypes, Object parameter,
        CultureInfo culture)
    {
      // One-way only: any binding that writes back through this converter throws.
      throw new NotSupportedException();
    }
  }

  public class EnumLocHelperLocal<T>
  {
    public T EnumValue { get; set; }
    public string DisplayCaption { get; set; }
  }
}
