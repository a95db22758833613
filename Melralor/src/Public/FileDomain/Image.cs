using System;
using Melralor.Public.FileDomain.FileFormat;
using Melralor.Public.Common;

using Melralor.Common;

namespace Melralor.Public.FileDomain
{
    /// <summary>
    /// Entity is bind to GUI so it is Serializable and INotifyPropertyChange enabled.
    /// </summary>
    [Serializable()]
    public class Image : DataEntityBase
    {
        /// <summary>
        /// There are two construction paths. Path-only derives the name and container from the
        /// path. The four-argument form takes them as given.
        /// </summary>
        private string fileName;

        public bool IsFullSizeOriginal
        {
            get;
            set;
        }
      
        public bool IsSupportedImage { get; private set; }

        public bool IsHiddenFile 
        { 
            get; 
            set; }

        public bool IsContainerSymbol
        {
            get;
            set;
        }

        /// <summary>
        /// Used for helping GUI sort two image collections
        /// </summary>
        public string ContainerNameSortingHelper
        {
            get;
            set;
        }

        public IFileFormat FileFormat
        {
            get;
            set;
        }

        /// <summary>
        /// This is for js created without ControllerContext knowledge through
        /// which we could get the containerpathstprefixturi.
        /// </summary>
        /// <param name="absoluteLocation"></param>
        public Image(string absoluteLocation)
        {
            // By default
            IsFullSizeOriginal = true;

            // FileName, format, support flag and ContainerLocation are all derived from this one
            // path.
            InitNameAndAbsLocation4DirectFS(absoluteLocation);
            
        }

        /// <summary>
        /// This is for js created when we have the whole list of them and could
        /// get the containerpathstprefixturi from ControllerContext
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="absoluteLocation"></param>
        /// <param name="containerLocation"></param>
        public Image(string fileName, string absoluteLocation, string containerLocation, string melralorCommonContainerHash)
        {
            // By default
            IsFullSizeOriginal = true;

            this.FileName = fileName;
            this.AbsoluteLocation = absoluteLocation;
            this. ContainerLocation = containerLocation;
            
            // FileFormat is null when the name has no dot or its extension is not registered.
            this.FileFormat = FileFormatManager.GetImplementation(fileName);
            this.IsSupportedImage = FileFormatManager.IsFileASupportedImage(fileName);
            this.MelralorImagesCommonContainerHash= melralorCommonContainerHash;

         
        }

        /// <summary>
        /// Re-derives every path-based field, so a rename also refreshes the format, the support
        /// flag and the container.
        /// </summary>
        public void ReflectRename(string newAbsoluteLocation)
        {
            InitNameAndAbsLocation4DirectFS(newAbsoluteLocation);
        }

        private void InitNameAndAbsLocation4DirectFS(string absoluteLocation)
        {
            ContainerPathUtils cpathUtil = new ContainerPathUtils();
            this.FileName = cpathUtil.GetNameFromFullPath(absoluteLocation);
            this.AbsoluteLocation = absoluteLocation;
           
            
            // The support flag and the format both come from the same extension, so they stay
            // consistent.
            this.IsSupportedImage = FileFormatManager.IsFileASupportedImage(absoluteLocation);
            this.FileFormat = FileFormatManager.GetImplementation(absoluteLocation);

            // On this path the common container hash is set to ContainerLocation.
            this.ContainerLocation = cpathUtil.GetContainerPathFromFullPath(absoluteLocation);

            // Not important for direct FS
            this.MelralorImagesCommonContainerHash = this.ContainerLocation;
        }

        public string FileName
        {
            get
            {
                return fileName;
            }
            set
            {
                // Raises a change notice only on a real change. The other properties of this class
                // raise none.
                if (value != fileName)
                {
                    fileName = value;
                    OnPropertyChanged("FileName");
                }
            }
        }

        public string AbsoluteLocation
        {
            get;
            set;
        }

        public string MelralorImagesCommonContainerHash
        {
            get;
            set;

        }

        public string ContainerLocation
        {
            get;
            private set;
        }

        public int HitCount
        {
            get;
            set;
        }

        public DateTime FileModifiedDate
        {
            get;
            set;
        }

        public bool HardFiltered
        {
            get;
            set;
        }

        /// <summary>
        /// From the meta-data
        /// </summary>
        public Nullable<int> NoStreamRead_ImageSize
        {
            get;
            set;
        }

    }
}
