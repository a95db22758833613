/*
 * The contract of an image-processing plug-in, with an external intensity that can be disabled and
 * a blend mode; its three enumerations declare no members.
 */
using System;
using Melralor.Public.Common;

namespace Melralor.Public.GraphicProcessing
{
    public interface IImageProcessor : IPlugin
    {
        bool ExternalIntensityDisabled { get; set; }

        Double ExternalIntensityPerc { get; set; }

        BlendMode BlendMode { get; set; }
    }

    public enum ProcessorTypeEnum
    {
    }

    public enum ProcessingStateEnum
    {
    }

    public enum BlendMode
    {
    }
}
