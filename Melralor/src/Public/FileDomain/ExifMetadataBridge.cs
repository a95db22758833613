using System;

namespace Melralor.Public.FileDomain
{
    /// <summary>
    /// Serializable carrier of read metadata. Every value is nullable or a reference, so null means
    /// "not read", not zero.
    /// </summary>
    [Serializable()]
    public class ExifMetadataBridge
    {
        public ExifMetadataBridge()
        {
            
        }

        /// <summary>
        /// Length of the image binary. Null when it is unknown.
        /// </summary>
        public Nullable<int> imageBinaryLenght
        {
            get;
            set;
        }

        /// <summary>
        /// Coordinates are stored as plain doubles. No range is enforced here.
        /// </summary>
        public Nullable<double> GeoLatitude
        {
            get;
            set;
        }

        public Nullable<double> GeoLongitude
        {
            get;
            set;
        }

        public Nullable<double> GeoAzimuth
        {
            get;
            set;
        }

        /// <summary>
        /// Pixel dimensions are unsigned, so negative sizes cannot be stored.
        /// </summary>
        public Nullable<UInt32> Width
        {
            get;
            set;
        }

        public Nullable<UInt32> Height
        {
            get;
            set;
        }

        /// <summary>
        /// Raw orientation value. It is not checked against any list of allowed values.
        /// </summary>
        public Nullable<Int16> Orientation
        {
            get;
            set;
        }

        /// <summary>
        /// Resolutions use decimal, so values read from the file keep their exact digits.
        /// </summary>
        public Nullable<Decimal> HorizontalResolution
        {
            get;
            set;
        }

        public Nullable<Decimal> VerticalResolution
        {
            get;
            set;
        }

        public String EquipmentManufacturer
        {
            get;
            set;
        }

        public String CameraModel
        {
            get;
            set;
        }

        public String CreationSoftware
        {
            get;
            set;
        }

        public Nullable<ColorRepresentation> ColorRepresentation
        {
            get;
            set;
        }

        /// <summary>
        /// Exposure values are decimals and stay null when the file does not carry them.
        /// </summary>
        public Nullable<Decimal> ExposureTime
        {
            get;
            set;
        }

        /// <summary>
        /// Once the image is taken the this should be captured
        /// otherwise it will be lost because it is elective.
        /// GUI may use this until the image gets modified. This 
        /// is useful for uploading always
        /// </summary>
        public byte[] ThumbnailData
        {
            get;
            set;
        }

        public Nullable<Decimal> ExposureCompensation
        {
            get;
            set;
        }

        public Nullable<Decimal> LensAperture
        {
            get;
            set;
        }

        public Nullable<Decimal> FocalLength
        {
            get;
            set;
        }

        /// <summary>
        /// ISO speed fits an unsigned 16-bit value, at most 65535.
        /// </summary>
        public Nullable<UInt16> IsoSpeed
        {
            get;
            set;
        }

        public Nullable<FlashMode> FlashMode
        {
            get;
            set;
        }

        public Nullable<ExposureMode> ExposureMode
        {
            get;
            set;
        }

        public Nullable<WhiteBalanceMode> WhiteBalanceMode
        {
            get;
            set;
        }

        /// <summary>
        /// Null when no capture date was read.
        /// </summary>
        public Nullable<DateTime> DateImageTaken
        {
            get;
            set;
        }

        /// <summary>
        /// The text fields may be null or empty. Nothing here tells those two cases apart.
        /// </summary>
        public String Title
        {
            get;
            set;
        }

        public String Authors
        {
            get;
            set;
        }

        public String Subject
        {
            get;
            set;
        }

        public String Comment
        {
            get;
            set;
        }

        /// <summary>
        /// Keywords are held as one string. Splitting it is left to the caller.
        /// </summary>
        public String Keywords
        {
            get;
            set;
        }

        

        // Technique:
        // Exif tags are distinguished from each other using a 16-bit identification number
        // located within the first 2 bytes of every field.
        // The TIFF spec reserves tag values less than 32768 (8000.H) for TIFF private tags
        // registered with Adobe. TIFF private tags greater than 32768 (8000.H) up to 65536 (FFFF.H)
        //  are not reserved. Exif private tags are all greater than or equal to 32768 (8000.H).
        //  Exif tags can be one of two types: public or private. Public Exif tags are those whose
        //  values are fully defined in this standard. Private Exif tags contain information about
        //  makers' original fields whose details are not disclosed in this standard, and whose
        // characteristics may reside in another document. Such a document is to be made readily
        // available by the maker Private Exif (PEXIF) will, upon request by a maker, assure that
        // his private tags will not conflict with the public tags.
        // Public Exif tags are based upon organized TIFF grouping techniques in which baseline
        // tags and Exif private tags are recorded in separate IFD structures. Public tags may
        // reside in 0th IFD (which is for primary image data's attribute information) or in
        // Exif IFD (which is for Exif-specific attribute information). Public tags are divided into
        // the following six categories shown below. Values other than tag values are all referred to
        // as "Values of tag nn ". In this chapter 'Bytes' is expressed uniformly as 'the number of Bytes'.
        // Baseline tags are defined in section 4.6.8.
        // As a rule, Exif tags are structured in the following way: First 2 bytes from tag are ID
        // of that tag . Next 2 bytes mean type of the tag data. Following 4 bytes mean number of items in tag.
        // If size of tag data is greater than 4 bytes, then next 4 bytes contain relative pointer
        // to these data, else tag data are located in next 4 bytes. So, tags have fixed size - 12
        // bytes. Decoding tags is easy, because they have logical structure. For example, tag 2
        // is ISO speed ratings and its type is unsigned short (2 bytes).

        // More info:
        // http://www.exif.org/Exif2-2.PDF
        // http://www.w3.org/2008/WebVideo/Annotations/drafts/reqs/images/Metadata/Metadata.xml
        // http://partners.adobe.com/public/developer/en/tiff/TIFF6.pdf

    }
}
