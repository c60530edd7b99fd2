using System;

namespace ScreenMenuNet.Annotations
{
    /// <summary>
    /// Marker with no members. It matters only to analysis tools that look for it.
    /// </summary>
    [AttributeUsage(
      AttributeTargets.Class | AttributeTargets.Struct
      | AttributeTargets.Enum | AttributeTargets.Interface)]
    public sealed class NoReorderAttribute : Attribute { }

    /// <summary>
    /// Can be applied several times to one assembly. The one-argument constructor leaves PageName
    /// null.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class RazorPageBaseTypeAttribute : Attribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RazorPageBaseTypeAttribute" /> class.
        /// </summary>
        /// <param name="baseType">The base type of the page.</param>
        public RazorPageBaseTypeAttribute([NotNull] string baseType)
        {
            BaseType = baseType;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RazorPageBaseTypeAttribute" /> class.
        /// </summary>
        /// <param name="baseType">The base type of the page.</param>
        /// <param name="pageName">The page name.</param>
        public RazorPageBaseTypeAttribute([NotNull] string baseType, string pageName)
        {
            BaseType = baseType;
            PageName = pageName;
        }

        /// <summary>
        /// Gets the base type of the page.
        /// </summary>
        [NotNull]
        public string BaseType { get; }

        /// <summary>
        /// Gets the name of the page.
        /// </summary>
        [CanBeNull]
        public string PageName { get; }
    }

    /// <summary>
    /// Marks a value that is never null. It matters only to analysis tools that look for it.
    /// </summary>
    [AttributeUsage(
      AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Property
      | AttributeTargets.Delegate | AttributeTargets.Field | AttributeTargets.Event)]
    public sealed class NotNullAttribute : Attribute { }

    /// <summary>
    /// Marks a value that may be null. It matters only to analysis tools that look for it.
    /// </summary>
    [AttributeUsage(
      AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Property
      | AttributeTargets.Delegate | AttributeTargets.Field | AttributeTargets.Event)]
    public sealed class CanBeNullAttribute : Attribute { }

    /// <summary>
    /// Marks the method that raises PropertyChanged. It matters only to analysis tools that look
    /// for it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class NotifyPropertyChangedInvocatorAttribute : Attribute { }
}
