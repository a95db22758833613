/*
 * Provides the community-search converter that the base class uses to caption every
 * CommunitySearchMode.
 */
using System.Windows.Data;

namespace PicasaDataSourceLib
{
  public class PicasaCommunitySearchModeAllValues : EnumAllValuesGenericBase<CommunitySearchMode>
  {
    protected override IValueConverter GetValueConverter()
    {
      return new PicasaCommunitySearchModeConverter();
    }
  }
}
