using System;
using System.ComponentModel.DataAnnotations;
using Cobra.Common;
using Cobra.Common.Database.Interfaces;
using Cobra.Common.Database.Schema;

namespace EvroTra.XRechnung.Common.DataAnnotations
{
    /// <summary>
    /// The chosen field of the table named by tableProperty must hold as many characters as the
    /// address field named by sourceProperty, because the address value is copied into it (the
    /// buyer e-mail into the invoice's e-mail field).
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class CheckLengthAttribute : ValidationAttribute
    {
        /// <summary>
        /// The buyer's fields are fields of the address table.
        /// </summary>
        private const string SourceTable = "ADDRESSES";

        private readonly string tableProperty;
        private readonly string sourceProperty;

        public CheckLengthAttribute(string tableProperty, string sourceProperty) : base("Das Feld \"{0}\" ist mit {1} Zeichen kürzer als das Feld \"{2}\" mit {3} Zeichen.")
        {
            this.tableProperty = tableProperty;
            this.sourceProperty = sourceProperty;
        }

        public override bool RequiresValidationContext => true;

        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            object instance = validationContext.ObjectInstance;
            string field = value as string;
            string table = PropertyHelper.GetValue(instance, tableProperty) as string;
            string source = PropertyHelper.GetValue(instance, sourceProperty) as string;
            // Nothing to compare until all three are chosen; a missing value is left to [Required].
            if (string.IsNullOrEmpty(field) || string.IsNullOrEmpty(table) || string.IsNullOrEmpty(source))
                return ValidationResult.Success;

            IDatabaseSchema db = CobraMain.Container.ResolveType<IDatabaseSchema>();
            TableInfo targetTable = db.GetTableByLogicalName(table);
            TableInfo sourceTable = db.GetTableByLogicalName(SourceTable);
            if (targetTable == null || sourceTable == null)
                return ValidationResult.Success;

            FieldInfo target = db.GetFieldByLogicalName(targetTable, field);
            FieldInfo origin = db.GetFieldByLogicalName(sourceTable, source);
            if (target == null || origin == null || target.Size >= origin.Size)
                return ValidationResult.Success;

            string text = string.Format(ErrorMessageString, validationContext.DisplayName, target.Size, PropertyHelper.GetDisplayName(instance, sourceProperty), origin.Size);
            return new ValidationResult(text, new[] { validationContext.MemberName });
        }
    }
}
