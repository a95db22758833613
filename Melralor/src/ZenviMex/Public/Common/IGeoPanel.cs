using System.Windows.Controls;

namespace ZenviMex.Public.Common
{
    /// <summary>
    /// The map panel on which an area is picked. The browser hands it in through
    /// GeoPanelInjectionHelper.
    /// </summary>
    public interface IGeoPanel
    {
        GeoPanelModeInterface ModeInterface { get; set; }

        void SetAreaBounds(double upperLeftNorth, double upperLeftWest, double lowerRightSouth, double lowerRightEast);

        void GetDefinedAreaBounds(out double upperLeftNorth, out double upperLeftWest, out double lowerRightSouth, out double lowerRightEast);

        Control GetGeoPanelGUI();
    }

    public enum GeoPanelModeInterface
    {
        UsedBackwards
    }
}
