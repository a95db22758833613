/*
 * Maps lower-case file extensions, dot included, to the registered image format objects (GIF, PNG,
 * BMP, JPEG) and answers support, MIME and dialog-filter questions from that map. The map and the
 * extension list derived from it are built lazily on first use through their static properties,
 * then reused. Path helpers split a name at its last dot, and a recursive search finds the first
 * supported image under a folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Collections;
using Melralor.Diagnostics;

namespace Melralor.Public.FileDomain.FileFormat
{
    public class FileFormatManager
    {
        /// <summary>
        /// Key: an extension such as ".jpg"; value: the IFileFormat instance that declared it.
        /// Several keys can point to the same instance, as ".jpg" and ".jpeg" do.
        /// </summary>
        private static Hashtable fileFormatImplementationMap = null;
        /// <summary>
        /// Holds the map's keys in Hashtable enumeration order, which is not the registration
        /// order.
        /// </summary>
        private static List<String> builtInSupportedExtWLD = null;


        public static List<String> AllBuiltInSupportedExtWLD()
        {
            return BuiltInSupportedExtWLD;
        }

        private static Hashtable FileFormatImplementationMap
        {
            get
            {
                if (fileFormatImplementationMap == null)
                {
                    fileFormatImplementationMap = GenerateFileFormatImplementationMap();
                }

                return fileFormatImplementationMap;
            }
        }

        private static List<String> BuiltInSupportedExtWLD
        {
            get
            {
                if (builtInSupportedExtWLD == null)
                {


                    builtInSupportedExtWLD = GenerateBuiltInSupportedExtWLD();

                }

                return builtInSupportedExtWLD;
            }
        }

        private static List<String> GenerateBuiltInSupportedExtWLD()
        {
            List<string> list = new List<string>();

            // Copies each map key once, and the resulting order is what GetFileTypesFilterString
            // later lists.
            foreach (string ext in FileFormatManager.FileFormatImplementationMap.Keys)
            {

                if (!list.Contains(ext))
                {
                    list.Add(ext);
                }
                else
                {
                    throw (new ApplicationException("There is more than one extension with the same name"));
                }

            }

            return list;
        }
        /// <summary>
        /// Lower case files of *.jpg are not considered? -- they are supported
        /// </summary>
        /// <param name="filePathGeneric"></param>
        /// <returns></returns>
        public static IFileFormat GetImplementation(string filePathGeneric)
        {
            // The extension is lower-cased, so "photo.JPG" finds the ".jpg" entry.
            string ext = GetGenericFileNameExtensionWLD(filePathGeneric);

            if (String.IsNullOrEmpty(ext))
            {
                return null;
            }

            // The Hashtable indexer returns null for a missing key, so an unregistered extension
            // such as ".tif" gives null rather than throwing.
            return FileFormatManager.FileFormatImplementationMap[ext] as IFileFormat;
        }

        /// <summary>
        /// Here is the central point to register new file formats.
        /// </summary>
        /// <returns></returns>
        private static Hashtable GenerateFileFormatImplementationMap()
        {
            List<IFileFormat> fileFormatImpList = new List<IFileFormat>();

            // A new format is registered by adding it here, and every extension it lists becomes a
            // map key.
            fileFormatImpList.Add(new GifFileFormat());
            fileFormatImpList.Add(new PngFileFormat());
            fileFormatImpList.Add(new BmpFileFormat());
            fileFormatImpList.Add(new JpegFileFormat());

            Hashtable extImplMap = new Hashtable();

            foreach (IFileFormat ffImp in fileFormatImpList)
            {
                // Hashtable.Add throws ArgumentException if two formats declare the same
                // extension, so each extension must belong to exactly one format.
                foreach (String lfsFileNameExtension in ffImp.GetFileExtensionListWLD())
                {

                    // Supported formats are dictated by tge ff generatoby ffreues - build-in file formats - BuiltInSupportedExtWLD
                    // Here we would check the anomalies in developemt.

                   extImplMap.Add(lfsFileNameExtension, ffImp);
                }
            }

            return extImplMap;
        }


        /// <summary>
        /// Get the MIME type of a supported image from fileNameOrFullPath,
        /// null when the file is not a supported image.
        /// </summary>        
        /// <returns>MIME type</returns>
        public static string GetMIME(string fileName)
        {
            string lfsFileNameExtensionWLD = GetGenericFileNameExtensionWLD(fileName);
         
            // Unsupported or extensionless names return null before the map lookup.
            if (!IsFileASupportedImage(fileName))
            {
                return null;
            }

            IFileFormat fileFormat = FileFormatManager.FileFormatImplementationMap[lfsFileNameExtensionWLD] as IFileFormat;

            if (fileFormat != null)
            {
                return fileFormat.Mime;
            }

            return null;
        }


        /// <summary>
        ///  
        /// I.e. GetLFSFileNameExtension("c:\mydir.1\new.txt") -> ".txt"
        /// ! .XXX where XXX is up to 3 chars
        /// </summary>        
        /// <returns>LFSFileNameExtension</returns>
        public static string GetGenericFileNameExtensionWLD(string lfsFileNameOrFullPath)
        {
            string lfsFileNameExtensionWLD = null;
            // Everything from the last dot on is taken, whatever its length. "a.jpeg" gives
            // ".jpeg", and "c:\mydir.1\new" gives ".1\new", which matches no format.
            int lastIndexOfDot = lfsFileNameOrFullPath.LastIndexOf('.');

            if (lastIndexOfDot != -1)
            {
                lfsFileNameExtensionWLD = lfsFileNameOrFullPath.Substring(lastIndexOfDot).ToLower();
                return lfsFileNameExtensionWLD;
            }

            // No dot at all gives null, which callers treat as unsupported.
            return null;
        }

        /// <summary>
        ///       
        /// I.e. GetLFSFileNameExtension("c:\mydir.1\new.txt") -> "c:\mydir.1\new"
        ///  ! .XXX where XXX is up to 3 chars
        /// </summary>        
        /// <returns>LFSFileNameExtension</returns>
        public static string GetGenericFileName(string lfsFileNameOrFullPath)
        {
            string lfsFileNameExtensionWLD = null;
            int lastIndexOfDot = lfsFileNameOrFullPath.LastIndexOf('.');

            if (lastIndexOfDot != -1)
            {
                // Keeps the original case and drops the dot: "photo.JPG" gives "photo", and a name
                // with no dot gives null.
                lfsFileNameExtensionWLD = lfsFileNameOrFullPath.Substring(0, lastIndexOfDot);
                return lfsFileNameExtensionWLD;
            }

            return null;
        }

        /// <summary>
        /// ! .XXX where XXX is up to 3 chars
        /// </summary>
        /// <returns>LFSFileNameExtension</returns>
        public static bool IsFileASupportedImage(string fileNameOrFullPath)
        {
            if (String.IsNullOrEmpty(fileNameOrFullPath))
            {
                return false;
            }

            string lfsFileNameExtensionWLD = GetGenericFileNameExtensionWLD(fileNameOrFullPath);

            // Compares against the dotted lower-case keys, e.g. "img.PNG" becomes ".png" and
            // returns true.
            if (FileFormatManager.AllBuiltInSupportedExtWLD().Contains(lfsFileNameExtensionWLD))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Depth-first search that checks files directly in the folder first, then searches each
        /// subfolder the same way in the order the file system returns them. The first full path
        /// found wins, and the result is null if there is none.
        /// </summary>
        public static string GetFirstSupportedImageLFS(string rootContainerPath)
        {
            if (String.IsNullOrEmpty(rootContainerPath))
            {
                return null;
            }

            try
            {
                FileInfo[] files = new DirectoryInfo(rootContainerPath).GetFiles();

                foreach (var fi in files)
                {
                  
                    if (FileFormatManager.IsFileASupportedImage(fi.FullName))
                    {
                        return fi.FullName;
                    }
                }
            }
            catch (Exception ex)
            {
                // A folder that cannot be listed is logged to Debug without a message box, and the
                // subfolder pass still runs.
                GenericExceptionHandler.HandleException(ex, false);
                
            }


            // If we do not have a file in the top level dir try to go thorugh subdirs
            DirectoryInfo[] subDirs = null;
            try
            {
                subDirs = new DirectoryInfo(rootContainerPath).GetDirectories("*.*", SearchOption.TopDirectoryOnly);
            }
            catch (Exception ex1)
            {
                // If subfolders cannot be listed, subDirs stays null and the method returns null.
                GenericExceptionHandler.HandleException(ex1, false);
                
            }

            if (subDirs != null)
            {
                foreach (var dirInfo in subDirs)
                {

                    // Recursion depth equals the folder nesting depth.
                    string ret = GetFirstSupportedImageLFS(dirInfo.FullName);

                    if (ret != null)
                    {
                        return ret;
                    }

                }
            }

            return null;

         
        }

        public static string GetFileTypesFilterString(IFileFormat defaultFileFormat)
        {
            // The default format's list needs at least one extension, and its first one leads the
            // filter.
            string mainExtensionWLD = defaultFileFormat.GetFileExtensionListWLD()[0];
            string filter = "";

            // Each entry has the form "name|*pattern|" used by a file dialog Filter, e.g. ".jpg"
            // gives "jpg|*.jpg|".
            filter += String.Format("{0}|*{1}|", mainExtensionWLD.TrimStart(new char[] { '.' }), mainExtensionWLD);

            foreach (string s in FileFormatManager.AllBuiltInSupportedExtWLD())
            {
                // The default extension was already added first, so it is skipped here to avoid
                // listing it twice. Other extensions of the same format, such as ".jpeg", still
                // appear.
                if (s == mainExtensionWLD)
                {
                    continue;
                }
                else
                {
                    filter += String.Format("{0}|*{1}|", s.TrimStart(new char[] { '.' }), s);
                }
            }

            // Closes the string without a trailing bar. For JpegFileFormat the result starts
            // "jpg|*.jpg|" and ends "All files|*.*".
            filter += "All files|*.*";

            return filter;

        }

        /// <summary>
        /// Works for all supported extensions.
        /// </summary>
        /// <param name="extension"></param>
        /// <returns></returns>
        public static bool IsExtensionSupported(string extension)
        {
            if (String.IsNullOrEmpty(extension))
            {
                return false;
            }

            // The leading dot is required: ".JPG" is supported, but "jpg" is not.
            if (FileFormatManager.AllBuiltInSupportedExtWLD().Contains(extension.ToLower()))
            {
                return true;
            }

            return false;
        }


       




    }
}
