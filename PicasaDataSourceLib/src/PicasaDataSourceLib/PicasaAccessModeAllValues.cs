/*
 * Provides the access-mode converter that the base class uses to caption every PicasaAccessMode.
 */
using System.Windows.Data;

namespace PicasaDataSourceLib
{
  public class PicasaAccessModeAllValues : EnumAllValuesGenericBase<PicasaAccessMode>
  {
    protected override IValueConverter GetValueConverter()
    {
      return new PicasaAccessModeConverter();
    }
  }
}
