using System.Collections.Generic;

namespace Melralor.Public.Common
{
    /// <summary>
    /// A plug-in that the browser loads, sets up through its panel and stores as key/value settings.
    /// </summary>
    public interface IPlugin
    {
        void StorePropertiesAsKeyValueCollection(Dictionary<string, string> keyValues);
    }

    /// <summary>
    /// The setup panel of a plug-in.
    /// </summary>
    public interface IPluginDefinitionGUI
    {
        bool SupportsPreview { get; }

        void InitializeGUIFromPluginData(IPlugin plugin);

        IPlugin GetDefinedPlugin();

        System.Windows.Controls.Control GetDefinitionGUI();
    }
}
