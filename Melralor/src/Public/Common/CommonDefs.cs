/*
 * Central constants plus the on-disk locations the application uses. Every location property joins
 * one of two roots and a fixed folder or file name with a backslash. One root is the per-user
 * local application data folder plus Melralor; the other is the folder holding the running
 * executable. Each root is computed on first read and cached in a static field. Task definitions
 * have two homes under the same folder name: the built-in set beside the executable and the custom
 * set under the per-user root. These members only compose path strings; none of them creates or
 * checks a folder.
 */
using System;
using System.IO;
using System.Diagnostics;

namespace Melralor.Public.Common
{
    public static class CommonDefs
    {
        const String PLUGIN_FOLDER_NAME = "Plugins";
        const String TASK_DEFINITIONS_DIR = "TaskDefs";
        public const String DATASOURCE_PLUGIN_DIR = @"DataSource";
        public const String IMAGEFILTER_PLUGIN_DIR = @"ImageProcessing";
        public const String CONTAINER_SETTINGS_FILE_NAME = @"pxSettings.xml";
        const String MELRALOR_FOLDER_NAME = @"Melralor";
        const String TEMP_FOLDER_NAME = @"Temp";
        const String DEBUG_FOLDER_NAME = @"Diagnostics";
        const String GLOBAL_SETTINGS_FILE_NAME = @"globalSettings.xml";
        const String COMMON_CONTAINER_SETTINGS_FOLDER = "SettingsCommonRepos";
        const String COMMON_CONTAINER_DB_STORE_FOLDER = "Databases";
        const String OSM_TILE_CACHE_FOLDER_NAME = "OsmTileCache";
        /// <summary>
        /// The default decode width of 124 lies inside the 100 to 280 range given by the two
        /// constants that follow.
        /// </summary>
        public const Int32 DEF_THUMB_IN_MEMORY_DECODE_WIDTH = 124;
        public const Int32 MIN_THUMB_IN_MEMORY_DECODE_WIDTH = 100;
        public const Int32 MAX_THUMB_IN_MEMORY_DECODE_WIDTH = 280;
        public const Int32 DEF_THUMB_MARGIN = 8;
        public const Int32 DEF_ENCODER_JPEG_QUALITY = 85;
        public const Int32 SUBCONTAINER_COUNT_WARN_LEVEL = 1400;
        public const Int32 SUBCONTAINER_PANEL_HEIGHT_WARN_LEVEL = 15000;
        public const Int32 SLIDESHOW_DEFAULT_INTERVAL = 8;
        public static String PLUGIN_ROOT_DIR
        {
            get { return APPLICATION_EXEC_FOLDER + @"\" + PLUGIN_FOLDER_NAME; }
        }
        public static String OSM_TILE_CACHE_FOLDER_LOCATION
        {
            get { return APPLICATION_INTERNAL_ROOT_FOLDER + @"\" + OSM_TILE_CACHE_FOLDER_NAME; }
        }
        public static String GLOBAL_SETTINGS_FILE_LOCATION
        {
            // For example, this yields <LocalApplicationData>\Melralor\globalSettings.xml.
            get { return APPLICATION_INTERNAL_ROOT_FOLDER + @"\" + GLOBAL_SETTINGS_FILE_NAME; }
        }
        public static String COMMON_CONTAINER_SETTINGS_STORE_LOCATION
        {
            get { return APPLICATION_INTERNAL_ROOT_FOLDER + @"\" + COMMON_CONTAINER_SETTINGS_FOLDER; }
        }
        public static String COMMON_CONTAINER_DB_STORE_LOCATION
        {
            get { return APPLICATION_INTERNAL_ROOT_FOLDER + @"\" + COMMON_CONTAINER_DB_STORE_FOLDER; }
        }
        public static String COMMON_TEMP_FOLDER_LOCATION
        {
            get { return APPLICATION_INTERNAL_ROOT_FOLDER + @"\" + TEMP_FOLDER_NAME; }
        }
        public static String CUSTOM_TASK_DEFINITIONS_FOLDER_LOCATION
        {
            get { return APPLICATION_INTERNAL_ROOT_FOLDER + @"\" + TASK_DEFINITIONS_DIR; }
        }
        public static String CRASH_DUMP_FOLDER_LOCATION
        {
            get { return APPLICATION_INTERNAL_ROOT_FOLDER + @"\" + DEBUG_FOLDER_NAME; }
        }
        public static String BUILTIN_TASK_DEFINITIONS_FOLDER_LOCATION
        {
            // Uses the same TaskDefs folder name as the custom location, but under the
            // executable's folder instead of the per-user root.
            get { return APPLICATION_EXEC_FOLDER + @"\" + TASK_DEFINITIONS_DIR; }
        }
        /// <summary>
        /// A null value means the root has not been computed yet. The getters below fill these
        /// fields on first use.
        /// </summary>
        static String application_internal_root_folder;
        static String application_exec_folder;
        static String APPLICATION_INTERNAL_ROOT_FOLDER
        {
            get
            {
                if (application_internal_root_folder == null)
                {
                    application_internal_root_folder = GetApplicationInternalRootFolder();
                }
                return application_internal_root_folder;
            }
        }
        static String APPLICATION_EXEC_FOLDER
        {
            get
            {
                if (application_exec_folder == null)
                {
                    application_exec_folder = GetApplicationExecutableDir();
                }
                return application_exec_folder;
            }
        }
        static String GetApplicationInternalRootFolder()
        {
            // LocalApplicationData is the current user's non-roaming folder, so every user gets a
            // separate settings, temp, cache and database tree.
            String commonAppDataFolderRoot = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);
            return commonAppDataFolderRoot + @"\" + MELRALOR_FOLDER_NAME;
        }
        static String GetApplicationExecutableDir()
        {
            // Takes the file name of the current process's main module and returns its containing
            // directory. This gives the executable's folder regardless of the working directory.
            String appExec = Process.GetCurrentProcess().MainModule.FileName;
            FileInfo appInfo = new FileInfo(appExec);
            return appInfo.Directory.FullName;
        }
    }
}
