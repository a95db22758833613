using System.Linq;
using System.Windows;

namespace Melralor.Public.GraphicProcessing
{
    /// <summary>
    /// Designed to be returned from the EditPluginModalShow(...)
    /// 
    /// GUI uses the window financial and functional features instead of its own that are superseeded
    /// and controlled.
    /// </summary>
    public class EditPluginHostWndAndOwner
    {
        /// <summary>
        /// Holds the owner window and the plugin's host window as one return value. It has no
        /// behavior.
        /// </summary>
        public System.Windows.Window OwnerWindow
        {
            get;
            set;
        }

        public System.Windows.Window EditPluginHostWnd
        {
            get;
            set;
        }


    }
}
