// Stand-in for the AISystem plug-in's editor attributes (not available): whether a state can be created in the AI
// editor and under which category it is listed.
using System;

namespace AISystem
{
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class CanCreateAttribute : Attribute
    {
        public readonly bool CanCreate;

        public CanCreateAttribute(bool canCreate = true)
        {
            CanCreate = canCreate;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class CategoryAttribute : Attribute
    {
        public readonly string Category;

        public CategoryAttribute(string category)
        {
            Category = category;
        }
    }
}
