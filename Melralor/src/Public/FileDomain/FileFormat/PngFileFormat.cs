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
    /// a new "deployment package"
    ///
    /// </summary>
    [Serializable()]
    public class PngFileFormat : IFileFormat
    {
        /// <summary>
        /// One list is shared by all instances and returned as is. Changing it changes what the
        /// format registry builds from.
        /// </summary>
        [NonSerialized]
        private static IList<string> extensions = new List<string> { ".png" };

        /// <summary>
        /// PNG is neither recompressed nor metadata-edited. Only JPEG answers true to both.
        /// </summary>
        public bool IsRecompressable
        {
            get
            {
                return false;
            }
        }

        public bool IsMetadataEditable
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// LFSF FileName
        /// </summary>
        public IList<String> GetFileExtensionListWLD()
        {
            return extensions;
        }

        public string Mime
        {
            get { return "image/png"; }
        }
    }
}
