/*
 * Describes one Facebook-backed folder in the container tree: which of three kinds it is, whose
 * content it shows, the query and item count used to fetch its images, whether it is a root, and
 * which album it maps to. All state lives in plain fields behind getters and setters, apart from
 * an image cache that is left out of serialization.
 */
using System;
using System.Collections.Generic;
using Melralor.Public;
using Melralor.Public.FileDomain;
using Melralor.Public.ContainerDomain;

namespace FacebookDataSource
{
    /// <summary>
    /// Facebook user, gallery or friends hub
    /// </summary>
    [Serializable]
    internal class FacebookContainer : Container
    {
        #region Instance variables

        /// <summary>
        /// Selects which FacebookCntTypeEnum kind this container represents; an unset field holds
        /// the enum's first value, UserFolder.
        /// </summary>
        private FacebookCntTypeEnum folderType;
        private string containerOwnerUserId;
        private string queryUsedToGetImages;
        /// <summary>
        /// Number of items to request with QueryUsedToGetImages; stays 0 until a caller sets it.
        /// </summary>
        private int queryItems2Retrieve;       
        private bool isRootContainer;
        private string albumId;

        #endregion

        #region Properties

        public FacebookCntTypeEnum FolderType
        {
            get { return this.folderType; }
            set { this.folderType = value; }
        }
        
        public string ContainerOwnerUserId
        {
            get { return this.containerOwnerUserId; }
            set { this.containerOwnerUserId = value; }
        }

        #endregion//Properties

        #region Private property

        /// <summary>
        /// Joins album and owner ids with an underscore, e.g. album "a1" and owner "u9" give
        /// "a1_u9"; C# concatenation turns a null part into empty text, so a missing album id
        /// yields "_u9".
        /// </summary>
        private string CacheCacheKey
        {
            get { return this.AlbumID + "_" + ContainerOwnerUserId; }
        }

        #endregion//Private property

        public string QueryUsedToGetImages
        {
            get { return this.queryUsedToGetImages; }
            set { this.queryUsedToGetImages = value; }
        }        

        public int QueryItems2Retrieve
        {
            get { return this.queryItems2Retrieve; }
            set { this.queryItems2Retrieve = value; }
        }

        /// <summary>
        /// Is Container is a Root container. 
        /// </summary>
        public bool IsRootContainer
        {
            get { return this.isRootContainer; }
            set { this.isRootContainer = value; }
        }

        /// <summary>
        /// Album ID
        /// </summary>
        public string AlbumID
        {
            get { return this.albumId; }
            set { this.albumId = value; }
        }

        /// <summary>
        /// Cached version of files in this container
        /// </summary>
        [NonSerialized]
        private IList<Image> fileCache = null;
        /// <summary>
        /// Images already loaded for this container; because the backing field is NonSerialized, a
        /// deserialized container carries no cached images.
        /// </summary>
        public IList<Image> FileCache
        {
            get { return this.fileCache; }
            set { this.fileCache = value; }
        }

        /// <summary>
        /// Only forwards the display name and hierarchy path to Container; every Facebook-specific
        /// field keeps its default until set through its property.
        /// </summary>
        public FacebookContainer(string displayName, string hierathyPath)
            : base(displayName, hierathyPath)
        {

        }
    }

    /// <summary>
    /// Values for FolderType, matching the user, gallery and friends hub kinds named in the class
    /// summary.
    /// </summary>
    internal enum FacebookCntTypeEnum
    {
        UserFolder,        
        Gallery,        
        FriendsHub        
    }
}
