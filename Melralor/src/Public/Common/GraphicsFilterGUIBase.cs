/*
 * WPF base control for filter settings panels. Subclasses call FireParametersChangedEvent when a
 * setting changes. They override SupportsPreview, which is true by default, to turn preview off.
 */
using System;
using System.Windows.Controls;

namespace Melralor.Public.Common
{
    public class GraphicsFilterGUIBase : UserControl
    {
        public event EventHandler ParametersChanged;

        public virtual Boolean SupportsPreview
        {
            get { return true; }
        }

        protected void FireParametersChangedEvent()
        {
            if (ParametersChanged != null)
            {
                ParametersChanged(this, new EventArgs());
            }
        }
    }
}
