using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Melralor.Public.Globalization;

namespace Melralor.Public.Common
{
    /// <summary>
    /// Base of every plug-in. The settings are the properties named in GetPropertyNames2Store; they
    /// are read and written by reflection, so the names must match the property names exactly.
    /// </summary>
    public abstract class PluginBase : ViewModelBase, IPlugin
    {
        public Guid InstanceGuid { get; set; }

        public bool IsStartupDefault { get; set; }

        public bool IsSelectedAsCurrentItem { get; set; }

        public abstract string HumanReadableName { get; }

        public abstract string HumanReadableShortDescr { get; }

        public abstract bool IsInputValid(out string errorMessage);

        public abstract IPluginDefinitionGUI GetPluginSetupGUI();

        protected abstract Assembly GetExecutingAssembly();

        protected abstract string GetEmbeddedResourcePictogramPath();

        /// <summary>
        /// The pictogram embedded in the plug-in's assembly; null when it is missing.
        /// </summary>
        public Stream GetPictogramStream()
        {
            return GetExecutingAssembly().GetManifestResourceStream(GetEmbeddedResourcePictogramPath());
        }

        protected virtual void GetPropertyNames2Store(List<string> namesCollection)
        {
        }

        private List<string> PropertyNames2Store
        {
            get
            {
                List<string> names = new List<string>();
                GetPropertyNames2Store(names);
                return names;
            }
        }

        public void StorePropertiesAsKeyValueCollection(Dictionary<string, string> keyValues)
        {
            foreach (string name in PropertyNames2Store)
            {
                object value = GetType().GetProperty(name).GetValue(this, null);
                keyValues[name] = value == null ? null : Convert.ToString(value);
            }
        }

        /// <summary>
        /// Sets the stored properties in the order GetPropertyNames2Store names them; names missing
        /// from the collection keep their values.
        /// </summary>
        public void InitializeFromKeyValueCollection(Dictionary<string, string> keyValues)
        {
            foreach (string name in PropertyNames2Store)
            {
                string value;
                if (!keyValues.TryGetValue(name, out value))
                    continue;

                PropertyInfo property = GetType().GetProperty(name);
                property.SetValue(this, ConvertFromString(property.PropertyType, value), null);
            }
        }

        private static object ConvertFromString(Type propertyType, string value)
        {
            Type type = Nullable.GetUnderlyingType(propertyType) ?? propertyType;
            if (value == null || (type != typeof(string) && value.Trim().Length == 0))
                return null;

            value = GlobalizationHelper.HandleDecimalPoint(propertyType, value);
            if (type.IsEnum)
                return Enum.Parse(type, value);

            return Convert.ChangeType(value, type);
        }

        /// <summary>
        /// A new instance of the same type with the stored properties and the non-editable generic
        /// ones copied.
        /// </summary>
        public IPlugin Clone()
        {
            Dictionary<string, string> keyValues = new Dictionary<string, string>();
            StorePropertiesAsKeyValueCollection(keyValues);

            PluginBase newInstance = (PluginBase)Activator.CreateInstance(GetType());
            newInstance.InitializeFromKeyValueCollection(keyValues);
            HandleNoEditableGenericProps(newInstance);

            return newInstance;
        }

        protected virtual void HandleNoEditableGenericProps(IPlugin newInstance)
        {
            PluginBase plugin = newInstance as PluginBase;
            if (plugin != null)
            {
                plugin.InstanceGuid = this.InstanceGuid;
                plugin.IsStartupDefault = this.IsStartupDefault;
                plugin.IsSelectedAsCurrentItem = this.IsSelectedAsCurrentItem;
            }
        }
    }
}
