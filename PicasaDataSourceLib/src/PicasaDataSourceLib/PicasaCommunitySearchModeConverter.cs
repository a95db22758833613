/*
 * Turns a CommunitySearchMode into its caption from the resource strings. Null gives an empty
 * string and an undeclared value throws. Converting back is not supported.
 */
using System;
using System.Windows.Data;
using System.Windows;
using System.Globalization;

namespace PicasaDataSourceLib
{
  /// <summary>
  ///   Converts a <see cref="CommunitySearchMode"/> to a string with the proper
  ///   localized representation.
  /// </summary>
  public class PicasaCommunitySearchModeConverter : IValueConverter
  {
    public Object Convert(Object value, Type targetType, Object parameter,
        CultureInfo culture)
    {
      if (value == null)
        return String.Empty;

      // A non-null value that cannot be unboxed to CommunitySearchMode, such as a string, throws
      // InvalidCastException here.
      switch ((CommunitySearchMode)value)
      {
        case CommunitySearchMode.STRING_SEARCH:
          return global::PicasaDataSource.Properties.Resources.CommunitySearchMode_String;
        case CommunitySearchMode.GEO_STRING_SEARCH:
          return global::PicasaDataSource.Properties.Resources.CommunitySearchMode_GeoString;
        case CommunitySearchMode.GEO_BOUNDINGBOX_SEARCH:
          return global::PicasaDataSource.Properties.Resources.CommunitySearchMode_GeoBoundingBox;
        default:
          throw new ApplicationException("Unknown Picasa community search mode:" + ((value == null) ? "null" : value.ToString()));
      }

    }

    public Object ConvertBack(Object value, Type targetTypes, Object parameter,
        CultureInfo culture)
    {
      throw new NotSupportedException();
    }
  }
}
