using System;
using System.Collections.Generic;

namespace Melralor.Public.FileDomain.FileFormat
{
    /// <summary>
    /// Parameters that are set in processing function must be compareable 
    /// regardless of the fileformat. For example BMP
    /// should give the processing result comparable to png 
    /// the only difference should be the extension.
    ///
    /// Different fileformats and different parameters must be upgraded 
    /// independantly. File format upgrade cannot cause
    /// the processing facility to be different as we could not release
    /// a new "deployment package".
    ///
    /// Tiff does NOT support recompression because it is normally
    /// lossless. Also 2011/12/17 by the time there was not any imaging library available for DNT
    /// of tiff images. It was not supported in System.Drawing and WPF-BitmapFrame :(.
    /// </summary>
    [Serializable()]
    public class JpegFileFormat : IFileFormat
    {
        /// <summary>
        /// Both spellings map to this format. Every extension must be unique across all formats, or
        /// building the registry throws.
        /// </summary>
        [NonSerialized]
        private static IList<string> extensions = new List<string> { ".jpg", ".jpeg" };

        /// <summary>
        /// This is the only registered format that allows recompression and metadata editing.
        /// </summary>
        public bool IsRecompressable
        {
            get
            {
                return true;
            }
        }

        public bool IsMetadataEditable
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// LFSF FileName
        /// </summary>
        public IList<String> GetFileExtensionListWLD()
        {
            return extensions;
        }

        /// <summary>
        /// A public constant, so callers can compare MIME strings without creating an instance.
        /// </summary>
        public const string MIME_SRING = "image/jpeg";
        public string Mime
        {
            get { return MIME_SRING; }
        }
    }
}
