using System;
using System.ComponentModel.DataAnnotations;
using System.Reflection;

namespace EvroTra.XRechnung.Common.DataAnnotations
{
    /// <summary>
    /// Marks the properties of one group of field mappings. A source field may be chosen only
    /// once within its group: the value must not equal the value of another property carrying the
    /// same attribute. Empty values are left to [Required].
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public abstract class MultipleAttribute : ValidationAttribute
    {
        protected MultipleAttribute() : base("Das Feld \"{0}\" ist bereits bei \"{1}\" ausgewählt.")
        {
        }

        public override bool RequiresValidationContext => true;

        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            if (PropertyHelper.IsEmpty(value))
                return ValidationResult.Success;

            object instance = validationContext.ObjectInstance;
            foreach (PropertyInfo property in instance.GetType().GetProperties())
            {
                // Only the other members of the same group count.
                if (property.Name == validationContext.MemberName || !property.IsDefined(GetType(), true))
                    continue;

                if (Equals(property.GetValue(instance), value))
                {
                    string text = string.Format(ErrorMessageString, validationContext.DisplayName, PropertyHelper.GetDisplayName(instance, property.Name));
                    return new ValidationResult(text, new[] { validationContext.MemberName });
                }
            }
            return ValidationResult.Success;
        }
    }

    /// <summary>
    /// Fields and tables of the invoice record.
    /// </summary>
    public class MultipleInvoiceAttribute : MultipleAttribute
    {
    }

    /// <summary>
    /// Fields of the buyer address.
    /// </summary>
    public class MultipleBuyerAttribute : MultipleAttribute
    {
    }

    /// <summary>
    /// Fields of the line table.
    /// </summary>
    public class MultipleLineAttribute : MultipleAttribute
    {
    }

    /// <summary>
    /// Fields of the charge and allowance table.
    /// </summary>
    public class MultipleChargeAttribute : MultipleAttribute
    {
    }
}
