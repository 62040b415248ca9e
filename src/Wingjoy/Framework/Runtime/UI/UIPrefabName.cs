using System;

namespace Wingjoy.Framework.Runtime.UI
{
    /// <summary>
    /// The name of the prefab a form is made from.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public class UIPrefabName : Attribute
    {
        public UIPrefabName()
        {
        }

        public UIPrefabName(string name)
        {
            Name = name;
        }

        public string Name { get; set; }
    }
}
