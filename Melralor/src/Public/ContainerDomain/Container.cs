using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using Melralor.Public.DataSource;

namespace Melralor.Public.ContainerDomain
{
    /// <summary>
    /// A folder of a data source: an album, a user's folder, or a virtual folder that only the
    /// container settings define.
    /// </summary>
    [Serializable]
    public class Container
    {
        /// <summary>
        /// hierarchyPath is the parent's HierarchyFullPathHashed; a root takes an empty string.
        /// </summary>
        public Container(string displayName, string hierarchyPath)
        {
            this.DisplayName = displayName;
            this.ParentHierarchyPath = hierarchyPath;
        }

        public string DisplayName { get; private set; }

        public void UpdateDisplayName(string displayName)
        {
            this.DisplayName = displayName;
        }

        public string AbsoluteLocation { get; set; }

        public IDataSource iDataSource { get; set; }

        public string ParentHierarchyPath { get; private set; }

        /// <summary>
        /// A key of the parent's path and this name, usable as a folder name; the container's
        /// settings are stored under it.
        /// </summary>
        public string HierarchyFullPathHashed
        {
            get
            {
                using (MD5 md5 = MD5.Create())
                {
                    byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(ParentHierarchyPath + "\\" + DisplayName));
                    return BitConverter.ToString(hash).Replace("-", String.Empty);
                }
            }
        }

        /// <summary>
        /// Null while unknown; an empty list marks a container known to have none.
        /// </summary>
        public IList<Container> SubContainers { get; set; }

        public bool IsVirtualContainer { get; set; }

        public ContainerSettings Settings { get; set; }
    }

    /// <summary>
    /// What the settings file of a container (CommonDefs.CONTAINER_SETTINGS_FILE_NAME) holds.
    /// </summary>
    [Serializable]
    public class ContainerSettings
    {
        public ContainerSettings()
        {
            VirtualSubContainers = new List<string>();
        }

        /// <summary>
        /// Display names of the virtual sub-containers.
        /// </summary>
        public List<string> VirtualSubContainers { get; set; }
    }
}
