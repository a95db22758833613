/*
 * Lets a user edit a Facebook data source in a WPF control. An existing plugin's properties are
 * copied into a new FacebookDS, which becomes the control's DataContext, and GetDefinedPlugin
 * later hands that same object back. InitializeGUIFromPluginData should run before
 * GetDefinedPlugin.
 */
namespace FacebookDataSource {
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using Melralor.Public.Common;
    using Melralor.Public.DataSource;

    /// <summary>
    /// Interaction logic for FacebookDataSourceGUI.xaml
    /// </summary>
    public partial class FacebookDSGUI : UserControl, IPluginDefinitionGUI {
        // Properties
        #region IPluginDefinitionGUI

        public bool SupportsPreview { get { return false; } }
        #endregion

        // Methods
        public FacebookDSGUI() {
            this.InitializeComponent();
        }

        #region IPluginDefinitionGUI

        public void InitializeGUIFromPluginData(Melralor.Public.Common.IPlugin plugin) {
            // The cast throws InvalidCastException if the plugin is not an IDataSource.
            Melralor.Public.DataSource.IDataSource pluginDS = (Melralor.Public.DataSource.IDataSource)plugin;
            Dictionary<string, string> keyValues = new Dictionary<string, string>();
            pluginDS.StorePropertiesAsKeyValueCollection(keyValues);

            // Round-tripping through the dictionary gives the control a separate FacebookDS, so
            // the passed plugin object itself is left unchanged.
            FacebookDS facebookDS = new FacebookDS();
            facebookDS.InitializeFromKeyValueCollection(keyValues);

            this.DataContext = facebookDS;
        }

        public IPlugin GetDefinedPlugin() {
            // The as cast yields null whenever DataContext is not a FacebookDS.
            return this.DataContext as FacebookDS;
        }

        public System.Windows.Controls.Control GetDefinitionGUI() {
            return this;
        }
        #endregion
    }
}
