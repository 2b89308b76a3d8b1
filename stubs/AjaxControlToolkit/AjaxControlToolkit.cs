// Stand-in for the AjaxControlToolkit package, which is not served here: the base class and
// attributes that LantaVio's extenders use. An extender registers its behaviour script (the
// embedded resource named by ClientScriptResource) and creates the client behaviour on its
// target control with the values of its [ExtenderControlProperty] properties.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Web.UI;

namespace AjaxControlToolkit
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class ClientScriptResourceAttribute : Attribute
    {
        public ClientScriptResourceAttribute(string componentType, string resourcePath)
        {
            ComponentType = componentType;
            ResourcePath = resourcePath;
        }

        public string ComponentType { get; private set; }
        public string ResourcePath { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ExtenderControlPropertyAttribute : Attribute
    {
    }

    public abstract class ExtenderControlBase : ExtenderControl
    {
        protected T GetPropertyValue<T>(string propertyName, T nullValue)
        {
            object value = ViewState[propertyName];
            return value == null ? nullValue : (T)value;
        }

        protected void SetPropertyValue<T>(string propertyName, T value)
        {
            ViewState[propertyName] = value;
        }

        protected override IEnumerable<ScriptDescriptor> GetScriptDescriptors(Control targetControl)
        {
            var attribute = GetType().GetCustomAttribute<ClientScriptResourceAttribute>();
            var descriptor = new ScriptBehaviorDescriptor(attribute.ComponentType, targetControl.ClientID);
            foreach (var property in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (property.GetCustomAttribute<ExtenderControlPropertyAttribute>() == null) continue;
                object value = property.GetValue(this, null);
                if (value != null && property.GetCustomAttribute<IDReferencePropertyAttribute>() != null)
                {
                    // An id reference is handed to the client as the referenced control's client id.
                    Control referenced = NamingContainer.FindControl((string)value);
                    value = referenced == null ? value : referenced.ClientID;
                }
                string name = char.ToLowerInvariant(property.Name[0]) + property.Name.Substring(1);
                descriptor.AddProperty(name, value is Enum ? Convert.ToInt32(value) : value);
            }
            yield return descriptor;
        }

        protected override IEnumerable<ScriptReference> GetScriptReferences()
        {
            var attribute = GetType().GetCustomAttribute<ClientScriptResourceAttribute>();
            yield return new ScriptReference(attribute.ResourcePath, GetType().Assembly.FullName);
        }
    }
}
