using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Cobra.Common;
using Cobra.Common.Database;
using Cobra.Common.Database.BusinessObjects.Schema;
using Cobra.Common.Database.Data;
using Cobra.Common.Database.Interfaces;
using Cobra.Common.Database.Schema;
using Cobra.Common.SelectionListManager.Interfaces;
using Cobra.Common.UnitOfWorkManagement;
using Cobra.Common.Utilities.Interfaces;
using Cobra.DataAccessLayer.Schema.Fields;
using EvroTra.XRechnung.Common.Handler;
using EvroTra.XRechnung.Common.Model;
using DevExpress.Xpo;
using Newtonsoft.Json;
using s2industries.ZUGFeRD;
using Contact = Cobra.Common.Database.Data.Contact;
using DbType = Cobra.Common.Database.BusinessObjects.Schema.DbType;
using Type = EvroTra.XRechnung.Common.Model.Type;

namespace EvroTra.XRechnung.Common.Services;

/// <summary>
/// Validates configured extra contact fields and writes placeholder-resolved values into them for
/// one contact.
/// </summary>
public class AdditionalFieldsService
{
    /// <summary>
    /// Returns false and warns once, listing every configured field whose logical name is missing
    /// from the CONTACTS table, so the user sees all misses together.
    /// </summary>
    internal bool CheckFields(XRechnung_Setting setting)
    {
        List<string> notFounded = new List<string>();
        List<JsonField> cFields = this.ConvertJson(setting.ContactFields);

        IDatabaseSchema schema = CobraMain.Container.ResolveType<IDatabaseSchema>();
        TableInfo table = schema.GetTableByName("CONTACTS");

        foreach (JsonField field in cFields)
        {
            FieldInfo item = schema.GetFieldByLogicalName(table, field.Name);
            if (item == null)
            {
                // Entries are formatted as "[name] = value" so the warning shows what was
                // configured for each missing field.
                notFounded.Add($"[{field.Name}] = {field.Value}");
            }
        }

        if (notFounded.Any())
        {
            string text = "Weitere Felder (" + table.DisplayName + ") wurden nicht gefunden:" + Environment.NewLine + Environment.NewLine + string.Join(Environment.NewLine, notFounded);
            MessageBoxHandler.Warning(text, "E-Rechnung");
            return false;
        }

        return true;
    }

    /// <summary>
    /// Null input is treated as an empty string, and a null result becomes an empty list, so
    /// callers can always iterate.
    /// </summary>
    public List<JsonField> ConvertJson(string json)
    {
        List<JsonField>? cFields = JsonConvert.DeserializeObject<List<JsonField>>(json ?? "");
        return cFields ?? new List<JsonField>();
    }

    /// <summary>
    /// Each field is processed on its own: an exception is logged and the loop moves on, so one bad
    /// field never stops the others or the commit.
    /// </summary>
    internal void Update(Contact contact, XRechnung_Setting setting, InvoiceDescriptor desc, DynamicClass data)
    {
        CobraUnitOfWork unitOfWork = CobraMain.UnitOfWorkProvider.DefaultUnitOfWork;

        List<JsonField> cFields = this.ConvertJson(setting.ContactFields);

        IDatabaseSchema schema = CobraMain.Container.ResolveType<IDatabaseSchema>();
        foreach (JsonField field in cFields)
        {
            try
            {
                FieldInfo db = schema.GetFieldByLogicalName(contact.GetTableDefintion(null).LogicalName, field.Name);

                FieldDefinition definiton = FieldDefinition.GetFieldDefinitionFromType(db.Definition.FieldType);
                string convert = this.Convert(field.Value, setting, desc, data);
                object convert2 = this.ConvertToDbType(convert, definiton.SqlType);

                int id = 0;
                // A field with a parent field holds a reference, so an integer result is replaced
                // by the referenced record from the parent table before it is set.
                if (db.ParentField != null && convert2 is int id1)
                {
                    id = id1;
                    convert2 = Helper.GetRecord(db.ParentField.Table.LogicalName, id);
                }

                contact.SetMemberValue(field.Name, convert2);
            }
            catch (Exception e)
            {
                LoggerHandler.Exception(e);
            }
        }

        // Commits the default unit of work, which also includes any other pending changes in it,
        // not only this contact.
        unitOfWork.CommitChanges();
        LoggerHandler.Debug($"UPDATE CONTACT ID {contact.ID}");
    }

    /// <summary>
    /// Replaces placeholders in the configured value. Default placeholders are added first, then
    /// one placeholder per regex match in the value.
    /// </summary>
    private string Convert(string value, XRechnung_Setting setting, InvoiceDescriptor desc, DynamicClass data)
    {
        if (!string.IsNullOrEmpty(value))
        {
            MatchCollection matches = Helper.Regex.Matches(value);

            List<Placeholder> items = new List<Placeholder>();
            TemplateHandler.AddDefault(items, setting, desc);

            foreach (Match item in matches)
            {
                Placeholder placeholder = PlaceholderConverter.GetPlaceholder(item.Value, data, setting.InvoiceTable, setting.Buyer, setting.LineTable);
                items.Add(placeholder);
            }

            // Keeps only placeholders of type Adresses, XRechnung or Default; every other type is
            // left unreplaced in the text.
            items = items.Where((Placeholder w) => !(w.Type != Type.Adresses && w.Type != Type.XRechnung) || w.Type == Type.Default)
                .ToList();
            foreach (Placeholder item2 in items)
            {
                // A placeholder with a null value is replaced by nothing, so its text is removed
                // from the result.
                value = value.Replace(item2.Text, item2.Value?.ToString());
            }
        }

        return value;
    }

    /// <summary>
    /// Parse failures never throw; they fall back to the type's default value, so "abc" for Int32
    /// stores 0.
    /// </summary>
    private object ConvertToDbType(string value, DbType sqlType)
    {
        switch (sqlType)
        {
            case DbType.Boolean:
                if (value is not null)
                {
                    // "1", "JA" and "YES" in any case count as true; anything else that
                    // bool.TryParse cannot read becomes false.
                    if (value == "1" || value.ToUpper() == "JA" || value.ToUpper() == "YES")
                    {
                        value = true.ToString();
                    }
                }

                bool.TryParse(value, out bool dbValue);
                return dbValue;
            case DbType.DateTime:
                // Dates are read in German format, so "31.12.2024" parses; an unparsable date
                // yields MinValue and is stored as null.
                DateTime.TryParse(value, new CultureInfo("de-DE"), DateTimeStyles.None, out DateTime dateTime);
                if (dateTime == DateTime.MinValue)
                {
                    return (System.DateTime?)null;
                }

                return dateTime;
            case DbType.Decimal:
                // Parsed with the current culture, unlike dates, so the decimal separator depends
                // on the machine's settings.
                decimal.TryParse(value, out decimal decimalVal);
                return decimalVal;
            case DbType.Float:
                // Float columns are filled with a decimal value, not a double.
                decimal.TryParse(value, out decimal floatVal);
                return floatVal;
            case DbType.Int32:
                int.TryParse(value, out int intValue);
                return intValue;
        }

        return value;
    }

    public void Show(string x)
    {
        MessageBoxHandler.Show(x, "E-Rechnung");
    }

    public List<string> ShowSelectionList(string selectionList)
    {
        List<string> list = new List<string>();
        if (!string.IsNullOrWhiteSpace(selectionList))
        {
            ISelectionListManager slm = CobraMain.Container.ResolveType<ISelectionListManager>();

            IEnumerable<Cobra.Common.SelectionListManager.BusinessObjects.SelectionListEntry> result = slm.GetSelectionListEntries(selectionList, null, 0, 0, false);
            list = result.Select((Cobra.Common.SelectionListManager.BusinessObjects.SelectionListEntry s) => s.LongText).ToList();
        }

        return list;
    }

    /// <summary>
    /// Removes system columns and the empty key, so they cannot be chosen as extra fields; this
    /// also drops the leading blank entry.
    /// </summary>
    public List<ComboBoxItem> GetAdditionalFields(string table)
    {
        List<ComboBoxItem> fields = GetFieldSource(table, SettingService.AllFieldType, false);
        HashSet<string> excludedValues = new HashSet<string> { "", "ID", "SUPERID", "CREATEDBY", "DATECREATE", "ART", "NOTES0", "MODIFIEDBY", "DATEMODIFIED", "USERGROUP", "DOCUMENTREF1" };
        return fields.Where((ComboBoxItem w) => !excludedValues.Contains(w.Value)).ToList();
    }

    /// <summary>
    /// The result always starts with one empty item, which also becomes the whole result on an
    /// empty table name, an unknown table or an exception.
    /// </summary>
    private List<ComboBoxItem> GetFieldSource(string table, FieldType[] fieldTypes, bool virtuell, string filter = null)
    {
        List<ComboBoxItem> list = new List<ComboBoxItem> { new ComboBoxItem() };
        try
        {
            if (!string.IsNullOrEmpty(table))
            {
                IDatabaseSchema schema = CobraMain.Container.ResolveType<IDatabaseSchema>();
                TableInfo tableByLogicalName = schema.GetTableByLogicalName(table);
                if (tableByLogicalName != null)
                {
                    List<FieldInfo> fields = (from w in tableByLogicalName.FieldCollection
                                              where fieldTypes.Any((FieldType a) => a == w.Type)
                                              orderby w.DisplayName
                                              select w).ToList();
                    if (!string.IsNullOrEmpty(filter))
                    {
                        // Fields whose display name contains the filter are appended regardless of
                        // type; Except keeps fields already selected from being added twice.
                        List<FieldInfo>? list3 = (from w in tableByLogicalName.FieldCollection
                                                  where w.DisplayName.Contains(filter)
                                                  orderby w.DisplayName
                                                  select w).ToList();
                        fields.AddRange(list3?.Except(fields) ?? []);
                    }

                    foreach (var w in fields)
                    {
                        FieldDefinition definition = FieldDefinition.GetFieldDefinitionFromType(w.Definition.FieldType);
                        IColumnFormatter formatter = CobraMain.Container.ResolveType<IColumnFormatter>();
                        string format = formatter.GetDotNetFormat(w.FormatMask);

                        var item = new ComboBoxItem
                        {
                            Display = w.DisplayName + " [" + w.Table.LogicalName + "." + ((!w.LogicalName.EndsWith("}1")) ? (w.LogicalName ?? "") : "Virtuell") + "]",
                            Value = w.LogicalName,
                            SqlType = definition.SqlType.ToString(),
                            Mask = format,
                            Size = w.Size,
                            SelectionList = w.SelectionList == "$Empty$" ? null : w.SelectionList == "$Empty$" ? null : w.SelectionList,
                        };
                        // Logical names ending in "}1" are treated as virtual. They are listed
                        // only when virtuell is true, with "Virtuell" shown instead of the name.
                        bool notVirtuell = !w.LogicalName.EndsWith("}1");

                        if (virtuell || notVirtuell)
                        {
                            list.Add(item);
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            LoggerHandler.Exception("GetFieldSource", ex);
        }

        return list;
    }

    /// <summary>
    /// Fixed date, time and current-user placeholders offered alongside table fields; "{+3}" and
    /// "{-3}" are example offsets.
    /// </summary>
    public List<ComboBoxItem> GetUserList()
    {
        List<ComboBoxItem> items = new List<ComboBoxItem>
        {
            new()
            {Display = "Aktuelles Datum + X", Value = "{+3}", SqlType = "DateTime"},
            new()
            {Display = "Aktuelles Datum - X", Value = "{-3}", SqlType = "DateTime"},
            new()
            {Display = "Aktuelles Datum", Value = "{CurDate}", SqlType = "DateTime"},
            new()
            {Display = "Aktuelle Uhrzeit", Value = "{CurTime}", SqlType = "DateTime"},
            new()
            {Display = "Datum und Uhrzeit", Value = "{CurDateTime}", SqlType = "DateTime"},
            new()
            {
                Display = "Benutzerkürzel",
                Value = "{CurUserShortName}",
                SqlType = "UnicodeString"
            },
            new()
            {
                Display = "Benutzer",
                Value = "{CurUserName}",
                SqlType = "UnicodeString"
            },
        };

        return items;
    }
}
