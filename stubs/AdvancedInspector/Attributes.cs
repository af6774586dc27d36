// Stand-in for the AdvancedInspector asset's attributes (the asset is not here): they only drive Unity's inspector,
// so they take their arguments and change nothing at run time.
using System;

namespace AdvancedInspector
{
    public enum HelpType { Info }

    // Shows a field, property or method (a button) in the inspector; with a condition, only while the named member
    // returns Condition.
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method)]
    public class InspectAttribute : Attribute
    {
        public bool Condition { get; set; } = true;
        public int Priority { get; set; }

        public InspectAttribute() { }
        public InspectAttribute(string memberName) { }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method)]
    public class GroupAttribute : Attribute
    {
        public GroupAttribute(string name) { }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method)]
    public class TabAttribute : Attribute
    {
        public TabAttribute(object tab) { }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class ReadOnlyAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class RangeValueAttribute : Attribute
    {
        public RangeValueAttribute(float min, float max) { }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class AngleAttribute : Attribute
    {
        public AngleAttribute(float snap) { }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class ExpandableAttribute : Attribute
    {
        public ExpandableAttribute(bool expandable) { }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class HelpAttribute : Attribute
    {
        public HelpAttribute(HelpType type, string message) { }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class DisplayAsParentAttribute : Attribute { }
}
