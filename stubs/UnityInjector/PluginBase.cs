// Stand-in for UnityInjector (the game's plug-in loader): the plug-in base class and its attributes, no loader.
using System;
using UnityEngine;
using UnityInjector.Attributes;

namespace UnityInjector
{
    public abstract class PluginBase : MonoBehaviour
    {
        // PluginName 属性の名前
        public string Name
        {
            get
            {
                PluginNameAttribute hAttr = (PluginNameAttribute)Attribute.GetCustomAttribute(GetType(), typeof(PluginNameAttribute));
                return hAttr == null ? null : hAttr.Name;
            }
        }
    }
}

namespace UnityInjector.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public class PluginFilterAttribute : Attribute
    {
        /// <summary>
        /// Ignored here; UnityInjector loads the plug-in only into the named executable.
        /// </summary>
        public PluginFilterAttribute(string exeName)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class PluginNameAttribute : Attribute
    {
        public string Name { get; private set; }

        public PluginNameAttribute(string name)
        {
            Name = name;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class PluginVersionAttribute : Attribute
    {
        public PluginVersionAttribute(string version)
        {
        }
    }
}
