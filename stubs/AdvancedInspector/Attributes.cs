// Stand-in for the AdvancedInspector asset's attributes (the asset is not here): they only drive Unity's inspector,
// so they keep their arguments and change nothing at run time.
using System;

namespace AdvancedInspector
{
    public enum HelpType { Info }

    // Shows a field, property or method (a button) in the inspector; with a condition, only while the named member
    // returns Condition.
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method)]
    public class InspectAttribute : Attribute
    {
        public string MemberName { get; private set; }
        public bool Condition { get; set; } = true;
        public int Priority { get; set; }

        public InspectAttribute() { }
        public InspectAttribute(string memberName) { MemberName = memberName; }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method)]
    public class GroupAttribute : Attribute
    {
        public string Name { get; private set; }
        public GroupAttribute(string name) { Name = name; }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method)]
    public class TabAttribute : Attribute
    {
        public object Tab { get; private set; }
        public TabAttribute(object tab) { Tab = tab; }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class ReadOnlyAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class RangeValueAttribute : Attribute
    {
        public float Min { get; private set; }
        public float Max { get; private set; }
        public RangeValueAttribute(float min, float max) { Min = min; Max = max; }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class AngleAttribute : Attribute
    {
        public float Snap { get; private set; }
        public AngleAttribute(float snap) { Snap = snap; }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class ExpandableAttribute : Attribute
    {
        public bool Expandable { get; private set; }
        public ExpandableAttribute(bool expandable) { Expandable = expandable; }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class HelpAttribute : Attribute
    {
        public HelpType Type { get; private set; }
        public string Message { get; private set; }
        public HelpAttribute(HelpType type, string message) { Type = type; Message = message; }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class DisplayAsParentAttribute : Attribute { }
}
