/*
 * Enumerations for EXIF fields; only FlashMode declares members.
 */
namespace Melralor.Public.FileDomain
{
    public enum FlashMode
    {
        FLASH,
        NO_FLASH
    }

    public enum ColorRepresentation
    {
    }

    public enum ExposureMode
    {
    }

    public enum WhiteBalanceMode
    {
    }
}
