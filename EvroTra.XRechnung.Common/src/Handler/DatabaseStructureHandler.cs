using System.Collections.Generic;
using System.Linq;
using Cobra.Common;
using Cobra.Common.Database.BusinessObjects.Schema;
using Cobra.Common.Database.Interfaces;
using Cobra.Common.Database.Schema;
using EvroTra.XRechnung.Common.Model;

namespace EvroTra.XRechnung.Common.Handler
{
    /// <summary>
    /// First-time setup: creates the cobra tables for invoices, their line items and their charges
    /// and allowances, and builds the formats that map them. The field names follow the grids that
    /// ViewTable lays out and the fields that DBConverterHandler converts (TEXT, NUMBER, DATE, EMAIL).
    /// </summary>
    public static class DatabaseStructureHandler
    {
        private const string Rechnung = "INVOICES";
        private const string Position = "POSITIONS";
        private const string Charge = "CHARGES";

        /// <summary>
        /// Connection field of the line table to a linked article table.
        /// </summary>
        private const string Artikel = "ADDITIONAL01";

        /// <summary>
        /// Creates the three tables, each line and charge linked to its invoice and each invoice to
        /// its address by SUPERID, and returns the format "Standard" with the default templates. A
        /// table or field that exists already is kept. With an article table under "Table", the line
        /// table gets a connection to it, and every article field given under "Artikel-Nr",
        /// "Bezeichnung", "Detailbeschreibung", "Einzelpreis" or "USt" is read through that
        /// connection ("ADDITIONAL01.TEXT1") instead of the line's own field.
        /// </summary>
        public static XRechnung_Setting Create(Dictionary<string, string> article)
        {
            IDatabaseSchema schema = CobraMain.Container.ResolveType<IDatabaseSchema>();

            // The table display names are the placeholders of the tables in the main template,
            // "{Positionen}" and "{Zu- und Abschläge}".
            AddTable(schema, Rechnung, "Rechnungen", TableType.OtherIndependentTable, "ADDRESSES", "Adresse",
                ("DATE1", "Rechnungsdatum", FieldType.Date),
                ("DATE2", "Fälligkeitsdatum", FieldType.Date),
                ("DATE3", "Liefer-/Leistungsdatum", FieldType.Date),
                ("DATE4", "Von", FieldType.Date),
                ("DATE5", "Bis", FieldType.Date),
                ("DATE6", "Dokumentdatum", FieldType.DataTime),
                ("EMAIL1", "E-Mail für Versand", FieldType.String),
                ("TEXT1", "Projektkennung", FieldType.String),
                ("TEXT2", "Vertragsnummer", FieldType.String),
                ("TEXT3", "Bestellnummer", FieldType.String),
                ("TEXT4", "Verwendungszweck", FieldType.String),
                ("TEXT5", "Zahlungsbedingungen", FieldType.String),
                ("NOTES0", "Bemerkung", FieldType.Memo),
                ("NUMBER1", "Vorauszahlung", FieldType.Decimal),
                ("DOCUMENTREF1", "Rechnung", FieldType.DocumentReference));
            AddField(schema, Rechnung, "ADDITIONAL02", "Rechnungsempfänger", FieldType.Connection, "ADDRESSES");

            AddTable(schema, Position, "Positionen", TableType.DependentTable, Rechnung, "Rechnung",
                ("NUMBER1", "Menge", FieldType.Decimal),
                ("NUMBER2", "Einzelpreis(NETTO)", FieldType.Decimal),
                ("NUMBER3", "USt in Prozent", FieldType.Decimal),
                ("NUMBER4", "Rabatt in Prozent", FieldType.Decimal),
                ("NUMBER5", "Rabatt", FieldType.Decimal),
                ("TEXT1", "Bezeichnung", FieldType.String),
                ("TEXT2", "Artikel-Nr", FieldType.String),
                ("TEXT3", "Rabattgrund", FieldType.String),
                ("TEXT4", "Buchungsreferenz", FieldType.String),
                ("NOTES0", "Detailbeschreibung", FieldType.Memo),
                ("YESNO1", "Reverse-Charge", FieldType.Boolean));

            AddTable(schema, Charge, "Zu- und Abschläge", TableType.DependentTable, Rechnung, "Rechnung",
                ("NUMBER1", "Betrag", FieldType.Decimal),
                ("NUMBER2", "USt in Prozent", FieldType.Decimal),
                ("NUMBER3", "Basisbetrag", FieldType.Decimal),
                ("NUMBER4", "Prozentsatz", FieldType.Decimal),
                ("TEXT1", "Grund", FieldType.String),
                ("YESNO1", "Abschlag", FieldType.Boolean),
                ("YESNO2", "Reverse-Charge", FieldType.Boolean));

            if (article.TryGetValue("Table", out string articleTable) && !string.IsNullOrEmpty(articleTable))
            {
                AddField(schema, Position, Artikel, schema.GetTableByLogicalName(articleTable).DisplayName, FieldType.Connection, articleTable);
            }
            else
            {
                // Without an article table every line field is the line's own.
                article = new Dictionary<string, string>();
            }

            var (template1, template2) = Helper.ExportDefaultTemplate();
            return new XRechnung_Setting
            {
                Name = "Standard",
                InvoiceTable = Rechnung,
                Buyer = "SUPERID",
                Invoicee = "ADDITIONAL02",
                // The record ID numbers the invoices; the invoice grid shows it as its first column.
                InvoiceNo = "ID",
                InvoiceDate = "DATE1",
                DueDate = "DATE2",
                DeliveryDate = "DATE3",
                Start = "DATE4",
                End = "DATE5",
                DocDate = "DATE6",
                E_Mail = "EMAIL1",
                SpecifiedProcuringProject = "TEXT1",
                ContractReferencedDocument = "TEXT2",
                OrderNo = "TEXT3",
                PaymentReference = "TEXT4",
                PaymentTerms = "TEXT5",
                Note = "NOTES0",
                PrepaidAmount = "NUMBER1",
                DocRef = "DOCUMENTREF1",
                Template1 = template1,
                Template2 = template2,

                LineTable = Position,
                LineFK = "SUPERID",
                LineQuantity = "NUMBER1",
                LineUnitPrice = Linked(article, "Einzelpreis", "NUMBER2"),
                LineTaxPercent = Linked(article, "USt", "NUMBER3"),
                LineChargePercentage = "NUMBER4",
                LineChargeAmount = "NUMBER5",
                LineName = Linked(article, "Bezeichnung", "TEXT1"),
                LineItemNo = Linked(article, "Artikel-Nr", "TEXT2"),
                LineChargeReason = "TEXT3",
                LineBuchungsreferenz = "TEXT4",
                LineComment = Linked(article, "Detailbeschreibung", "NOTES0"),
                LineRC = "YESNO1",

                ChargeTable = Charge,
                ChargeFK = "SUPERID",
                ChargeAmount = "NUMBER1",
                ChargeTaxPercent = "NUMBER2",
                ChargeBasisAmount = "NUMBER3",
                ChargePercentage = "NUMBER4",
                ChargeReason = "TEXT1",
                ChargeIsDiscount = "YESNO1",
                ChargeRC = "YESNO2"
            };
        }

        /// <summary>
        /// The second format, "Welveria": a copy of the given one (ID 0, so it is saved as a new
        /// format) with the Welveria templates. The given format is left as it is.
        /// </summary>
        public static XRechnung_Setting Techlify(XRechnung_Setting setting)
        {
            var (template1, template2) = Helper.ExportWelveriaTemplate();
            XRechnung_Setting welveria = setting.Clone();
            welveria.Name = "Welveria";
            welveria.Template1 = template1;
            welveria.Template2 = template2;
            return welveria;
        }

        /// <summary>
        /// The table and its field, each null when not in the schema.
        /// </summary>
        public static (TableInfo TableInfo, FieldInfo FieldInfo) GetFieldInfos(string table, string field)
        {
            IDatabaseSchema schema = CobraMain.Container.ResolveType<IDatabaseSchema>();
            TableInfo tableInfo = schema.GetTableByLogicalName(table);
            return (tableInfo, schema.GetFieldByLogicalName(tableInfo, field));
        }

        /// <summary>
        /// The free tables an article table can be chosen from. The items carry Text and Value, as
        /// the Artikel window binds them; the first entry is blank, so no table can be chosen.
        /// </summary>
        public static List<object> GetFreeList()
        {
            IDatabaseSchema schema = CobraMain.Container.ResolveType<IDatabaseSchema>();
            var source = new List<object> { new { Text = "", Value = "" } };
            source.AddRange(schema.GetTables().Where(w => w.GetTableType == TableType.OtherIndependentTable).OrderBy(o => o.DisplayName)
                .Select(s => new { Text = s.DisplayName + " [" + s.LogicalName + "]", Value = s.LogicalName }));
            return source;
        }

        /// <summary>
        /// The fields of the article table that fit a line: 1 article numbers (text or integer),
        /// 2 texts (Bezeichnung, Detailbeschreibung), 3 numbers (Einzelpreis, USt).
        /// </summary>
        public static List<object> GetFieldList(string table, int kind)
        {
            FieldType[] types = kind switch
            {
                1 => new[] { FieldType.String, FieldType.Integer },
                2 => new[] { FieldType.String, FieldType.Memo },
                _ => new[] { FieldType.Integer, FieldType.Decimal, FieldType.Double }
            };
            IDatabaseSchema schema = CobraMain.Container.ResolveType<IDatabaseSchema>();
            var source = new List<object> { new { Text = "", Value = "" } };
            source.AddRange(schema.GetTableByLogicalName(table).FieldCollection.Where(w => types.Contains(w.Type)).OrderBy(o => o.DisplayName)
                .Select(s => new { Text = s.DisplayName + " [" + table + "." + s.LogicalName + "]", Value = s.LogicalName }));
            return source;
        }

        /// <summary>
        /// Creates the table with its SUPERID link to the parent table and the given fields.
        /// </summary>
        private static void AddTable(IDatabaseSchema schema, string table, string displayName, TableType type, string parent, string parentName, params (string Name, string DisplayName, FieldType Type)[] fields)
        {
            if (schema.GetTableByLogicalName(table) == null)
            {
                schema.AddTable(table, displayName, type);
            }

            AddField(schema, table, "SUPERID", parentName, FieldType.Lookup, parent);
            foreach (var field in fields)
            {
                AddField(schema, table, field.Name, field.DisplayName, field.Type, null);
            }
        }

        /// <summary>
        /// Creates the field when the table has none of that name; a Lookup or Connection field
        /// links the parent table.
        /// </summary>
        private static void AddField(IDatabaseSchema schema, string table, string field, string displayName, FieldType type, string parent)
        {
            if (schema.GetFieldByLogicalName(table, field) == null)
            {
                int size = type == FieldType.String || type == FieldType.DocumentReference ? 255 : 0;
                schema.AddField(table, field, displayName, type, size, parent);
            }
        }

        /// <summary>
        /// The article field given under the key, read through the line's connection to the
        /// article table, or else the line's own field.
        /// </summary>
        private static string Linked(Dictionary<string, string> article, string key, string own)
        {
            return article.TryGetValue(key, out string field) && !string.IsNullOrEmpty(field) ? Artikel + "." + field : own;
        }
    }
}
