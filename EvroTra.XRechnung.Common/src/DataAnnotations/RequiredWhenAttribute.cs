using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace EvroTra.XRechnung.Common.DataAnnotations
{
    /// <summary>
    /// Required once all the named properties are filled, e.g. the charge fields once a charge
    /// table is chosen.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class RequiredWhenAttribute : ValidationAttribute
    {
        private readonly string[] otherProperties;

        public RequiredWhenAttribute(params string[] otherProperties) : base("Das Feld \"{0}\" ist erforderlich, wenn {1} ausgefüllt {2}.")
        {
            this.otherProperties = otherProperties;
        }

        public override bool RequiresValidationContext => true;

        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            object instance = validationContext.ObjectInstance;
            if (!PropertyHelper.IsEmpty(value) || otherProperties.Any(a => PropertyHelper.IsEmpty(PropertyHelper.GetValue(instance, a))))
                return ValidationResult.Success;

            // "Tabelle" ... ist, or "Tabelle" und "USt in Prozent" ... sind.
            string names = string.Join(" und ", otherProperties.Select(s => "\"" + PropertyHelper.GetDisplayName(instance, s) + "\""));
            string text = string.Format(ErrorMessageString, validationContext.DisplayName, names, otherProperties.Length > 1 ? "sind" : "ist");
            return new ValidationResult(text, new[] { validationContext.MemberName });
        }
    }
}
