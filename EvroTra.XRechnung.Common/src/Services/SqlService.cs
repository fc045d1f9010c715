/*
 * Keeps named settings in one key/value table and adds a few small database helpers. Each setting
 * is a parent row (MAINID 0, KEY 'Name', VALUE the name) plus one child row per property, whose
 * MAINID is the parent's ID and whose KEY is the property name. SettingsTable prepares the table
 * and GetFormate lists the parents. GetSetting rebuilds an object by reflection and, based on the
 * stored Version, moves values from older key names into current properties. UpdateSetting inserts
 * a new setting or updates an existing one under an optimistic lock counter. Instance methods
 * share the unit of work taken at construction, while the static helpers fetch the default unit of
 * work themselves.
 */
using Cobra.Common;
using Cobra.Common.Database;
using Cobra.Common.Database.Conditions;
using Cobra.Common.Database.Schema;
using EvroTra.XRechnung.Common.Handler;
using EvroTra.XRechnung.Common.Model;
using DevExpress.Data.Filtering;
using DevExpress.Xpo;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace EvroTra.XRechnung.Common.Services
{
    /// <summary>
    /// Instance methods other than CreateContactType run every statement through the one unit of
    /// work stored by the constructor, and UpdateSetting takes the current user's short name from
    /// it.
    /// </summary>
    public class SqlService
    {
        /// <summary>
        /// Name of the key/value table. Every statement brackets it straight into the SQL text, so
        /// it must stay a plain identifier. Being internal static, other code in the assembly can
        /// reach it too.
        /// </summary>
        internal static readonly string table = "XRechnung_Setting";
        private readonly Cobra.Common.UnitOfWorkManagement.CobraUnitOfWork uow;

        public SqlService()
        {
            // The reference is fixed here, so a later change of the provider's default does not
            // reach this instance.
            this.uow = CobraMain.UnitOfWorkProvider.DefaultUnitOfWork;
        }

        /// <summary>
        /// Creates the table when it is missing and otherwise tries to drop the four audit columns.
        /// CreateSetting's bool is not used here, so a failed create shows only through its own log
        /// entry and message box.
        /// </summary>
        public void SettingsTable()
        {
            if (!SettingsTableExists()) CreateSetting(); else AlterTable();
        }

        /// <summary>
        /// Drops DATECREATE, CREATEDBY, DATEMODIFIED and MODIFIEDBY as columns. A table made by
        /// CreateSetting never had them, and one that has lost them makes the statement fail, which
        /// the empty catch absorbs, so repeated calls leave the table as it is. The same values
        /// live on as child rows written by UpdateSetting.
        /// </summary>
        private void AlterTable()
        {
            try
            {
                // A local read of the same default unit of work, hiding the field of the same
                // name.
                Cobra.Common.UnitOfWorkManagement.CobraUnitOfWork uow = CobraMain.UnitOfWorkProvider.DefaultUnitOfWork;
                string sqlCmd = $"ALTER TABLE [dbo].[{table}] DROP COLUMN [DATECREATE], [CREATEDBY], [DATEMODIFIED], [MODIFIEDBY]";
                uow.ExecuteNonQuery(sqlCmd);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Builds the table with only ID, MAINID, Key and Value. ID is an identity that starts at 1
        /// and counts up, which is what lets GetSetting and UpdateSetting treat ID 0 as 'not
        /// saved'. On failure the exception is logged and shown to the user, and false is returned.
        /// </summary>
        private bool CreateSetting()
        {
            try
            {
                Cobra.Common.UnitOfWorkManagement.CobraUnitOfWork uow = CobraMain.UnitOfWorkProvider.DefaultUnitOfWork;
                string sqlCmd = $"CREATE TABLE [dbo].[{table}]" +
                    "([ID] [int] IDENTITY(1,1) NOT NULL," +
                    "[MAINID] [int] NOT NULL," +
                    "[Key] [nvarchar](255) NOT NULL," +
                    "[Value] [nvarchar](max) NULL," +
                    ") ON [PRIMARY] TEXTIMAGE_ON [PRIMARY]";
                uow.ExecuteNonQuery(sqlCmd);
                return true;
            }
            catch (Exception ex)
            {
                LoggerHandler.Exception(nameof(CreateSetting), ex);
                MessageBoxHandler.Exception(ex, "E-Rechnung");
                return false;
            }
        }

        /// <summary>
        /// True only when sys.tables holds exactly one table matching the name, which is passed to
        /// LIKE as a parameter. COUNT(*) returns int, which the cast relies on.
        /// </summary>
        private bool SettingsTableExists()
        {
            var sqlCmd = "SELECT COUNT(*) FROM sys.tables WHERE name like @TABLE";
            LoggerHandler.Debug(sqlCmd);
            return (int)uow.ExecuteScalar(sqlCmd, new string[] { "@TABLE" }, new object[] { table }) == 1;
        }

        /// <summary>
        /// Lists the saved settings, one per parent 'Name' row, sorted by name. The Value holds the
        /// ID as text. When invoiceTable is given, only settings whose 'InvoiceTable' child row equals
        /// it are listed.
        /// </summary>
        public List<ComboBoxItem> GetFormate(string invoiceTable = "")
        {
            List<ComboBoxItem> formats = new List<ComboBoxItem>();

            // Parent rows are told apart from child rows by MAINID 0 together with the key 'Name'.
            string sqlCMD = $"SELECT [ID], [VALUE] FROM [{table}] WHERE [KEY] = 'Name' AND [MAINID] = 0 ORDER BY [VALUE]";
            if (!string.IsNullOrEmpty(invoiceTable))
            {
                // invoiceTable is written into the SQL text directly. Single quotes are doubled so
                // that the value stays a string literal.
                sqlCMD = $"SELECT [P].[ID], [P].[VALUE] FROM [{table}] AS [P] JOIN [{table}] AS [C] ON [P].[ID] = [C].[MAINID] " +
                    $"WHERE [P].[KEY] = 'Name' AND [P].[MAINID] = 0 AND [C].[KEY] = 'InvoiceTable' AND [C].[Value] = '{invoiceTable.Replace("'", "''")}' " +
                    $"ORDER BY [P].[VALUE]";
            }

            // using var disposes the reader when the method returns, after the loop has read every
            // row.
            using var reader = uow.ExecuteReader(sqlCMD);

            while (reader.Read())
            {
                // Column 1 is the name and column 0 the ID. A null name becomes an empty display
                // text, and Value keeps the ID as text for GetSetting(string) to convert back.
                formats.Add(new ComboBoxItem { Display = reader[1]?.ToString() ?? "", Value = reader[0]?.ToString() });
            }

            return formats;
        }

        /// <summary>
        /// Rebuilds one setting from its child rows and, depending on the stored Version, moves
        /// older keys into current properties and saves the result. The id arrives as text, as
        /// ComboBoxItem.Value holds it. Convert.ToInt32 turns a null string into 0, which makes the
        /// method return null, and a non-numeric string throws FormatException.
        /// </summary>
        public XRechnung_Setting GetSetting(string id)
        {
            XRechnung_Setting setting = new XRechnung_Setting { ID = Convert.ToInt32(id) };

            if (setting.ID == 0) return null;

            // Public instance properties of the runtime type. Each becomes a key looked up below,
            // at one query per property.
            PropertyInfo[] properties = setting.GetType().GetProperties();

            string sqlCMD = $"SELECT TOP 1 [VALUE] FROM [{table}] WHERE [ID] = @ID";
            object result = uow.ExecuteScalar(sqlCMD, new string[] { "@ID" }, new object[] { setting.ID });
            // The parent row's VALUE is the name. With no parent row Name stays null, but the
            // child lookups below still run.
            setting.Name = result != null ? result.ToString() : null;

            foreach (var prop in properties)
            {
                string name = prop.Name;
                sqlCMD = $"SELECT TOP 1 [VALUE] FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                // Same key and MAINID scheme that UpdateSetting writes: KEY is the exact property
                // name, MAINID the parent ID.
                result = uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { name, setting.ID });

                // Only keys that exist change the object. A property with no child row keeps the
                // value the model starts it with.
                if (result != null)
                {
                    // Only string, int, bool and Version properties are filled, and properties of
                    // any other type keep their starting value. For example, a stored 'True' under
                    // a bool key becomes true, and '3' under an int key becomes 3.
                    if (prop.PropertyType == typeof(string)) prop.SetValue(setting, result != null ? result.ToString() : null);
                    else if (prop.PropertyType == typeof(int)) prop.SetValue(setting, Convert.ToInt32(result != null ? result.ToString() : null));
                    else if (prop.PropertyType == typeof(bool)) prop.SetValue(setting, Convert.ToBoolean(result != null ? result.ToString() : null));
                    else if (prop.PropertyType == typeof(Version)) prop.SetValue(setting, Version.Parse(result != null ? result.ToString() : null));
                }
            }

            // The stored version: UpdateSetting below stamps setting.Version with the running
            // assembly's version, so the checks compare against this one.
            Version version = setting.Version;

            if(version == null || version < new Version(1, 1, 1, 0))
            {
                // Filter
                sqlCMD = $"SELECT TOP 1 [VALUE] FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                // Each group's reads come before that group's deletes, so a value is in memory
                // before its row goes away.
                result = uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "FilterRechnung", setting.ID });
                setting.Filter = result != null ? result.ToString() : null;

                // Rechnungsart
                sqlCMD = $"SELECT TOP 1 [VALUE] FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                result = uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "KArt", setting.ID });
                setting.Art = result != null ? result.ToString() : null;

                // RechnungGrupp
                sqlCMD = $"SELECT TOP 1 [VALUE] FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                result = uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "KGruppe", setting.ID });
                setting.Group = result != null ? result.ToString() : null;

                // RechnungDarstellung
                sqlCMD = $"SELECT TOP 1 [VALUE] FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                result = uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "KBemerkung", setting.ID });
                setting.Notes = result != null ? result.ToString() : null;




                // deleta alter XML Key
                sqlCMD = $"DELETE FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                // The DELETE runs through ExecuteScalar; no row comes back and the result is not
                // used.
                uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "FilterRechnung", setting.ID });

                // RechnungsartKTyp
                sqlCMD = $"DELETE FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "KArt", setting.ID });

                // RechnungGruppKTyp
                sqlCMD = $"DELETE FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "KGruppe", setting.ID });

                // BEarbeiten
                sqlCMD = $"DELETE FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "KBemerkung", setting.ID });





                // Abrechnungszeitraum
                sqlCMD = $"SELECT TOP 1 [VALUE] FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                result = uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Abrechnungszeitraum", setting.ID });
                // Convert.ToBoolean maps a missing key (null) to false and parses text such as
                // 'True' or 'false'. Any other text throws, and with no try around this block the
                // exception leaves GetSetting.
                setting.BillingPeriod = Convert.ToBoolean(result != null ? result.ToString() : null);

                // Lieferdatum
                sqlCMD = $"SELECT TOP 1 [VALUE] FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                result = uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Lieferdatum", setting.ID });
                setting.DeliveryDate = result != null ? result.ToString() : null;

                // Rechnungsnummer
                sqlCMD = $"SELECT TOP 1 [VALUE] FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                result = uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Rechnungsnummer", setting.ID });
                setting.InvoiceNo = result != null ? result.ToString() : null;

                // Rechnungsdatum
                sqlCMD = $"SELECT TOP 1 [VALUE] FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                result = uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Rechnungsdatum", setting.ID });
                setting.InvoiceDate = result != null ? result.ToString() : null;

                // Von
                sqlCMD = $"SELECT TOP 1 [VALUE] FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                result = uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Von", setting.ID });
                // Von and Bis are copied as text into Start and End; no date parsing happens here.
                setting.Start = result != null ? result.ToString() : null;

                // Bis
                sqlCMD = $"SELECT TOP 1 [VALUE] FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                result = uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Bis", setting.ID });
                setting.End = result != null ? result.ToString() : null;

                // Fälligkeitsdatum
                sqlCMD = $"SELECT TOP 1 [VALUE] FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                result = uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Fälligkeitsdatum", setting.ID });
                setting.DueDate = result != null ? result.ToString() : null;

                // Bestellnummer
                sqlCMD = $"SELECT TOP 1 [VALUE] FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                result = uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Bestellnummer", setting.ID });
                setting.OrderNo = result != null ? result.ToString() : null;

                // Bemerkung
                sqlCMD = $"SELECT TOP 1 [VALUE] FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                result = uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Bemerkung", setting.ID });
                setting.Note = result != null ? result.ToString() : null;

                // Rechnung
                sqlCMD = $"SELECT TOP 1 [VALUE] FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                result = uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Rechnung", setting.ID });
                // The legacy key 'Rechnung' fills InvoiceTable. Once UpdateSetting has written it
                // under 'InvoiceTable', GetFormate can filter on it.
                setting.InvoiceTable = result != null ? result.ToString() : null;

                // Dokumentdatum
                sqlCMD = $"SELECT TOP 1 [VALUE] FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                result = uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Dokumentdatum", setting.ID });
                setting.DocDate = result != null ? result.ToString() : null;

                // XRechnung_FK
                sqlCMD = $"SELECT TOP 1 [VALUE] FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                result = uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "XRechnung_FK", setting.ID });
                setting.Buyer = result != null ? result.ToString() : null;

                // Rechnungsempfänger
                sqlCMD = $"SELECT TOP 1 [VALUE] FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                result = uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Rechnungsempfänger", setting.ID });
                setting.Invoicee = result != null ? result.ToString() : null;






                // delete alte XML keys
                // Abrechnungszeitraum
                sqlCMD = $"DELETE FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                // Deletes only this setting's rows, because MAINID is bound to setting.ID. Other
                // settings keep their legacy keys until they are loaded themselves.
                uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Abrechnungszeitraum", setting.ID });

                // Lieferdatum
                sqlCMD = $"DELETE FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Lieferdatum", setting.ID });

                // Rechnungsnummer
                sqlCMD = $"DELETE FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Rechnungsnummer", setting.ID });

                // Rechnungsdatum
                sqlCMD = $"DELETE FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Rechnungsdatum", setting.ID });

                // Von
                sqlCMD = $"DELETE FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Von", setting.ID });

                // Bis
                sqlCMD = $"DELETE FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Bis", setting.ID });

                // Fälligkeitsdatum
                sqlCMD = $"DELETE FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Fälligkeitsdatum", setting.ID });

                // Bestellnummer
                sqlCMD = $"DELETE FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Bestellnummer", setting.ID });

                // Bemerkung
                sqlCMD = $"DELETE FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Bemerkung", setting.ID });

                // Rechnung
                sqlCMD = $"DELETE FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Rechnung", setting.ID });

                // Dokumentdatum
                sqlCMD = $"DELETE FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Dokumentdatum", setting.ID });

                // XRechnung_FK
                sqlCMD = $"DELETE FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "XRechnung_FK", setting.ID });

                // Rechnungsempfänger
                sqlCMD = $"DELETE FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Rechnungsempfänger", setting.ID });






                // Position
                sqlCMD = $"SELECT TOP 1 [VALUE] FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                result = uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Position", setting.ID });
                // Line-item keys follow the same order: every one is read first, and all are
                // deleted afterwards.
                setting.LineTable = result != null ? result.ToString() : null;

                // OrderBy
                sqlCMD = $"SELECT TOP 1 [VALUE] FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                result = uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "OrderBy", setting.ID });
                setting.LineOrderBy = result != null ? result.ToString() : null;

                // Sorting
                sqlCMD = $"SELECT TOP 1 [VALUE] FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                result = uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Sorting", setting.ID });
                setting.LineSorting = result != null ? result.ToString() : null;

                // XPosition_FK
                sqlCMD = $"SELECT TOP 1 [VALUE] FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                result = uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "XPosition_FK", setting.ID });
                setting.LineFK = result != null ? result.ToString() : null;

                // Menge
                sqlCMD = $"SELECT TOP 1 [VALUE] FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                result = uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Menge", setting.ID });
                setting.LineQuantity = result != null ? result.ToString() : null;

                // Bezeichnung
                sqlCMD = $"SELECT TOP 1 [VALUE] FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                result = uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Bezeichnung", setting.ID });
                setting.LineName = result != null ? result.ToString() : null;

                // Einzelpreis_NETTO
                sqlCMD = $"SELECT TOP 1 [VALUE] FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                result = uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Einzelpreis_NETTO", setting.ID });
                setting.LineUnitPrice = result != null ? result.ToString() : null;

                // Artikel_Nr
                sqlCMD = $"SELECT TOP 1 [VALUE] FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                result = uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Artikel_Nr", setting.ID });
                setting.LineItemNo = result != null ? result.ToString() : null;

                // Detailbeschreibung
                sqlCMD = $"SELECT TOP 1 [VALUE] FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                result = uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Detailbeschreibung", setting.ID });
                setting.LineComment = result != null ? result.ToString() : null;

                // USt
                sqlCMD = $"SELECT TOP 1 [VALUE] FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                result = uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "USt", setting.ID });
                // Tax percent and charge values stay text exactly as stored; nothing is converted
                // to numbers here.
                setting.LineTaxPercent = result != null ? result.ToString() : null;

                // Nachlassprozent
                sqlCMD = $"SELECT TOP 1 [VALUE] FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                result = uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Nachlassprozent", setting.ID });
                setting.LineChargePercentage = result != null ? result.ToString() : null;

                // Nachlassbetrag
                sqlCMD = $"SELECT TOP 1 [VALUE] FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                result = uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Nachlassbetrag", setting.ID });
                setting.LineChargeAmount = result != null ? result.ToString() : null;

                // Nachlassgrund
                sqlCMD = $"SELECT TOP 1 [VALUE] FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                result = uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Nachlassgrund", setting.ID });
                setting.LineChargeReason = result != null ? result.ToString() : null;







                // Delete alte XML Keys
                // Position
                sqlCMD = $"DELETE FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                // Removal of the line-item legacy keys, again limited to this setting's MAINID.
                uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Position", setting.ID });

                // OrderBy
                sqlCMD = $"DELETE FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "OrderBy", setting.ID });

                // Sorting
                sqlCMD = $"DELETE FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Sorting", setting.ID });

                // XPosition_FK
                sqlCMD = $"DELETE FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "XPosition_FK", setting.ID });

                // Menge
                sqlCMD = $"DELETE FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Menge", setting.ID });

                // Bezeichnung
                sqlCMD = $"DELETE FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Bezeichnung", setting.ID });

                // Einzelpreis_NETTO
                sqlCMD = $"DELETE FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Einzelpreis_NETTO", setting.ID });

                // Artikel_Nr
                sqlCMD = $"DELETE FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Artikel_Nr", setting.ID });

                // Detailbeschreibung
                sqlCMD = $"DELETE FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Detailbeschreibung", setting.ID });

                // USt
                sqlCMD = $"DELETE FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "USt", setting.ID });

                // Nachlassprozent
                sqlCMD = $"DELETE FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Nachlassprozent", setting.ID });

                // Nachlassbetrag
                sqlCMD = $"DELETE FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Nachlassbetrag", setting.ID });

                // Nachlassgrund
                sqlCMD = $"DELETE FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Nachlassgrund", setting.ID });







                // Zahlungsart
                sqlCMD = $"SELECT TOP 1 [VALUE] FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                result = uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Zahlungsart", setting.ID });
                setting.PaymentMeans = result != null ? result.ToString() : null;

                // Währung
                sqlCMD = $"SELECT TOP 1 [VALUE] FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                result = uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Währung", setting.ID });
                setting.Currency = result != null ? result.ToString() : null;

                // Kontoinhaber
                sqlCMD = $"SELECT TOP 1 [VALUE] FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                result = uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Kontoinhaber", setting.ID });
                setting.AccountHolder = result != null ? result.ToString() : null;

                // Verwendungszweck
                sqlCMD = $"SELECT TOP 1 [VALUE] FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                result = uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Verwendungszweck", setting.ID });
                setting.PaymentReference = result != null ? result.ToString() : null;

                // Zahlungsbedingungen
                sqlCMD = $"SELECT TOP 1 [VALUE] FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                result = uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Zahlungsbedingungen", setting.ID });
                setting.PaymentTerms = result != null ? result.ToString() : null;

                // Vorauszahlung
                sqlCMD = $"SELECT TOP 1 [VALUE] FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                result = uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Vorauszahlung", setting.ID });
                setting.PrepaidAmount = result != null ? result.ToString() : null;

                // Charge
                sqlCMD = $"SELECT TOP 1 [VALUE] FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                result = uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Charge", setting.ID });
                setting.ChargeTable = result != null ? result.ToString() : null;

                // Charge_FK
                sqlCMD = $"SELECT TOP 1 [VALUE] FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                result = uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Charge_FK", setting.ID });
                setting.ChargeFK = result != null ? result.ToString() : null;









                // Delete alte XML Keys

                // Zahlungsart
                sqlCMD = $"DELETE FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                // Deletes the payment and charge legacy keys after all of them have been read into
                // the object.
                uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Zahlungsart", setting.ID });

                // Währung
                sqlCMD = $"DELETE FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Währung", setting.ID });

                // Kontoinhaber
                sqlCMD = $"DELETE FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Kontoinhaber", setting.ID });

                // Verwendungszweck
                sqlCMD = $"DELETE FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Verwendungszweck", setting.ID });

                // Zahlungsbedingungen
                sqlCMD = $"DELETE FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Zahlungsbedingungen", setting.ID });

                // Vorauszahlung
                sqlCMD = $"DELETE FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Vorauszahlung", setting.ID });

                // Charge
                sqlCMD = $"DELETE FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Charge", setting.ID });

                // Charge_FK
                sqlCMD = $"DELETE FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Charge_FK", setting.ID });








                // Projektkennung
                sqlCMD = $"SELECT TOP 1 [VALUE] FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                result = uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Projektkennung", setting.ID });
                // Project and contract references are the last keys moved by this block.
                setting.SpecifiedProcuringProject = result != null ? result.ToString() : null;

                // Vertragsnummer
                sqlCMD = $"SELECT TOP 1 [VALUE] FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                result = uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Vertragsnummer", setting.ID });
                setting.ContractReferencedDocument = result != null ? result.ToString() : null;








                // delete alte XML keys
                // Projektkennung
                sqlCMD = $"DELETE FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                // Last legacy deletes before the single save of this block.
                uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Projektkennung", setting.ID });

                // Vertragsnummer
                sqlCMD = $"DELETE FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Vertragsnummer", setting.ID });











                // UpdateSetting stamps Version with the running assembly's version. The checks
                // below compare against the stored one, kept in version.
                UpdateSetting(setting);

                // Runs only on this first migration path, after the migrated values have been
                // saved.
                Helper.CleanUserIni();
            }

            if (version == null || version < new Version("1.0.0.8"))
            {
                try
                {
                    setting.ContactEntry = true;
                    setting.PaymentMeans = "SEPACreditTransfer";

                    // The save passes the lock check when the reflection loop loaded
                    // OptimisticLockField, since each successful save raises both the object's
                    // copy and the stored row. For example: loaded 2, the first save writes 3, and
                    // the next save compares 3 with 3 and writes 4.
                    UpdateSetting(setting);
                }
                catch { }
            }
            // Copies the old 'Umsatzsteuer_ID' value into UstIdNr, then deletes that key.
            if (version == null || version < new Version("1.0.0.6"))
            {
                try
                {
                    // Umsatzsteuer
                    sqlCMD = $"SELECT TOP 1 [VALUE] FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                    result = uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Umsatzsteuer_ID", setting.ID });
                    // A missing old key leaves UstIdNr null, even if the reflection loop had
                    // filled it.
                    setting.UstIdNr = result != null ? result.ToString() : null;

                    // Umsatzsteuer_ID
                    sqlCMD = $"DELETE FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                    uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Umsatzsteuer_ID", setting.ID });

                    UpdateSetting(setting);
                }
                catch { }
            }
            // Reads the old table keys, deletes them and saves, then reads the creation audit
            // columns of the parent row. Those columns exist only until AlterTable drops them, and
            // any failure here is swallowed.
            if (version == null)
            {
                try
                {
                    // InvoiceTabelle
                    sqlCMD = $"SELECT TOP 1 [VALUE] FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                    // The keys 'XRechnung' and 'XPosition' feed InvoiceTable and LineTable. This
                    // block runs after the first one, so they replace the values taken from
                    // 'Rechnung' and 'Position'.
                    result = uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "XRechnung", setting.ID });
                    setting.InvoiceTable = result != null ? result.ToString() : null;

                    // InvoiceLineTabelle
                    sqlCMD = $"SELECT TOP 1 [VALUE] FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                    result = uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "XPosition", setting.ID });
                    setting.LineTable = result != null ? result.ToString() : null;

                    // XRechnung_XRechnung
                    sqlCMD = $"DELETE FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                    uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "XRechnung", setting.ID });

                    // XRechnung_XPosition
                    sqlCMD = $"DELETE FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                    uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "XPosition", setting.ID });

                    // This first save already gives DATECREATE and CREATEDBY the current time and
                    // user through UpdateSetting's ??=. The reads below replace them with the
                    // parent row's column values, and the second save stores those.
                    UpdateSetting(setting);

                    // Reads table columns, not keys. If the query throws, the catch ends the block
                    // with the first save already done.
                    sqlCMD = $"SELECT TOP 1 [DATECREATE] FROM [{table}] WHERE [ID] = @ID";
                    result = uow.ExecuteScalar(sqlCMD, new string[] { "@ID" }, new object[] { setting.ID });
                    setting.DATECREATE = result != null ? result.ToString() : null;

                    sqlCMD = $"SELECT TOP 1 [CREATEDBY] FROM [{table}] WHERE [ID] = @ID";
                    result = uow.ExecuteScalar(sqlCMD, new string[] { "@ID" }, new object[] { setting.ID });
                    setting.CREATEDBY = result != null ? result.ToString() : null;

                    UpdateSetting(setting);
                }
                catch { }
            }

            // The object carries the running assembly's version whenever a migration saved it, and
            // otherwise the stored one.
            return setting;
        }

        /// <summary>
        /// Saves a setting. It returns OK, or, when the optimistic lock check fails, the user's
        /// answer to a Yes/No warning, in which case nothing is written. ID 0 takes the insert
        /// path; any other ID updates rows key by key.
        /// </summary>
        public DialogResult UpdateSetting(XRechnung_Setting setting)
        {
            // ??= fills creation date and user only once, so later saves keep the first values.
            // DateTime.Now gives local time in day.month.year hour:minute form.
            setting.DATECREATE ??= DateTime.Now.ToString("dd.MM.yyyy HH:mm");
            setting.CREATEDBY ??= uow.CurrentUser.Shortname;

            // Version, modification date and user are set before the lock check, so a rejected
            // save still leaves them changed on the object in memory.
            setting.Version = Assembly.GetExecutingAssembly().GetName().Version;
            setting.DATEMODIFIED = DateTime.Now.ToString("dd.MM.yyyy HH:mm");
            setting.MODIFIEDBY = uow.CurrentUser.Shortname;

            // Properties named Error and Item are left out of the stored keys. An indexer appears
            // to reflection as a property named Item, and GetValue on it without index arguments
            // throws.
            var ignored = new List<string> { "Error", "Item" };
            var properties = setting.GetType().GetProperties().Where(w => !ignored.Contains(w.Name));
            // batch numbers the parameter names of the multi-row insert: the first stored property
            // uses @MAINID0, @KEY0 and @VALUE0, the second @MAINID1 and so on.
            int batch = 0;

            if (setting.ID == 0)
            {
                List<string> valueRows = new List<string>();
                List<string> parameter = new List<string>();
                List<object> values = new List<object>();

                string sqlCMD = $"INSERT INTO [{table}] ([MAINID], [KEY], [VALUE]) VALUES";

                // Inserts the parent row and reads its new ID back with SCOPE_IDENTITY in the same
                // command, because the child rows need it as their MAINID. SCOPE_IDENTITY is
                // numeric, so it is only converted to int at the end.
                object mainId = uow.ExecuteScalar(sqlCMD + " (@MAINID, @KEY, @VALUE); SELECT SCOPE_IDENTITY();", new string[] { "@MAINID", "@KEY", "@VALUE" }, new object[] { 0, "Name", setting.Name });

                foreach (var prop in properties)
                {
                    string name = prop.Name;
                    object val = prop.GetValue(setting);
                    // Null or empty values get no row at all. Each stored property adds three
                    // parameters, so five non-empty properties give fifteen parameters and five
                    // VALUES tuples.
                    if (!string.IsNullOrEmpty(val?.ToString()))
                    {
                        parameter.Add($"@MAINID{batch}");
                        values.Add(mainId);

                        parameter.Add($"@KEY{batch}");
                        values.Add(name);

                        parameter.Add($"@VALUE{batch}");
                        values.Add(val.ToString());

                        valueRows.Add($"(@MAINID{batch}, @KEY{batch}, @VALUE{batch} )");

                        batch++;
                    }
                }

                // One INSERT with all tuples joined by commas, for example '(@MAINID0, @KEY0,
                // @VALUE0 ), (@MAINID1, @KEY1, @VALUE1 )'.
                uow.ExecuteScalar(sqlCMD + " " + string.Join(", ", valueRows), parameter.ToArray(), values.ToArray());

                // Writing the new ID back makes the object a saved one, so its next UpdateSetting
                // call takes the update path.
                setting.ID = Convert.ToInt32(mainId);
            }
            else
            {
                // setting.ID is an int, so putting it straight into the SQL text only ever adds
                // digits.
                var sqlCmd = $"SELECT TOP 1 [VALUE] FROM [{table}] WHERE [KEY] = 'OptimisticLockField' AND [MAINID] = {setting.ID}";

                // The stored counter is read straight from its child row. Convert.ToInt32 turns a
                // null result into 0, so an object whose OptimisticLockField is 0 matches a
                // setting with no counter row.
                var storedLockField = uow.ExecuteScalar(sqlCmd);

                // Example: loaded with 5 and the stored row still 5, the save proceeds and writes
                // 6. If another save wrote 6 in the meantime, 5 no longer matches and the warning
                // below is shown instead.
                if (setting.OptimisticLockField == Convert.ToInt32(storedLockField))
                {
                    // Raised before the loop so that the new count is among the values written.
                    setting.OptimisticLockField++;

                    List<string> parameter = new List<string>();
                    List<object> values = new List<object>();

                    // Every property, empty ones included, gets its own UPDATE. An empty value is
                    // written as NULL, so an existing row is cleared rather than deleted.
                    foreach (var prop in properties)
                    {
                        string name = prop.Name;
                        object val = prop.GetValue(setting);

                        // The two lists are refilled for each property and cleared at the end of
                        // the pass, so each statement sees exactly one @VALUE, @KEY and @MAINID.
                        parameter.Add($"@VALUE");
                        if (string.IsNullOrEmpty(val?.ToString())) val = DBNull.Value;
                        else val = val.ToString();
                        values.Add(val);

                        parameter.Add($"@KEY");
                        values.Add(name);

                        parameter.Add($"@MAINID");
                        values.Add(setting.ID);

                        var rowsAffected = uow.ExecuteNonQuery($"UPDATE [{table}] SET [VALUE] = @VALUE WHERE [KEY] = @KEY AND [MAINID] = @MAINID", parameter.ToArray(), values.ToArray());
                        // No row updated means this setting has no such key yet, and it is
                        // inserted with the same parameters only when it has a value. For an empty
                        // value val is DBNull.Value, whose ToString is empty, so nothing is
                        // inserted.
                        if (rowsAffected == 0 && !string.IsNullOrEmpty(val?.ToString()))
                        {
                            string sqlCMD = $"INSERT INTO [{table}] ([MAINID], [KEY], [VALUE]) VALUES ";
                            uow.ExecuteNonQuery(sqlCMD + "(@MAINID, @KEY, @VALUE)", parameter.ToArray(), values.ToArray());
                        }

                        parameter.Clear();
                        values.Clear();
                    }
                }
                else
                {
                    // The warning names whoever saved last, taken from the MODIFIEDBY child row,
                    // and asks whether the user's changes should be discarded.
                    var sqlCMD = $"SELECT TOP 1 [VALUE] FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                    object ergebnis = uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "MODIFIEDBY", setting.ID });
                    string meldung = $"Dieser Datensatz wurde seit Beginn der Bearbeitung von '{ergebnis}' geändert und konnte daher nicht in die Datenbank zurückgeschrieben werden." + Environment.NewLine + "Ihre Änderungen müssen verworfen werden, damit Sie den Datensatz verlassen können." + Environment.NewLine + Environment.NewLine + "Sollen Ihre Änderungen jetzt verworfen werden?";

                    // Returns Yes or No from the dialog; the caller decides what happens to the
                    // pending changes.
                    return MessageBoxHandler.WarningShowYesNo(meldung, "E-Rechnung");
                }
            }

            return DialogResult.OK;
        }

        /// <summary>
        /// Deletes the parent row by ID and its children by MAINID in one statement. With ID 0 the
        /// MAINID test matches every parent row, since parents carry MAINID 0, so only saved
        /// settings should be passed.
        /// </summary>
        public void DeleteSetting(XRechnung_Setting setting)
        {
            var sqlCMD = $"DELETE FROM [{table}] WHERE [ID] = @ID OR [MAINID] = @ID";
            uow.ExecuteScalar(sqlCMD, new string[] { "@ID" }, new object[] { setting.ID });
        }

        #region Helper

        /// <summary>
        /// Makes sure a contact type with short name 'ER' and display name 'E-Rechnung' exists in
        /// the user database and carries the icon below. It uses the user-database unit of work,
        /// not the field.
        /// </summary>
        public void CreateContactType()
        {
            var commandViewModel = Cobra.Common.CobraMain.Container.ResolveType<Cobra.Common.Commands.Interfaces.ICommandViewModel>();

            var shortName = "ER";
            var displayName = "E-Rechnung";

            // The icon bytes are kept as a hexadecimal literal and written into the SQL text as
            // they are, not passed as a parameter.
            var icon = "0x28000000100000001000000001002000000000000004000000000000000000000000000000000000FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000B8824D00B8824D00B8824D00B8824D00B8824D00FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000B8824D00B8824D00B8824D00B8824D00B8824D00B8824D00B8824D00B8824D00FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000B8824D00B8824D00B8824D00B8824D00B8824D00B8824D00B8824D00B8824D00FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000B8824D00B8824D00B8824D00B8824D00FFFF0000FFFF0000FFFF0000FFFF0000B8824D00FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000B8824D00B8824D00B8824D00FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000B8824D00B8824D00B8824D00B8824D00B8824D00B8824D00B8824D00B8824D00B8824D00B8824D00B8824D00FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000B8824D00B8824D00B8824D00B8824D00B8824D00B8824D00B8824D00B8824D00B8824D00B8824D00B8824D00B8824D00FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000B8824D00B8824D00FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000B8824D00B8824D00B8824D00B8824D00B8824D00B8824D00B8824D00B8824D00B8824D00B8824D00B8824D00FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000B8824D00B8824D00B8824D00B8824D00B8824D00B8824D00B8824D00B8824D00B8824D00B8824D00B8824D00FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000B8824D00B8824D00B8824D00FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000B8824D00B8824D00B8824D00FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000B8824D00B8824D00B8824D00B8824D00FFFF0000FFFF0000FFFF0000FFFF0000B8824D00FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000B8824D00B8824D00B8824D00B8824D00B8824D00B8824D00B8824D00B8824D00FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000B8824D00B8824D00B8824D00B8824D00B8824D00B8824D00B8824D00FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000B8824D00B8824D00B8824D00B8824D00B8824D00FFFF0000FFFF0000";

            try
            {
                Cobra.Common.UnitOfWorkManagement.CobraUnitOfWork uow = Cobra.Common.CobraMain.UnitOfWorkProvider.UnitOfWorkUserDB;
                string sql = "SELECT COUNT(*) FROM [ContactTypes] WHERE [DisplayName] = @DisplayName OR [ShortName] = @ShortName";
                // Counts rows matching either name, so a type that exists under only one of them
                // also counts as present.
                var count = (int)uow.ExecuteScalar(sql, new string[] { "@DisplayName", "@ShortName" }, new string[] { displayName, shortName });

                if (count == 0)
                {
                    sql = "INSERT INTO [ContactTypes] " +
                        "([DisplayName] " +
                        ",[ShortName] " +
                        ",[IconImage] " +
                        ",[IsSystem] " +
                        ",[IsEnable]) " +
                        $"VALUES (@DisplayName, @ShortName, {icon}, @IsSystem, @IsEnable)";
                    try
                    {
                        // IsSystem 0 and IsEnable 1 go in as parameters. A failed insert is only
                        // logged, and the outer catch is not reached.
                        uow.ExecuteScalar(sql, new string[] { "@DisplayName", "@ShortName", "@IsSystem", "@IsEnable" }, new object[] { displayName, shortName, 0, 1 });
                    }
                    catch (Exception ex)
                    {
                        LoggerHandler.Exception("INSERT [ContactTypes]", ex);
                    }
                }
                else
                {
                    // Update #64984
                    sql = $"UPDATE [ContactTypes] SET [IconImage] = {icon} WHERE [DisplayName] = @DisplayName";
                    try
                    {
                        // The update is filtered by display name only, so when just the short name
                        // matched the count above, no row changes.
                        uow.ExecuteScalar(sql, new string[] { "@DisplayName" }, new object[] { displayName });
                    }
                    catch (Exception ex)
                    {
                        LoggerHandler.Exception("UPDATE [ContactTypes]", ex);
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures of the count query, or of getting the unit of work, end up here and are
                // only logged.
                LoggerHandler.Exception(nameof(CreateContactType), ex);
            }
        }

        /// <summary>
        /// Saves a system-scope filter for the given table whose criteria select the given IDs,
        /// reusing a filter with the same name and table when one exists. Example: ids 5 and 9 give
        /// the criteria '[ID] in (5, 9)'. An empty list does nothing.
        /// </summary>
        public static void InsertFilter(List<int> ids, string table, string name = "Letzte Serienrechnung")
        {
            if (ids.Any())
            {
                // The IDs are ints, so the joined text holds only digits, commas and spaces for
                // the parser.
                CriteriaOperator op = CriteriaOperator.Parse($"[ID] in ({string.Join(", ", ids)})");
                Cobra.Common.UnitOfWorkManagement.CobraUnitOfWork uow = CobraMain.UnitOfWorkProvider.DefaultUnitOfWork;
                // Looked up by logical name. With no match tableInfo is null, and the filter is
                // then bound to no table.
                TableInfo tableInfo = uow.Query<TableInfo>().FirstOrDefault(f => f.LogicalName == table);
                Filter filter = uow.Query<Filter>().FirstOrDefault(w => w.Name == name && w.Table == tableInfo && w.Scope == "SYSTEM");
                // ??= creates a new filter only when the lookup found none, so repeated calls
                // overwrite one filter instead of adding copies.
                filter ??= new Filter(uow);
                filter.Name = name;
                filter.Table = tableInfo;
                filter.Scope = "SYSTEM";
                filter.FilterCriteria = op.LegacyToString();
                filter.Save();
                // CommitChanges commits the shared default unit of work, so any other pending
                // changes in it are saved along with the filter.
                uow.CommitChanges();
            }
        }

        /// <summary>
        /// True when at least one DMS keyword definition points at the field docRef of the table
        /// named table. The nested TOP 1 subqueries resolve the table ID and then the field ID. If
        /// either name is unknown the subquery yields NULL, the comparison matches nothing and the
        /// count is 0. Null arguments are sent as empty strings.
        /// </summary>
        internal static bool CheckDMSKeywords(string table, string docRef)
        {
            Cobra.Common.UnitOfWorkManagement.CobraUnitOfWork uow = CobraMain.UnitOfWorkProvider.DefaultUnitOfWork;
            string qryCMD = "SELECT COUNT([ID]) FROM [DMS_KEYWORDS_DEF] WHERE [DocumentFieldInfo] = (SELECT TOP 1 [ID] FROM [AP_FIELDINFOS] WHERE [LOGICAL_NAME] = @DocRef AND [TABLE_ID] = (SELECT TOP 1 [ID] FROM [AP_TABLES] WHERE [LOGICAL_NAME] = @Table)) ";
            if ((int)uow.ExecuteScalar(qryCMD, new string[] { "@DocRef", "@Table" }, new object[] { docRef ?? string.Empty, table ?? string.Empty }) == 0) return false;
            else return true;
        }

        /// <summary>
        /// Returns a column's SQL data type name, such as 'nvarchar' or 'int', from
        /// INFORMATION_SCHEMA. The lookup does not filter by schema, and a null result comes back
        /// as null.
        /// </summary>
        internal static string GetDataTyp(string table, string fieldName)
        {
            Cobra.Common.UnitOfWorkManagement.CobraUnitOfWork uow = CobraMain.UnitOfWorkProvider.DefaultUnitOfWork;
            string sqlCMD = "SELECT DATA_TYPE FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = @Table AND COLUMN_NAME = @Column";
            var result = uow.ExecuteScalar(sqlCMD, new string[] { "@Table", "@Column" }, new string[] { table, fieldName });
            return result != null ? result.ToString() : null;
        }

        /// <summary>
        /// Asks the server for its edition. It is declared as object but returns a string or null.
        /// </summary>
        public static object GetServerEdition()
        {
            Cobra.Common.UnitOfWorkManagement.CobraUnitOfWork uow = CobraMain.UnitOfWorkProvider.DefaultUnitOfWork;
            string sqlCMD = "SELECT SERVERPROPERTY('Edition')";
            var result = uow.ExecuteScalar(sqlCMD);
            return result != null ? result.ToString() : null;
        }

        /// <summary>
        /// Works like GetServerEdition, but returns the server's product version text.
        /// </summary>
        public static object GetServerVersion()
        {
            Cobra.Common.UnitOfWorkManagement.CobraUnitOfWork uow = CobraMain.UnitOfWorkProvider.DefaultUnitOfWork;
            string sqlCMD = "SELECT SERVERPROPERTY('ProductVersion')";
            var result = uow.ExecuteScalar(sqlCMD);
            return result != null ? result.ToString() : null;
        }

        #endregion
    }
}
