using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Melralor.Diagnostics;
using Melralor.Public.Common;
using Melralor.Public.FileDomain;

namespace Melralor.Public.GraphicProcessing
{
    /// <summary>
    /// This is the central point for our basic extensibility mechanism through
    /// reflection (+AppDomain). 
    /// 
    /// Constraints:
    /// --Ensure properties are listed on a property and an element in GetPropertyNames2Store
    /// --Ensure name of the processor is listed in GetGUIDString -
    /// that should be implemented in each of the "leaf" classes.
    /// 
    /// </summary>
    public abstract class ImageProcessorBase : PluginBase, IImageProcessor, IDataErrorInfo
    {

        /// <summary>
        /// Every stored property must be named as a string in GetPropertyNames2Store, so renaming a
        /// property means updating that string too.
        /// </summary>
        public abstract ProcessorTypeEnum ProcessorType
        {
            get;
        }

        /// <summary>
        /// This serves as unique id at runtime. Global
        /// uniqueness is not required for now since no secure
        /// scenarios included into melralor. Plugins
        /// developed using pxFramework are assumed
        /// as authorised.
        /// 
        /// Strongly recommended guid for the [pluginName]Plugin class.
        /// Format: XXXXXXXX-XXXX-XXXX-XXXX-XXXXXXXXXXXX before further processing.
        /// aka System.Guid
        /// </summary>
        /// <returns></returns>
        public abstract string GetGUIDString();


        /// <summary>
        /// All input is accepted by default. Subclasses override this to reject input.
        /// </summary>
        public override bool IsInputValid(out string errorMessage)
        {
            errorMessage = null;
            return true;
        }

        
        bool externalIntensityDisabled;
        public virtual bool ExternalIntensityDisabled
        {
            get
            {
                return externalIntensityDisabled;
            }
            set
            {
                if (externalIntensityDisabled != value)
                {
                    externalIntensityDisabled = value;
                    OnPropertyChanged("ExternalIntensityDisabled");
                }
            }
        }

        public virtual bool SupportsExternalIntensity
        {
            get { return true;  }
        }

        /// <summary>
        /// Defaults to 100. The documented range is 0 to 100, but the setter does not clamp.
        /// </summary>
        double externalIntensityPerc = 100;

        /// <summary>
        /// From 0 to 100
        /// </summary>
        public virtual Double ExternalIntensityPerc
        {
            get
            {
                return externalIntensityPerc;
            }
            set
            {
                if(externalIntensityPerc != value)
                {
                    externalIntensityPerc = value;
                    OnPropertyChanged("ExternalIntensityPerc");
                }
            }
        }

        /// <summary>
        /// These names must match the property names exactly, or the values are not stored.
        /// </summary>
        protected override void GetPropertyNames2Store(List<string> namesCollection)
        {
          
            namesCollection.Add("ExternalIntensityDisabled");
            namesCollection.Add("ExternalIntensityPerc");
            namesCollection.Add("BlendMode");

        }


        public BlendMode blendMode;
        public BlendMode BlendMode
        {
            get
            {
                return blendMode;
            }
            set
            {
                if (blendMode != value)
                {
                    blendMode = value;
                    OnPropertyChanged("BlendMode");
                }
            }
        }

        /// <summary>
        /// Do not override/remove.
        /// 
        /// Can also implement this using reflection if necessary.
        /// 
        /// 
        /// </summary>
        protected override void HandleNoEditableGenericProps(IPlugin newInstance)
        {
            // Handle predefined non-editable props
            base.HandleNoEditableGenericProps(newInstance);

            // After the base copy, the intensity and blend settings are copied onto the new
            // instance so it matches this one.
            if (newInstance is IImageProcessor)
            {
                IImageProcessor codecCore = newInstance as IImageProcessor;
                codecCore.ExternalIntensityDisabled = this.ExternalIntensityDisabled;
                codecCore.ExternalIntensityPerc = this.ExternalIntensityPerc;
                codecCore.BlendMode = this.BlendMode;

            }

        }


        /// <summary>
        /// !!Note. This has dependencies to the processing interface so it does not belong here.
        /// </summary>
        /// <returns></returns>
        public virtual DrawingContext ProcessImageWPF(DrawingContext drawingContext, BitmapSource originalImage, int currentWidthPix, int currentHeightPix, Double externalIntensityParam, IProgressable iProgressable)
        {
              // The base versions throw NotImplementedException. A processor overrides only the
              // variants it supports.
              throw new NotImplementedException();
        }

        /// <summary>
        /// Workaround for current WPF bitmap &lt;-&gt; byte[] handling limitation of 1000 MB (?)
        /// </summary>
        public virtual void ProcessImageWPF(
            ref System.Windows.Media.Imaging.WriteableBitmap writeableBitmap,
            IProgressable iProgressable,
            IStopable iStopable
            )
        {
            throw new NotImplementedException();
        }

         
        /// <summary>
        /// This should allow us to make better hw acceleration.
        /// </summary>
        public virtual void ProcessImageGDI(
            ref System.Drawing.Bitmap gdiBitmap,
            IProgressable iProgressable,
            IStopable iStopable
            )
        {
            throw new NotImplementedException();
        }

    #region INotifyDataErrorInfo Members

        public string ErrorMessage
        {
            get;
            set;
        }

        #endregion

        #region IDataErrorInfo Members

        /// <summary>
        /// Error and the indexer always return null, so WPF sees no validation errors unless a
        /// subclass overrides the indexer.
        /// </summary>
        public string Error
        {
            get { return null; }
        }


        /// <summary>
        /// Do not use this -- just shows the method how input could be checked.
        /// </summary>
        /// <param name="property"></param>
        /// <returns></returns>
        public virtual string this[string property]
        {
            get { return null; }
        }

       #endregion

        public ProcessingStateEnum processingState;


        public ProcessingStateEnum ProcessingState
        {
            get
            {
                return processingState;
            }
            set
            {
                // Raises a change notice only when the state actually changes.
                if (value != processingState)
                {
                    
                    processingState = value;
                    OnPropertyChanged("ProcessingState");
                }
            }
        }
    }
}
