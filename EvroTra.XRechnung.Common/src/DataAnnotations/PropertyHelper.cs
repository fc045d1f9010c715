using System.ComponentModel.DataAnnotations;
using System.Reflection;

namespace EvroTra.XRechnung.Common.DataAnnotations
{
    /// <summary>
    /// Reads the other properties that a rule refers to, by name.
    /// </summary>
    internal static class PropertyHelper
    {
        internal static object GetValue(object instance, string name)
        {
            return instance.GetType().GetProperty(name)?.GetValue(instance);
        }

        /// <summary>
        /// The Name of the [Display] attribute, else the property name, as in the error texts of
        /// the property itself.
        /// </summary>
        internal static string GetDisplayName(object instance, string name)
        {
            DisplayAttribute display = instance.GetType().GetProperty(name)?.GetCustomAttribute<DisplayAttribute>();
            return display?.GetName() ?? name;
        }

        /// <summary>
        /// Null, or text of only blanks, counts as not filled, as with [Required].
        /// </summary>
        internal static bool IsEmpty(object value)
        {
            return value == null || (value is string text && string.IsNullOrWhiteSpace(text));
        }
    }
}
