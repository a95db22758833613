/*
 * Builds, once per instance, a list that pairs every value of enum T with a caption made by the
 * subclass's converter, so a list control can bind to All.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Data;

namespace PicasaDataSourceLib
{
  public abstract class EnumAllValuesGenericBase<T>
  {
    List<EnumLocHelperLocal<T>> all;
    protected abstract IValueConverter GetValueConverter();

    public List<EnumLocHelperLocal<T>> All
    {
      get
      {
        // The list is built on first read and kept, so later reads return the same list.
        if (all == null)
        {
          all = InitializeAllEnumValues();
        }

        return all;
      }
     
    }

    protected virtual List<EnumLocHelperLocal<T>> InitializeAllEnumValues()
    {
        List<EnumLocHelperLocal<T>> all = new List<EnumLocHelperLocal<T>>();
        IValueConverter converter = GetValueConverter();

        foreach (object value in Enum.GetValues(typeof(T)))
        {
          all.Add(new EnumLocHelperLocal<T>()
          {
            EnumValue = (T)value,
            DisplayCaption = Convert.ToString(converter.Convert(value, null, null, null))
          });
        }
        return all;
    }

  }
}
