/*
 * Stand-in for the MCM settings-menu library: the attributes that describe each menu entry, and
 * the global settings base whose Instance hands out the one settings object of each type. It
 * draws no menu and stores nothing on disk; it holds only what the add-on's Settings uses.
 */
using System;

namespace MCM.Abstractions.Attributes
{
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class SettingPropertyGroupAttribute : Attribute
    {
        public SettingPropertyGroupAttribute(string groupName)
        {
            GroupName = groupName;
        }

        public string GroupName { get; }
        public int GroupOrder { get; set; }
    }
}

namespace MCM.Abstractions.Attributes.v2
{
    /// <summary>
    /// What every menu entry carries: its label, its place in the group, a hint and whether a
    /// change needs a restart.
    /// </summary>
    public abstract class BaseSettingPropertyAttribute : Attribute
    {
        protected BaseSettingPropertyAttribute(string displayName)
        {
            DisplayName = displayName;
        }

        public string DisplayName { get; }
        public int Order { get; set; }
        public bool RequireRestart { get; set; } = true;
        public string HintText { get; set; } = "";
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class SettingPropertyBoolAttribute : BaseSettingPropertyAttribute
    {
        public SettingPropertyBoolAttribute(string displayName) : base(displayName) { }

        public bool IsToggle { get; set; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class SettingPropertyIntegerAttribute : BaseSettingPropertyAttribute
    {
        public SettingPropertyIntegerAttribute(string displayName, int minValue, int maxValue) : base(displayName)
        {
            MinValue = minValue;
            MaxValue = maxValue;
        }

        public int MinValue { get; }
        public int MaxValue { get; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class SettingPropertyFloatingIntegerAttribute : BaseSettingPropertyAttribute
    {
        public SettingPropertyFloatingIntegerAttribute(string displayName, float minValue, float maxValue, string valueFormat) : base(displayName)
        {
            MinValue = minValue;
            MaxValue = maxValue;
            ValueFormat = valueFormat;
        }

        public float MinValue { get; }
        public float MaxValue { get; }
        public string ValueFormat { get; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class SettingPropertyButtonAttribute : BaseSettingPropertyAttribute
    {
        public SettingPropertyButtonAttribute(string displayName) : base(displayName) { }

        public string Content { get; set; } = "";
    }
}

namespace MCM.Abstractions.Base.Global
{
    /// <summary>
    /// Holds the one settings object of type T, made on first use.
    /// </summary>
    public abstract class GlobalSettings<T> where T : GlobalSettings<T>, new()
    {
        private static T _instance;

        public static T Instance => _instance ??= new T();

        public abstract string Id { get; }
        public abstract string DisplayName { get; }
        public virtual string FolderName => "";
        public virtual string FormatType => "json";
    }

    /// <summary>
    /// Settings whose menu is drawn from the attributes on their properties.
    /// </summary>
    public abstract class AttributeGlobalSettings<T> : GlobalSettings<T> where T : GlobalSettings<T>, new()
    {
    }
}
