/*
 * Reads a JSON list of name/value pairs from a setting's ContactFields, checks that each name is a
 * field of the contacts table, and writes the values into a contact record. Update resolves each
 * field in the schema, replaces placeholders in the value, converts the text to the field's SQL
 * type, and sets the result on the contact before one commit. The remaining public methods build
 * the lists used to edit these settings: schema fields as combo box items, selection list texts
 * and fixed date and user placeholders. The class keeps no state; the schema and other services
 * are resolved from CobraMain.Container on each call.
 */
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

public class AdditionalFieldsService
{
    /// <summary>
    /// Looks up each configured name on the CONTACTS table. Unknown names are collected as "[name]
    /// = value" and shown together in one warning, and the method then returns false. It returns
    /// true when every name is found or the list is empty.
    /// </summary>
    internal bool CheckFields(XRechnung_Setting setting)
    {
        List<string> notFound = new List<string>();
        List<JsonField> contactFields = this.ConvertJson(setting.ContactFields);

        IDatabaseSchema schema = CobraMain.Container.ResolveType<IDatabaseSchema>();
        TableInfo table = schema.GetTableByName("CONTACTS");

        foreach (JsonField field in contactFields)
        {
            FieldInfo fieldInfo = schema.GetFieldByLogicalName(table, field.Name);
            if (fieldInfo == null)
            {
                notFound.Add($"[{field.Name}] = {field.Value}");
            }
        }

        if (notFound.Any())
        {
            string text = "Weitere Felder (" + table.DisplayName + ") wurden nicht gefunden:" + Environment.NewLine + Environment.NewLine + string.Join(Environment.NewLine, notFound);
            MessageBoxHandler.Warning(text, "E-Rechnung");
            return false;
        }

        return true;
    }

    public List<JsonField> ConvertJson(string json)
    {
        // A null string is passed as "", and a null result becomes an empty list, so callers can
        // loop without null checks.
        List<JsonField>? fields = JsonConvert.DeserializeObject<List<JsonField>>(json ?? "");
        return fields ?? new List<JsonField>();
    }

    /// <summary>
    /// Each field runs in its own try block. A field that fails, such as an unknown name that
    /// leaves fieldInfo null, is logged and skipped, and the other fields are still set. There is a
    /// single commit after the loop.
    /// </summary>
    internal void Update(Contact contact, XRechnung_Setting setting, InvoiceDescriptor desc, DynamicClass data)
    {
        CobraUnitOfWork unitOfWork = CobraMain.UnitOfWorkProvider.DefaultUnitOfWork;

        List<JsonField> contactFields = this.ConvertJson(setting.ContactFields);

        IDatabaseSchema schema = CobraMain.Container.ResolveType<IDatabaseSchema>();
        foreach (JsonField field in contactFields)
        {
            try
            {
                // Resolves the name against the logical name of the contact's own table
                // definition, whereas CheckFields uses the "CONTACTS" table.
                FieldInfo fieldInfo = schema.GetFieldByLogicalName(contact.GetTableDefintion(null).LogicalName, field.Name);

                FieldDefinition definition = FieldDefinition.GetFieldDefinitionFromType(fieldInfo.Definition.FieldType);
                string text = this.Convert(field.Value, setting, desc, data);
                object dbValue = this.ConvertToDbType(text, definition.SqlType);

                // For a field with a parent field, an integer result is treated as a record id. It
                // is replaced by that record, looked up in the parent's table. Other values are
                // set unchanged.
                if (fieldInfo.ParentField != null && dbValue is int id)
                {
                    dbValue = Helper.GetRecord(fieldInfo.ParentField.Table.LogicalName, id);
                }

                contact.SetMemberValue(field.Name, dbValue);
            }
            catch (Exception e)
            {
                LoggerHandler.Exception(e);
            }
        }

        unitOfWork.CommitChanges();
        LoggerHandler.Debug($"UPDATE CONTACT ID {contact.ID}");
    }

    /// <summary>
    /// Null or empty values come back unchanged. Otherwise the candidates are the default
    /// placeholders from TemplateHandler.AddDefault plus one per regex match. The filter keeps only
    /// those whose Type is Adresses, XRechnung or Default, and each kept placeholder's Text is
    /// replaced by its Value.
    /// </summary>
    private string Convert(string value, XRechnung_Setting setting, InvoiceDescriptor desc, DynamicClass data)
    {
        if (!string.IsNullOrEmpty(value))
        {
            MatchCollection matches = Helper.Regex.Matches(value);

            List<Placeholder> items = new List<Placeholder>();
            TemplateHandler.AddDefault(items, setting, desc);

            foreach (Match match in matches)
            {
                items.Add(PlaceholderConverter.GetPlaceholder(match.Value, data, setting.InvoiceTable, setting.Buyer, setting.LineTable));
            }

            items = items.Where((Placeholder w) => !(w.Type != Type.Adresses && w.Type != Type.XRechnung) || w.Type == Type.Default)
                .ToList();
            foreach (Placeholder placeholder in items)
            {
                // A null Value passes null as the replacement, which String.Replace treats as
                // removing every occurrence of the placeholder text.
                value = value.Replace(placeholder.Text, placeholder.Value?.ToString());
            }
        }

        return value;
    }

    /// <summary>
    /// Parse failures fall back to type defaults: false for Boolean, 0 for the numeric types and
    /// null for DateTime. For example, "ja" becomes "True" and then true, while "0" becomes false.
    /// Types not listed return the text as is.
    /// </summary>
    private object ConvertToDbType(string value, DbType sqlType)
    {
        switch (sqlType)
        {
            case DbType.Boolean:
                if (value is not null)
                {
                    if (value == "1" || value.ToUpper() == "JA" || value.ToUpper() == "YES")
                    {
                        value = true.ToString();
                    }
                }

                bool.TryParse(value, out bool dbValue);
                return dbValue;
            case DbType.DateTime:
                // Parses with the de-DE culture, so a text such as "dd.MM.yyyy" is read day first.
                // A failed parse leaves DateTime.MinValue, which maps to null.
                DateTime.TryParse(value, new CultureInfo("de-DE"), DateTimeStyles.None, out DateTime dateTime);
                if (dateTime == DateTime.MinValue)
                {
                    return null;
                }

                return dateTime;
            case DbType.Decimal:
                // Parses with the current culture, unlike the DateTime case.
                decimal.TryParse(value, out decimal decimalVal);
                return decimalVal;
            case DbType.Float:
                // Float fields also receive a decimal value.
                decimal.TryParse(value, out decimal floatVal);
                return floatVal;
            case DbType.Int32:
                int.TryParse(value, out int intValue);
                return intValue;
        }

        return value;
    }

    public void Show(string text)
    {
        MessageBoxHandler.Show(text, "E-Rechnung");
    }

    /// <summary>
    /// Returns the LongText of every entry in the named selection list. A blank name returns an
    /// empty list without contacting the manager.
    /// </summary>
    public List<string> ShowSelectionList(string selectionList)
    {
        List<string> list = new List<string>();
        if (!string.IsNullOrWhiteSpace(selectionList))
        {
            ISelectionListManager selectionListManager = CobraMain.Container.ResolveType<ISelectionListManager>();

            IEnumerable<Cobra.Common.SelectionListManager.BusinessObjects.SelectionListEntry> result = selectionListManager.GetSelectionListEntries(selectionList, null, 0, 0, false);
            list = result.Select((Cobra.Common.SelectionListManager.BusinessObjects.SelectionListEntry s) => s.LongText).ToList();
        }

        return list;
    }

    public List<ComboBoxItem> GetAdditionalFields(string table)
    {
        List<ComboBoxItem> fields = GetFieldSource(table, SettingService.AllFieldType, false);
        // The "" entry removes the blank first item added by GetFieldSource. The other entries
        // hide system fields from the choice.
        HashSet<string> excludedValues = new HashSet<string> { "", "ID", "SUPERID", "CREATEDBY", "DATECREATE", "ART", "NOTES0", "MODIFIEDBY", "DATEMODIFIED", "USERGROUP", "DOCUMENTREF1" };
        return fields.Where((ComboBoxItem w) => !excludedValues.Contains(w.Value)).ToList();
    }

    /// <summary>
    /// The list always starts with an empty ComboBoxItem as a blank choice. Fields whose type is in
    /// fieldTypes are sorted by display name. Field logical names ending in "}1" count as virtual:
    /// they show "Virtuell" in Display and are added only when virtuell is true. Any exception is
    /// logged, and the list built so far is returned.
    /// </summary>
    private List<ComboBoxItem> GetFieldSource(string table, FieldType[] fieldTypes, bool virtuell, string filter = null)
    {
        List<ComboBoxItem> list = new List<ComboBoxItem> { new ComboBoxItem() };
        try
        {
            if (!string.IsNullOrEmpty(table))
            {
                IDatabaseSchema schema = CobraMain.Container.ResolveType<IDatabaseSchema>();
                TableInfo tableInfo = schema.GetTableByLogicalName(table);
                if (tableInfo != null)
                {
                    List<FieldInfo> fields = (from w in tableInfo.FieldCollection
                                              where fieldTypes.Any((FieldType a) => a == w.Type)
                                              orderby w.DisplayName
                                              select w).ToList();
                    if (!string.IsNullOrEmpty(filter))
                    {
                        // String.Contains here is case-sensitive.
                        List<FieldInfo>? byName = (from w in tableInfo.FieldCollection
                                                  where w.DisplayName.Contains(filter)
                                                  orderby w.DisplayName
                                                  select w).ToList();
                        // Except drops fields already matched by type, so a field appears only
                        // once.
                        fields.AddRange(byName?.Except(fields) ?? []);
                    }

                    foreach (var field in fields)
                    {
                        FieldDefinition definition = FieldDefinition.GetFieldDefinitionFromType(field.Definition.FieldType);
                        IColumnFormatter formatter = CobraMain.Container.ResolveType<IColumnFormatter>();
                        string format = formatter.GetDotNetFormat(field.FormatMask);

                        // Display has the form "DisplayName [Table.LogicalName]". An example is
                        // "Name [CONTACTS.NAME]".
                        var item = new ComboBoxItem
                        {
                            Display = field.DisplayName + " [" + field.Table.LogicalName + "." + ((!field.LogicalName.EndsWith("}1")) ? (field.LogicalName ?? "") : "Virtuell") + "]",
                            Value = field.LogicalName,
                            SqlType = definition.SqlType.ToString(),
                            Mask = format,
                            Size = field.Size,
                            SelectionList = field.SelectionList == "$Empty$" ? null : field.SelectionList == "$Empty$" ? null : field.SelectionList,
                        };
                        bool notVirtuell = !field.LogicalName.EndsWith("}1");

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
    /// Fixed placeholder tokens for date, time and the current user. Value holds the token text,
    /// and SqlType names the field type it suits.
    /// </summary>
    public List<ComboBoxItem> GetUserList()
    {
        return new List<ComboBoxItem>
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
    }
}
