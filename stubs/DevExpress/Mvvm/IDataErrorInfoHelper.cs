// Stand-in for DevExpress.Mvvm's IDataErrorInfoHelper (DevExpress WPF); not the real library: evaluates the DataAnnotations attributes of one property.
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace DevExpress.Mvvm
{
    public static class IDataErrorInfoHelper
    {
        /// <summary>
        /// Runs every ValidationAttribute of the named property against its current value and joins
        /// the messages; empty when the property is valid or unknown.
        /// </summary>
        public static string GetErrorText(object owner, string propertyName)
        {
            if (owner == null || string.IsNullOrEmpty(propertyName))
                return string.Empty;
            var property = owner.GetType().GetProperties().FirstOrDefault(p => p.Name == propertyName && p.GetIndexParameters().Length == 0);
            if (property == null || !property.CanRead)
                return string.Empty;
            var context = new ValidationContext(owner, null, null) { MemberName = propertyName };
            var results = new List<ValidationResult>();
            Validator.TryValidateProperty(property.GetValue(owner, null), context, results);
            return string.Join(Environment.NewLine, results.Select(r => r.ErrorMessage));
        }
    }
}
