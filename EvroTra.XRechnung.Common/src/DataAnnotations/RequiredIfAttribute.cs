/*
 * Checks one property against another on the same object: IsValid reads the other property by name
 * through PropertyHelper and reports this property as missing only when that value matches the one
 * given to the attribute.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace EvroTra.XRechnung.Common.DataAnnotations
{
    /// <summary>
    /// Required only while another property has the given value, e.g. the delivery date while
    /// BillingPeriod is false.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class RequiredIfAttribute : ValidationAttribute
    {
        private readonly string otherProperty;
        private readonly object otherValue;

        public RequiredIfAttribute(string otherProperty, object otherValue) : base("Das Feld \"{0}\" ist erforderlich.")
        {
            this.otherProperty = otherProperty;
            this.otherValue = otherValue;
        }

        public override bool RequiresValidationContext => true;

        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            object other = PropertyHelper.GetValue(validationContext.ObjectInstance, otherProperty);
            // object.Equals compares boxed values by value, so a stored false matches a bool
            // property holding false; an unknown property name reads as null and then matches only
            // a null otherValue.
            if (Equals(other, otherValue) && PropertyHelper.IsEmpty(value))
                return new ValidationResult(FormatErrorMessage(validationContext.DisplayName), new[] { validationContext.MemberName });
            return ValidationResult.Success;
        }
    }
}
