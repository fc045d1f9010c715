/*
 * Makes sure two properties of one object are not both empty: IsValid reads the partner through
 * PropertyHelper, and the error is bound to the member being validated, so with both empty each of
 * the pair reports its own message.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace EvroTra.XRechnung.Common.DataAnnotations
{
    /// <summary>
    /// At least one of two properties must be filled; both carry the attribute, each naming the
    /// other.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class RequiredOrAttribute : ValidationAttribute
    {
        private readonly string otherProperty;

        public RequiredOrAttribute(string otherProperty) : base("Das Feld \"{0}\" oder das Feld \"{1}\" muss ausgefüllt sein.")
        {
            this.otherProperty = otherProperty;
        }

        public override bool RequiresValidationContext => true;

        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            object instance = validationContext.ObjectInstance;
            // IsEmpty tests only null and blank text, so a zero number or false counts as filled;
            // a value of only spaces next to a null partner gives the error.
            if (PropertyHelper.IsEmpty(value) && PropertyHelper.IsEmpty(PropertyHelper.GetValue(instance, otherProperty)))
            {
                // {1} is the partner's Display name or, without one, its property name.
                string text = string.Format(ErrorMessageString, validationContext.DisplayName, PropertyHelper.GetDisplayName(instance, otherProperty));
                return new ValidationResult(text, new[] { validationContext.MemberName });
            }
            return ValidationResult.Success;
        }
    }
}
