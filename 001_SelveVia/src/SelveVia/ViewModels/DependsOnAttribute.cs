/*
 * Attribute naming a parent property that the marked member depends on; it can be repeated on one
 * member and is inherited.
 */
using System;

namespace SelveVia.ViewModels
{
    [AttributeUsage(AttributeTargets.All, Inherited = true, AllowMultiple = true)]
    public class DependsOnAttribute : Attribute
    {
        public string ParentProperty { get; set; }

        public DependsOnAttribute(string parentPropertyName)
        {
            ParentProperty = parentPropertyName;
        }
    }
}
