using System;
using System.Collections.Generic;

namespace Melralor.Public.FileDomain.FileFormat
{
    public interface IFileFormat
    {
        /// <summary>
        /// Lower-case extensions with the leading dot, the main one first.
        /// </summary>
        IList<String> GetFileExtensionListWLD();

        string Mime { get; }
    }
}
