/*
 * Defines the abstract base that every data source derives from. It joins the plug-in settings of
 * PluginBase, adding SourceURI to them, with the browse, read and write members the browser calls;
 * most of these are abstract, a few capabilities have defaults and two hints have empty bodies.
 * The helpers at the end serve derived classes. LoadContainerSettings reads a container's XML
 * settings from a folder named by the container's hashed hierarchy path.
 * AppendVirtualContainersToList uses those settings to add the virtual sub-containers to a list,
 * each converted by the data source.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Xml.Serialization;
using Melralor.Public.Common;
using Melralor.Public.ContainerDomain;
using Melralor.Public.FileDomain;
using Melralor.Public.FileDomain.Metadata;

namespace Melralor.Public.DataSource
{
    /// <summary>
    /// Base of every data source plug-in: the browser browses, reads and writes through these
    /// members.
    /// </summary>
    public abstract class DataSourceBase : PluginBase, IDataSource
    {
        /// <summary>
        /// PluginBase saves and restores this through reflection under the name "SourceURI", so a
        /// data source's URI survives Clone and a round trip through the key/value settings.
        /// </summary>
        public abstract string SourceURI { get; set; }

        /// <summary>
        /// A deriving class that overrides this should call it as well, or SourceURI drops out of
        /// the stored settings; InitializeFromKeyValueCollection sets properties in the order of
        /// this list.
        /// </summary>
        protected override void GetPropertyNames2Store(List<string> namesCollection)
        {
            base.GetPropertyNames2Store(namesCollection);
            // The string must equal the property name exactly, since PluginBase looks it up with
            // GetType().GetProperty(name).
            namesCollection.Add("SourceURI");
        }

        public abstract string GetGUIDString();

        public abstract IDataSource Clone(string newURI);

        public abstract IDataSource CloneForGalleryOwnerRootFolder(string objOwnedByUser);

        /// <summary>
        /// The browser's window, owner of the dialogs a data source opens.
        /// </summary>
        public Window CommunicatesWndParentWnd { get; set; }

        #region Capabilities

        /// <summary>
        /// These non-abstract capabilities default to the narrowest answer, false or a single
        /// thread, so a data source overrides only the ones it actually has.
        /// </summary>
        public virtual bool IsRemoteDS { get { return false; } }
        public virtual bool SupportsVirtualContainers { get { return false; } }
        public virtual bool SupportsEXIFData { get { return false; } }
        public virtual bool IsDSReadOnly { get { return false; } }
        public virtual int BinaryRetrievalOptThreadCount { get { return 1; } }
        public abstract bool IsSubFolderLazy { get; set; }
        public abstract bool IsFullImageLazy { get; }
        public abstract bool SupportsGalleryOwnerRootFolder { get; }
        public abstract bool SupportsDirectFSOperations { get; }
        public abstract bool SupportsDownsizedFullImages { get; }
        public abstract bool SupportsMetadataEdit { get; }
        public abstract bool SupportsObjectDelete { get; }
        public abstract bool SupportsObjectRename { get; }
        public abstract bool SupportsNewFolderCreation { get; }
        public abstract bool SupportsAutoChangeReflector { get; }
        public abstract bool SupportsFileContentsEdit { get; }
        public abstract bool SupportsImageFlipping { get; }
        public abstract bool SupportsNonuniqueFileNamesInCnt { get; }
        public abstract bool SupportsEditTitle { get; }
        public abstract bool SupportsEditSubject { get; }
        public abstract bool SupportsEditAuthors { get; }

        #endregion

        #region Browsing

        public abstract Container GetRootContainerShallow();
        public abstract Container GetSubContainerShallow(Container cnt, string subContainerName);
        public abstract IList<Container> GetSubContainers(Container container, bool includeVirtualContainers);
        public abstract IList<Container> GetPhysicalSubContainersRecursive(Container container);
        public abstract void GetSubCntsAndFiles(Container inputContainer, out Container[] containers, out Image[] files);
        public abstract IList<Image> GetContainerFiles(Container container);
        public abstract ContainerImage GetContainerImage(Container container);
        public abstract Image GetSingleImageFromFS(FileInfo fi, Container container2HoldImg, bool includeHidden, bool includeNonImages);
        public abstract bool CanAppendVirtualSubcontainer(Container container);
        public abstract Container ConvertGenericVirtualCntToDSSpecific(Container inputVirtualCnt, Container parentPhysicalCnt);
        /// <summary>
        /// Both hints have empty bodies here, so a data source that holds nothing per source or per
        /// container need not override them.
        /// </summary>
        public virtual void DeinitializeDataSourceHint(bool clpCutOperationsPending) { }
        public virtual void DeinitializeContainerHint(Container container) { }

        #endregion

        #region Reading

        public abstract Stream GetImageBinaryStream(Image image, IProgressable iProgress);
        public abstract Stream GetImageBinaryStream4W(Image image);
        public abstract Stream GetThumbnailBinaryStream(Image image);
        public abstract void GetFileBinary(Image image, ref byte[] buffer, out int readBytesCount);
        public abstract void SwitchToFullsize(Container container, Image image);
        public abstract string GetFullSizeImgDescrString(Image image, Container container);
        public abstract ExifMetadataBridge ReadMetadataNoStream(Image image);

        #endregion

        #region Writing

        public abstract Container CreateContainer(Container parentContainer, string newContainerName);
        public abstract DSWriteResultEnum PasteContainer(Container destinationContainer, Container container2Paste, string subcontainerDispName, out Container pastedContainer, bool CanOverWrite, bool canRenameNew, out string message, out Guid? messageGuid);
        public abstract DSWriteResultEnum PasteFile(Container destinationContainer, byte[] binary2Paste, int binarySize, string fileName, bool canOverwrite, bool canRenameNew, Image sourceImage, bool isCutMoveOperation, IDataSource srcFileIDataSource, out Image pastedImage, out Image overWrittenImageNonAutoReflect, out string message, out Guid? messageGuid);
        public abstract IList<string> GetAcceptedPasteExtensions();
        public abstract void MoveContainer(Container container, string newAbsoluteContainerPath, string newContainerName);
        public abstract void MoveFile(Image image, string newAbsoluteFilePath, string newFileName);
        public abstract void DeleteContainer(Container cnt2Delete);
        public abstract void DeleteFile(Image image);
        public abstract void RotateImage(Image image, Rotation rotation, bool flipH, bool flipV, int? currentEXIFRotationFlag);
        public abstract void SaveChangedMetadataNoStream(Image image, MetadataEditViewModel metadataEditVM);
        public abstract void SaveChanges2RemoteFileWRecompress(Container container, Image image, Stream fileStream, string contentType, string fileName, MetadataEditViewModel metadataEditVM);

        #endregion

        #region Helpers of the data sources

        /// <summary>
        /// The repository paths are virtual so a data source can keep its store elsewhere;
        /// LoadContainerSettings reads through GetSettingsGlobalRepositoryPath, so overriding that
        /// moves where settings are looked up.
        /// </summary>
        protected virtual string GetDBGlobalRepositoryPath()
        {
            return CommonDefs.COMMON_CONTAINER_DB_STORE_LOCATION;
        }

        protected virtual string GetSettingsGlobalRepositoryPath()
        {
            return CommonDefs.COMMON_CONTAINER_SETTINGS_STORE_LOCATION;
        }

        /// <summary>
        /// Container names match ignoring case and surrounding blanks.
        /// </summary>
        protected bool AreSimilar(string name1, string name2)
        {
            // Two nulls count as similar, while a null and a non-null name do not.
            if (name1 == null || name2 == null)
                return name1 == name2;

            // For example, " Summer " and "summer" match; the comparison is ordinal, so the result
            // does not depend on the current culture.
            return String.Equals(name1.Trim(), name2.Trim(), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Reads the container's settings file from the settings repository into
        /// container.Settings; without a file the container gets empty settings.
        /// </summary>
        protected ContainerSettings LoadContainerSettings(Container container)
        {
            // The path is repository, then the 32 hex digits of the MD5 key, then the settings
            // file name; the key comes from the parent path and the display name, so after
            // UpdateDisplayName the settings stored under the old name are no longer found.
            string settingsFile = Path.Combine(GetSettingsGlobalRepositoryPath(), container.HierarchyFullPathHashed, CommonDefs.CONTAINER_SETTINGS_FILE_NAME);
            ContainerSettings settings = null;
            // With no file, settings stays null and the fallback below applies; a file that
            // XmlSerializer cannot read makes Deserialize throw, and nothing here catches it.
            if (File.Exists(settingsFile))
            {
                using (FileStream stream = File.OpenRead(settingsFile))
                {
                    settings = (ContainerSettings)new XmlSerializer(typeof(ContainerSettings)).Deserialize(stream);
                }
            }

            // The result is always attached to the container, so a later non-null Settings means
            // the container was loaded and the file is not read again.
            container.Settings = settings ?? new ContainerSettings();
            return container.Settings;
        }

        /// <summary>
        /// Appends the virtual sub-containers that the container's settings define, each in this
        /// data source's own container type.
        /// </summary>
        protected void AppendVirtualContainersToList(Container container, IList<Container> containers)
        {
            // Settings already attached take precedence over the file, so in-memory changes to
            // VirtualSubContainers show up here without being saved first.
            ContainerSettings settings = container.Settings ?? LoadContainerSettings(container);
            foreach (string name in settings.VirtualSubContainers)
            {
                // The parent's hashed path becomes this child's parent path, so its key is the MD5
                // of that hash, a backslash and the name; the virtual container has no folder of
                // its own and shares the parent's AbsoluteLocation.
                Container virtualContainer = new Container(name, container.HierarchyFullPathHashed)
                {
                    AbsoluteLocation = container.AbsoluteLocation,
                    iDataSource = this,
                    IsVirtualContainer = true
                };
                // The virtual container's own settings are loaded too, so its virtual
                // sub-containers can be listed when it is browsed in turn.
                LoadContainerSettings(virtualContainer);
                // The data source receives the generic virtual container and its physical parent;
                // the list gets the converted object, in the order the names appear in the
                // settings, and a name listed twice yields two containers with the same key.
                containers.Add(ConvertGenericVirtualCntToDSSpecific(virtualContainer, container));
            }
        }

        #endregion
    }
}
