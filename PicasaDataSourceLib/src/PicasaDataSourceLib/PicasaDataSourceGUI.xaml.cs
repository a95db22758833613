/*
 * Provides a WPF editor for a Picasa data source plugin. InitializeGUIFromPluginData copies the
 * given plugin's properties through a key/value dictionary into a new PicasaDataSource, which
 * becomes the DataContext. A geo panel from GeoPanelInjectionHelper, when one is available, is
 * hosted in a templated content control and seeded with that source's bounding box.
 * GetDefinedPlugin writes the panel's bounds back into the DataContext source, reinitializes it
 * and returns it. Two buttons report the size of, or delete, the files in the Picasa cache folder,
 * and a combo box handler pair clears SourceURI when the user changes a selection.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ZenviMex.Public.Common;
using Melralor.Public.Common;
using Melralor.Public.DataSource;
using System.IO;
using System.Collections.Generic;
using System.Text;

namespace PicasaDataSourceLib
{
    /// <summary>
    /// Interaction logic for PicasaDataSourceGUI.xaml
    /// </summary>
    public partial class PicasaDataSourceGUI : UserControl, IPluginDefinitionGUI
    {
        /// <summary>
        /// Cached result of the template lookup in GeoSelectContentCtrl; null until the lookup
        /// first succeeds.
        /// </summary>
        ContentControl geoSelectContentCtrl = null;
        IGeoPanel geoPanel = null;

        public PicasaDataSourceGUI()
        {
            InitializeComponent();
            // Shows a geo panel with no bounds before any plugin data is loaded.
            this.InitGeoPanel(null);
        }

        private ContentControl GeoSelectContentCtrl 
        {
            get
            {
                if(geoSelectContentCtrl == null)
                {
                    // Applying the template first lets Template.FindName find the named part. If
                    // the part is not found, the field stays null and the lookup is retried on the
                    // next access.
                    this.mainCntCtrl.ApplyTemplate();
                    geoSelectContentCtrl = this.mainCntCtrl.Template.FindName("GEO_SELECTION_CNT_CTRL", this.mainCntCtrl) as ContentControl;
                }

                return geoSelectContentCtrl;
            }
        }


        #region IPluginDefinitionGUI Members

        public void InitializeGUIFromPluginData(IPlugin plugin)
        {
            IDataSource gdsFromGeneric = plugin as IDataSource;

            Dictionary<string, string> dict = new Dictionary<string, string>();
            gdsFromGeneric.StorePropertiesAsKeyValueCollection(dict);

            // The dictionary round trip fills a new instance, so edits in this control change this
            // copy, not the plugin that was passed in.
            PicasaDataSource gds = new PicasaDataSource();
            gds.InitializeFromKeyValueCollection(dict);

            this.DataContext = gds;
            // Builds a fresh panel that replaces the one built by the constructor, this time with
            // the loaded bounds.
            this.InitGeoPanel(gds);
  

        }

        private void InitGeoPanel(PicasaDataSource pds)
        {
            // GeoPanel is invoked as a factory. If it or the host control is missing, geoPanel
            // keeps its previous value.
            if (this.GeoSelectContentCtrl != null && GeoPanelInjectionHelper.GeoPanel != null)
            {
                this.geoPanel = ZenviMex.Public.Common.GeoPanelInjectionHelper.GeoPanel();
                this.geoPanel.ModeInterface = GeoPanelModeInterface.UsedBackwards;
                if(pds != null)
                    this.geoPanel.SetAreaBounds(pds.BoundingBoxUpperLeftNorth, pds.BoundingBoxUpperLeftWest, pds.BoundingBoxLowerRightSouth, pds.BoundingBoxLowerRightEast);

                Control panel = this.geoPanel.GetGeoPanelGUI();
                this.GeoSelectContentCtrl.Content = panel;
            }
        }
        
        public bool SupportsPreview
        {
            get { return false; }
        }

        public IPlugin GetDefinedPlugin()
        {
            PicasaDataSource pds = this.DataContext as PicasaDataSource;
            
            // Without a panel, the source keeps the bounds it was loaded with.
            if(this.geoPanel != null)
            {
                double boundingBoxUpperLeftNorth, boundingBoxUpperLeftWest, boundingBoxLowerRightSouth, boundingBoxLowerRightEast;
                this.geoPanel.GetDefinedAreaBounds(out boundingBoxUpperLeftNorth, out boundingBoxUpperLeftWest, out boundingBoxLowerRightSouth, out boundingBoxLowerRightEast);

                pds.BoundingBoxUpperLeftNorth = boundingBoxUpperLeftNorth;
                pds.BoundingBoxUpperLeftWest = boundingBoxUpperLeftWest;
                pds.BoundingBoxLowerRightSouth = boundingBoxLowerRightSouth;
                pds.BoundingBoxLowerRightEast = boundingBoxLowerRightEast;
            }

            // Called after the bounds are assigned, so it sees the edited values.
            pds.Reinitialize();

            return pds;
        }

        public System.Windows.Controls.Control GetDefinitionGUI()
        {
            return this;
        }

        #endregion

        private void ComputeCacheSize_Click(object sender, RoutedEventArgs e)
        {
            // Called before the cache folder is listed.
            PicasaDataSource.AssureRequiredDirs();
            string pathCachePicasa = CommonDefs.COMMON_CONTAINER_DB_STORE_LOCATION + "\\Picasa";
            DirectoryInfo dirInfo = new DirectoryInfo(pathCachePicasa);
            // GetFiles lists only the top level, so files in subfolders are not counted.
            FileInfo[] files = dirInfo.GetFiles();
            int allSizeBytes = 0;
            foreach (FileInfo fi in files)
            {
                allSizeBytes += (int) fi.Length;
            }

            // For example, files totalling 1,572,864 bytes give 1.5, shown as "1.5 MB".
            double sizeMb = ((double) allSizeBytes) / (1024 * 1024);

            MessageBox.Show(global::PicasaDataSource.Properties.Resources.PicasaDataSourceGUI_ThumbnailCacheSize + ": " + string.Format("{0:0.0} MB", sizeMb));
        }

        private void ClearCache_Click(object sender, RoutedEventArgs e)
        {
            PicasaDataSource.AssureRequiredDirs();
            string pathCachePicasa = CommonDefs.COMMON_CONTAINER_DB_STORE_LOCATION + "\\Picasa";
            List<string> notDeleted = new List<string>();
            DirectoryInfo dirInfo = new DirectoryInfo(pathCachePicasa);
            FileInfo[] files = dirInfo.GetFiles();
            foreach(FileInfo fi in files)
            {
                try
                {
                    // A file that fails to delete is recorded, and the loop goes on with the
                    // remaining files.
                    File.Delete(fi.FullName);
                }
                catch(Exception)
                {
                    notDeleted.Add(fi.Name);
                }
            }

            if (notDeleted.Count == 0)
            {
                MessageBox.Show(global::PicasaDataSource.Properties.Resources.PicasaDataSourceGUI_SuccesfullyClearedCache);
            }
            else
            {
                StringBuilder names = new StringBuilder();
                foreach(string name in notDeleted)
                {
                    // Every name, including the last, is followed by a comma.
                    names.Append(name + ",");
                }
                // The success text is still shown, followed by the names that could not be
                // deleted.
                MessageBox.Show(global::PicasaDataSource.Properties.Resources.PicasaDataSourceGUI_SuccesfullyClearedCache + ". " + global::PicasaDataSource.Properties.Resources.PicasaDataSourceGUI_HoweverFilesNotDeleted + "\r\n" + names.ToString());
            }
        }

        public string Properties
        {
            get;
            set;
        }

        /// <summary>
        /// Set on mouse-down and cleared by the next selection change. Convert.ToString turns a
        /// null selection into an empty string, so any mouse-down makes this non-null.
        /// </summary>
        string mouseDnSelValue = null;
        private void ComboBox_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            ComboBox cb = sender as ComboBox;
            if (cb == null)
                return;
            
            this.mouseDnSelValue = Convert.ToString(cb.SelectedValue);
        }

        private void ComboBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Selection changes that follow no mouse-down, such as those from data binding when
            // DataContext is set, leave SourceURI untouched.
            if (this.mouseDnSelValue == null)
                return;

            // Reset nested picasa data source - because it is no longer valid with the new type
            PicasaDataSource ds = this.DataContext as PicasaDataSource;
            if (ds != null)
            {
                ds.SourceURI = null;
            }

            // Cleared so that the next change again needs a mouse-down before it resets SourceURI.
            this.mouseDnSelValue = null;
        }
    }
}
