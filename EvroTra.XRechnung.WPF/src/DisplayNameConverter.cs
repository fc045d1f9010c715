/*
 * Converts a property name passed as the converter parameter into a label for the bound object.
 * The label is the property's Display name if it has one, otherwise the raw name, with an asterisk
 * added when the property has a Required attribute. For example, "Name" marked
 * [Display(Name="Firma")] and [Required] becomes "Firma*". Only one-way conversion is supported.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.ComponentModel.DataAnnotations;
using System.Windows.Data;

namespace EvroTra.XRechnung.WPF {
    public class DisplayNameConverter : IValueConverter {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            if (value == null || parameter == null)
                return parameter?.ToString(); // Default property name

            string propertyName = parameter.ToString();
            PropertyInfo propInfo = value.GetType().GetProperty(propertyName);

            // An unknown property name on the bound type is shown unchanged instead of failing.
            if (propInfo == null)
                return propertyName;

            var displayAttr = propInfo.GetCustomAttribute<DisplayAttribute>();
            string displayName = displayAttr?.Name ?? propertyName;

            var isRequired = propInfo.GetCustomAttribute<RequiredAttribute>() != null;

            return isRequired ? displayName + "*" : displayName;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            throw new NotSupportedException();
        }
    }
}
