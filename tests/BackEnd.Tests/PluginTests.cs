/*
 * Exercises the settings contract of an image-processor plug-in through a small leaf processor. A
 * processor writes its stored settings into a string dictionary by name. A fresh or existing
 * instance reads them back, converting each string into its property's type, and names absent from
 * the dictionary leave current values in place. Clone is checked to carry both the stored settings
 * and the identity and selection flags.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Threading;
using Melralor.Public.Common;
using Melralor.Public.GraphicProcessing;
using Xunit;

namespace BackEnd.Tests
{
    /// <summary>
    /// An image-processor plug-in as a plug-in author writes one: the leaf implements what the
    /// base leaves abstract and adds a stored setting of its own.
    /// </summary>
    internal class SharpenProcessor : ImageProcessorBase
    {
        /// <summary>
        /// Leaf-only setting; it is stored only because GetPropertyNames2Store below adds its name.
        /// </summary>
        public double Radius { get; set; }

        protected override void GetPropertyNames2Store(List<string> namesCollection)
        {
            // The base call comes first so the base's names precede Radius; the first test expects
            // exactly ExternalIntensityDisabled, ExternalIntensityPerc, BlendMode, then Radius.
            base.GetPropertyNames2Store(namesCollection);
            namesCollection.Add("Radius");
        }

        public override ProcessorTypeEnum ProcessorType { get { return default(ProcessorTypeEnum); } }
        public override string GetGUIDString() { return "{5C1B0E0A-0000-4000-8000-000000000001}"; }
        public override string HumanReadableName { get { return "Sharpen"; } }
        public override string HumanReadableShortDescr { get { return "Sharpens"; } }
        public override IPluginDefinitionGUI GetPluginSetupGUI() { return null; }
        protected override Assembly GetExecutingAssembly() { return typeof(SharpenProcessor).Assembly; }
        protected override string GetEmbeddedResourcePictogramPath() { return "BackEnd.Tests.none.png"; }
    }

    public class PluginTests
    {
        [Fact]
        public void Settings_AreStoredByNameAndRestoredIntoTheirTypes()
        {
            SharpenProcessor processor = new SharpenProcessor { ExternalIntensityDisabled = true, ExternalIntensityPerc = 42.5, Radius = 1.25 };
            Dictionary<string, string> keyValues = new Dictionary<string, string>();

            processor.StorePropertiesAsKeyValueCollection(keyValues);

            // BlendMode is stored though it was never set, so its default value is written out and
            // read back, as the last assertion checks.
            Assert.Equal(new[] { "ExternalIntensityDisabled", "ExternalIntensityPerc", "BlendMode", "Radius" }, keyValues.Keys);
            SharpenProcessor restored = new SharpenProcessor();
            restored.InitializeFromKeyValueCollection(keyValues);
            Assert.True(restored.ExternalIntensityDisabled);
            Assert.Equal(42.5, restored.ExternalIntensityPerc);
            Assert.Equal(1.25, restored.Radius);
            Assert.Equal(default(BlendMode), restored.BlendMode);
        }

        [Fact]
        public void Settings_MissingNamesKeepTheirValuesAndCommasAreReadAsDecimalPoints()
        {
            // The culture is saved and restored in finally because it belongs to the runner's
            // thread and would otherwise leak into later tests.
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            try
            {
                // Under en-US the comma is a group separator, so a culture-dependent parse would
                // read "12,5" as 125; the expected 12.5 shows the comma is taken as a decimal
                // point.
                Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
                SharpenProcessor processor = new SharpenProcessor { Radius = 3 };

                processor.InitializeFromKeyValueCollection(new Dictionary<string, string> { { "ExternalIntensityPerc", "12,5" } });

                Assert.Equal(12.5, processor.ExternalIntensityPerc);
                // Radius has no entry in the dictionary, so it keeps the 3 it was built with.
                Assert.Equal(3, processor.Radius);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void Clone_CopiesTheStoredAndTheNonEditableProperties()
        {
            Guid instance = Guid.NewGuid();
            // InstanceGuid and the two flags are not among the stored names, so this shows Clone
            // copies more than the key-value settings.
            SharpenProcessor processor = new SharpenProcessor { ExternalIntensityPerc = 30, Radius = 2, InstanceGuid = instance, IsStartupDefault = true, IsSelectedAsCurrentItem = true };

            SharpenProcessor clone = (SharpenProcessor)processor.Clone();

            Assert.NotSame(processor, clone);
            Assert.Equal(30, clone.ExternalIntensityPerc);
            Assert.Equal(2, clone.Radius);
            Assert.Equal(instance, clone.InstanceGuid);
            Assert.True(clone.IsStartupDefault);
            Assert.True(clone.IsSelectedAsCurrentItem);
        }
    }
}
