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
    public class SqlService
    {
        internal static readonly string table = "XRechnung_Setting";
        private readonly Cobra.Common.UnitOfWorkManagement.CobraUnitOfWork uow;

        public SqlService()
        {
            this.uow = CobraMain.UnitOfWorkProvider.DefaultUnitOfWork;
        }

        /// <summary>
        /// Makes sure the settings table exists. A missing table is created. An existing one has
        /// its old audit columns dropped.
        /// </summary>
        public void SettingsTable()
        {
            if (!SettingsTableExists()) CreateSetting(); else AlterTable();
        }

        /// <summary>
        /// Errors are swallowed on purpose. Once the columns are gone, every later start fails here
        /// without being noticed.
        /// </summary>
        private void AlterTable()
        {
            try
            {
                Cobra.Common.UnitOfWorkManagement.CobraUnitOfWork uow = CobraMain.UnitOfWorkProvider.DefaultUnitOfWork;
                string sqlCmd = $"ALTER TABLE [dbo].[{table}] DROP COLUMN [DATECREATE], [CREATEDBY], [DATEMODIFIED], [MODIFIEDBY]";
                uow.ExecuteNonQuery(sqlCmd);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Builds the key/value layout. A parent row has MAINID 0; a child row has MAINID set to
        /// the parent's ID. Failures are logged, shown to the user, and reported as false.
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
        /// True only if exactly one table with this name is found.
        /// </summary>
        private bool SettingsTableExists()
        {
            var sqlCmd = "SELECT COUNT(*) FROM sys.tables WHERE name like @TABLE";
            LoggerHandler.Debug(sqlCmd);
            return (int)uow.ExecuteScalar(sqlCmd, new string[] { "@TABLE" }, new object[] { table }) == 1;
        }

        /// <summary>
        /// Lists the saved settings, one per parent 'Name' row, sorted by name. The Value holds the
        /// ID as text. When BillTable is given, only settings whose 'InvoiceTable' child row equals
        /// it are listed.
        /// </summary>
        public List<ComboBoxItem> GetFormate(string BillTable = "")
        {
            List<ComboBoxItem> l1 = new List<ComboBoxItem>();

            string sqlCMD = $"SELECT [ID], [VALUE] FROM [{table}] WHERE [KEY] = 'Name' AND [MAINID] = 0 ORDER BY [VALUE]";
            if (!string.IsNullOrEmpty(BillTable))
            {
                // BillTable is written into the SQL text directly. Single quotes are doubled so
                // that the value stays a string literal.
                sqlCMD = $"SELECT [P].[ID], [P].[VALUE] FROM [{table}] AS [P] JOIN [{table}] AS [C] ON [P].[ID] = [C].[MAINID] " +
                    $"WHERE [P].[KEY] = 'Name' AND [P].[MAINID] = 0 AND [C].[KEY] = 'InvoiceTable' AND [C].[Value] = '{BillTable.Replace("'", "''")}' " +
                    $"ORDER BY [P].[VALUE]";
            }

            using var sqlDR = uow.ExecuteReader(sqlCMD);

            while (sqlDR.Read())
            {
                // A database NULL in the name column is shown as an empty string.
                l1.Add(new ComboBoxItem { Display = sqlDR[1]?.ToString() ?? "", Value = sqlDR[0]?.ToString() });
            }

            return l1;
        }

        /// <summary>
        /// Loads one setting by the ID of its 'Name' row and upgrades older stored layouts on the
        /// way. A null id or "0" gives ID 0 and the method returns null. A non-numeric id makes
        /// Convert.ToInt32 throw a FormatException.
        /// </summary>
        public XRechnung_Setting GetSetting(string id)
        {
            XRechnung_Setting obj = new XRechnung_Setting { ID = Convert.ToInt32(id) };

            if (obj.ID == 0) return null;

            System.Type objType = obj.GetType();
            PropertyInfo[] properties = objType.GetProperties();

            string sqlCMD = $"SELECT TOP 1 [VALUE] FROM [{table}] WHERE [ID] = @ID";
            // The parent row's own VALUE is the setting's name. Each of the other properties is a
            // child row whose MAINID is this ID and whose KEY is the property name.
            object result = uow.ExecuteScalar(sqlCMD, new string[] { "@ID" }, new object[] { obj.ID });
            obj.Name = result != null ? result.ToString() : null;

            foreach (var prop in properties)
            {
                string name = prop.Name;
                sqlCMD = $"SELECT TOP 1 [VALUE] FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                result = uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { name, obj.ID });

                // A missing child row leaves the property at its default value. Only string, int,
                // bool and Version properties are filled; properties of any other type are never
                // read here.
                if (result != null)
                {
                    if (prop.PropertyType == typeof(string)) prop.SetValue(obj, result != null ? result.ToString() : null);
                    else if (prop.PropertyType == typeof(int)) prop.SetValue(obj, Convert.ToInt32(result != null ? result.ToString() : null));
                    else if (prop.PropertyType == typeof(bool)) prop.SetValue(obj, Convert.ToBoolean(result != null ? result.ToString() : null));
                    else if (prop.PropertyType == typeof(Version)) prop.SetValue(obj, Version.Parse(result != null ? result.ToString() : null));
                }
            }

            // The stored version: UpdateSetting below stamps obj.Version with the running
            // assembly's version, so the checks compare against this one.
            Version version = obj.Version;

            // A null Version counts as lower than any Version, so a setting that has no Version
            // row also goes through this block. It copies values from the old keys into the new
            // properties, deletes the old keys, and then saves the setting.
            if(version == null || version < new Version(1, 1, 1, 0))
            {
                // Filter
                sqlCMD = $"SELECT TOP 1 [VALUE] FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                result = uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "FilterRechnung", obj.ID });
                obj.Filter = result != null ? result.ToString() : null;

                // Rechnungsart
                sqlCMD = $"SELECT TOP 1 [VALUE] FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                result = uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "KArt", obj.ID });
                obj.Art = result != null ? result.ToString() : null;

                // RechnungGrupp
                sqlCMD = $"SELECT TOP 1 [VALUE] FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                result = uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "KGruppe", obj.ID });
                obj.Group = result != null ? result.ToString() : null;

                // RechnungDarstellung
                sqlCMD = $"SELECT TOP 1 [VALUE] FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                result = uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "KBemerkung", obj.ID });
                obj.Notes = result != null ? result.ToString() : null;




                // deleta alter XML Key
                sqlCMD = $"DELETE FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "FilterRechnung", obj.ID });

                // RechnungsartKTyp
                sqlCMD = $"DELETE FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "KArt", obj.ID });

                // RechnungGruppKTyp
                sqlCMD = $"DELETE FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "KGruppe", obj.ID });

                // BEarbeiten
                sqlCMD = $"DELETE FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "KBemerkung", obj.ID });





                // Abrechnungszeitraum
                sqlCMD = $"SELECT TOP 1 [VALUE] FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                result = uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Abrechnungszeitraum", obj.ID });
                // If the key is missing, Convert.ToBoolean(null) gives false, so BillingPeriod
                // ends up false rather than failing.
                obj.BillingPeriod = Convert.ToBoolean(result != null ? result.ToString() : null);

                // Lieferdatum
                sqlCMD = $"SELECT TOP 1 [VALUE] FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                result = uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Lieferdatum", obj.ID });
                obj.DeliveryDate = result != null ? result.ToString() : null;

                // Rechnungsnummer
                sqlCMD = $"SELECT TOP 1 [VALUE] FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                result = uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Rechnungsnummer", obj.ID });
                obj.InvoiceNo = result != null ? result.ToString() : null;

                // Rechnungsdatum
                sqlCMD = $"SELECT TOP 1 [VALUE] FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                result = uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Rechnungsdatum", obj.ID });
                obj.InvoiceDate = result != null ? result.ToString() : null;

                // Von
                sqlCMD = $"SELECT TOP 1 [VALUE] FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                result = uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Von", obj.ID });
                obj.Start = result != null ? result.ToString() : null;

                // Bis
                sqlCMD = $"SELECT TOP 1 [VALUE] FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                result = uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Bis", obj.ID });
                obj.End = result != null ? result.ToString() : null;

                // Fälligkeitsdatum
                sqlCMD = $"SELECT TOP 1 [VALUE] FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                result = uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Fälligkeitsdatum", obj.ID });
                obj.DueDate = result != null ? result.ToString() : null;

                // Bestellnummer
                sqlCMD = $"SELECT TOP 1 [VALUE] FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                result = uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Bestellnummer", obj.ID });
                obj.OrderNo = result != null ? result.ToString() : null;

                // Bemerkung
                sqlCMD = $"SELECT TOP 1 [VALUE] FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                result = uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Bemerkung", obj.ID });
                obj.Note = result != null ? result.ToString() : null;

                // Rechnung
                sqlCMD = $"SELECT TOP 1 [VALUE] FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                result = uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Rechnung", obj.ID });
                obj.InvoiceTable = result != null ? result.ToString() : null;

                // Dokumentdatum
                sqlCMD = $"SELECT TOP 1 [VALUE] FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                result = uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Dokumentdatum", obj.ID });
                obj.DocDate = result != null ? result.ToString() : null;

                // XRechnung_FK
                sqlCMD = $"SELECT TOP 1 [VALUE] FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                result = uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "XRechnung_FK", obj.ID });
                obj.Buyer = result != null ? result.ToString() : null;

                // Rechnungsempfänger
                sqlCMD = $"SELECT TOP 1 [VALUE] FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                result = uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Rechnungsempfänger", obj.ID });
                obj.Invoicee = result != null ? result.ToString() : null;






                // delete alte XML keys
                // Abrechnungszeitraum
                sqlCMD = $"DELETE FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Abrechnungszeitraum", obj.ID });

                // Lieferdatum
                sqlCMD = $"DELETE FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Lieferdatum", obj.ID });

                // Rechnungsnummer
                sqlCMD = $"DELETE FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Rechnungsnummer", obj.ID });

                // Rechnungsdatum
                sqlCMD = $"DELETE FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Rechnungsdatum", obj.ID });

                // Von
                sqlCMD = $"DELETE FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Von", obj.ID });

                // Bis
                sqlCMD = $"DELETE FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Bis", obj.ID });

                // Fälligkeitsdatum
                sqlCMD = $"DELETE FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Fälligkeitsdatum", obj.ID });

                // Bestellnummer
                sqlCMD = $"DELETE FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Bestellnummer", obj.ID });

                // Bemerkung
                sqlCMD = $"DELETE FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Bemerkung", obj.ID });

                // Rechnung
                sqlCMD = $"DELETE FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Rechnung", obj.ID });

                // Dokumentdatum
                sqlCMD = $"DELETE FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Dokumentdatum", obj.ID });

                // XRechnung_FK
                sqlCMD = $"DELETE FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "XRechnung_FK", obj.ID });

                // Rechnungsempfänger
                sqlCMD = $"DELETE FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Rechnungsempfänger", obj.ID });






                // Position
                sqlCMD = $"SELECT TOP 1 [VALUE] FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                result = uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Position", obj.ID });
                obj.LineTable = result != null ? result.ToString() : null;

                // OrderBy
                sqlCMD = $"SELECT TOP 1 [VALUE] FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                result = uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "OrderBy", obj.ID });
                obj.LineOrderBy = result != null ? result.ToString() : null;

                // Sorting
                sqlCMD = $"SELECT TOP 1 [VALUE] FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                result = uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Sorting", obj.ID });
                obj.LineSorting = result != null ? result.ToString() : null;

                // XPosition_FK
                sqlCMD = $"SELECT TOP 1 [VALUE] FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                result = uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "XPosition_FK", obj.ID });
                obj.LineFK = result != null ? result.ToString() : null;

                // Menge
                sqlCMD = $"SELECT TOP 1 [VALUE] FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                result = uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Menge", obj.ID });
                obj.LineQuantity = result != null ? result.ToString() : null;

                // Bezeichnung
                sqlCMD = $"SELECT TOP 1 [VALUE] FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                result = uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Bezeichnung", obj.ID });
                obj.LineName = result != null ? result.ToString() : null;

                // Einzelpreis_NETTO
                sqlCMD = $"SELECT TOP 1 [VALUE] FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                result = uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Einzelpreis_NETTO", obj.ID });
                obj.LineUnitPrice = result != null ? result.ToString() : null;

                // Artikel_Nr
                sqlCMD = $"SELECT TOP 1 [VALUE] FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                result = uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Artikel_Nr", obj.ID });
                obj.LineItemNo = result != null ? result.ToString() : null;

                // Detailbeschreibung
                sqlCMD = $"SELECT TOP 1 [VALUE] FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                result = uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Detailbeschreibung", obj.ID });
                obj.LineComment = result != null ? result.ToString() : null;

                // USt
                sqlCMD = $"SELECT TOP 1 [VALUE] FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                result = uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "USt", obj.ID });
                obj.LineTaxPercent = result != null ? result.ToString() : null;

                // Nachlassprozent
                sqlCMD = $"SELECT TOP 1 [VALUE] FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                result = uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Nachlassprozent", obj.ID });
                obj.LineChargePercentage = result != null ? result.ToString() : null;

                // Nachlassbetrag
                sqlCMD = $"SELECT TOP 1 [VALUE] FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                result = uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Nachlassbetrag", obj.ID });
                obj.LineChargeAmount = result != null ? result.ToString() : null;

                // Nachlassgrund
                sqlCMD = $"SELECT TOP 1 [VALUE] FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                result = uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Nachlassgrund", obj.ID });
                obj.LineChargeReason = result != null ? result.ToString() : null;







                // Delete alte XML Keys
                // Position
                sqlCMD = $"DELETE FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Position", obj.ID });

                // OrderBy
                sqlCMD = $"DELETE FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "OrderBy", obj.ID });

                // Sorting
                sqlCMD = $"DELETE FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Sorting", obj.ID });

                // XPosition_FK
                sqlCMD = $"DELETE FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "XPosition_FK", obj.ID });

                // Menge
                sqlCMD = $"DELETE FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Menge", obj.ID });

                // Bezeichnung
                sqlCMD = $"DELETE FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Bezeichnung", obj.ID });

                // Einzelpreis_NETTO
                sqlCMD = $"DELETE FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Einzelpreis_NETTO", obj.ID });

                // Artikel_Nr
                sqlCMD = $"DELETE FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Artikel_Nr", obj.ID });

                // Detailbeschreibung
                sqlCMD = $"DELETE FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Detailbeschreibung", obj.ID });

                // USt
                sqlCMD = $"DELETE FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "USt", obj.ID });

                // Nachlassprozent
                sqlCMD = $"DELETE FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Nachlassprozent", obj.ID });

                // Nachlassbetrag
                sqlCMD = $"DELETE FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Nachlassbetrag", obj.ID });

                // Nachlassgrund
                sqlCMD = $"DELETE FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Nachlassgrund", obj.ID });







                // Zahlungsart
                sqlCMD = $"SELECT TOP 1 [VALUE] FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                result = uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Zahlungsart", obj.ID });
                obj.PaymentMeans = result != null ? result.ToString() : null;

                // Währung
                sqlCMD = $"SELECT TOP 1 [VALUE] FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                result = uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Währung", obj.ID });
                obj.Currency = result != null ? result.ToString() : null;

                // Kontoinhaber
                sqlCMD = $"SELECT TOP 1 [VALUE] FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                result = uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Kontoinhaber", obj.ID });
                obj.AccountHolder = result != null ? result.ToString() : null;

                // Verwendungszweck
                sqlCMD = $"SELECT TOP 1 [VALUE] FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                result = uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Verwendungszweck", obj.ID });
                obj.PaymentReference = result != null ? result.ToString() : null;

                // Zahlungsbedingungen
                sqlCMD = $"SELECT TOP 1 [VALUE] FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                result = uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Zahlungsbedingungen", obj.ID });
                obj.PaymentTerms = result != null ? result.ToString() : null;

                // Vorauszahlung
                sqlCMD = $"SELECT TOP 1 [VALUE] FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                result = uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Vorauszahlung", obj.ID });
                obj.PrepaidAmount = result != null ? result.ToString() : null;

                // Charge
                sqlCMD = $"SELECT TOP 1 [VALUE] FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                result = uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Charge", obj.ID });
                obj.ChargeTable = result != null ? result.ToString() : null;

                // Charge_FK
                sqlCMD = $"SELECT TOP 1 [VALUE] FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                result = uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Charge_FK", obj.ID });
                obj.ChargeFK = result != null ? result.ToString() : null;









                // Delete alte XML Keys

                // Zahlungsart
                sqlCMD = $"DELETE FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Zahlungsart", obj.ID });

                // Währung
                sqlCMD = $"DELETE FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Währung", obj.ID });

                // Kontoinhaber
                sqlCMD = $"DELETE FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Kontoinhaber", obj.ID });

                // Verwendungszweck
                sqlCMD = $"DELETE FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Verwendungszweck", obj.ID });

                // Zahlungsbedingungen
                sqlCMD = $"DELETE FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Zahlungsbedingungen", obj.ID });

                // Vorauszahlung
                sqlCMD = $"DELETE FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Vorauszahlung", obj.ID });

                // Charge
                sqlCMD = $"DELETE FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Charge", obj.ID });

                // Charge_FK
                sqlCMD = $"DELETE FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Charge_FK", obj.ID });








                // Projektkennung
                sqlCMD = $"SELECT TOP 1 [VALUE] FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                result = uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Projektkennung", obj.ID });
                obj.SpecifiedProcuringProject = result != null ? result.ToString() : null;

                // Vertragsnummer
                sqlCMD = $"SELECT TOP 1 [VALUE] FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                result = uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Vertragsnummer", obj.ID });
                obj.ContractReferencedDocument = result != null ? result.ToString() : null;








                // delete alte XML keys
                // Projektkennung
                sqlCMD = $"DELETE FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Projektkennung", obj.ID });

                // Vertragsnummer
                sqlCMD = $"DELETE FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Vertragsnummer", obj.ID });











                // UpdateSetting stamps Version with the running assembly's version. The checks
                // below compare against the stored one, kept in version.
                UpdateSetting(obj);

                Helper.CleanUserIni();
            }

            if (version == null || version < new Version("1.0.0.8"))
            {
                try
                {
                    obj.ContactEntry = true;
                    obj.PaymentMeans = "SEPACreditTransfer";

                    UpdateSetting(obj);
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
                    result = uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Umsatzsteuer_ID", obj.ID });
                    obj.UstIdNr = result != null ? result.ToString() : null;

                    // Umsatzsteuer_ID
                    sqlCMD = $"DELETE FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                    uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "Umsatzsteuer_ID", obj.ID });

                    UpdateSetting(obj);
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
                    result = uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "XRechnung", obj.ID });
                    obj.InvoiceTable = result != null ? result.ToString() : null;

                    // InvoiceLineTabelle
                    sqlCMD = $"SELECT TOP 1 [VALUE] FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                    result = uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "XPosition", obj.ID });
                    obj.LineTable = result != null ? result.ToString() : null;

                    // XRechnung_XRechnung
                    sqlCMD = $"DELETE FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                    uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "XRechnung", obj.ID });

                    // XRechnung_XPosition
                    sqlCMD = $"DELETE FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                    uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "XPosition", obj.ID });

                    UpdateSetting(obj);

                    sqlCMD = $"SELECT TOP 1 [DATECREATE] FROM [{table}] WHERE [ID] = @ID";
                    result = uow.ExecuteScalar(sqlCMD, new string[] { "@ID" }, new object[] { obj.ID });
                    obj.DATECREATE = result != null ? result.ToString() : null;

                    sqlCMD = $"SELECT TOP 1 [CREATEDBY] FROM [{table}] WHERE [ID] = @ID";
                    result = uow.ExecuteScalar(sqlCMD, new string[] { "@ID" }, new object[] { obj.ID });
                    obj.CREATEDBY = result != null ? result.ToString() : null;

                    UpdateSetting(obj);
                }
                catch { }
            }

            return obj;
        }

        /// <summary>
        /// Saves a setting as key/value rows. It returns OK on success, or the user's Yes/No answer
        /// when a concurrent edit is detected.
        /// </summary>
        public DialogResult UpdateSetting(XRechnung_Setting obj)
        {
            // The creation stamp is set only once. Later saves keep the values that were loaded.
            // Dates are stored as text in the form "dd.MM.yyyy HH:mm".
            obj.DATECREATE ??= DateTime.Now.ToString("dd.MM.yyyy HH:mm");
            obj.CREATEDBY ??= uow.CurrentUser.Shortname;

            obj.Version = Assembly.GetExecutingAssembly().GetName().Version;
            obj.DATEMODIFIED = DateTime.Now.ToString("dd.MM.yyyy HH:mm");
            obj.MODIFIEDBY = uow.CurrentUser.Shortname;

            System.Type objType = obj.GetType();
            // 'Item' is how an indexer shows up in reflection. Reading it with GetValue and no
            // index arguments would throw. 'Error' is excluded as well, so it is never stored.
            var ignor = new List<string> { "Error", "Item" };
            var properties = objType.GetProperties().Where(w => !ignor.Contains(w.Name));
            int batch = 0;

            // ID 0 means the setting has not been stored yet.
            if (obj.ID == 0)
            {
                List<string> strings = new List<string>();
                List<string> parameter = new List<string>();
                List<object> values = new List<object>();

                string sqlCMD = $"INSERT INTO [{table}] ([MAINID], [KEY], [VALUE]) VALUES";

                // The parent 'Name' row has to be inserted first, because SCOPE_IDENTITY gives the
                // ID that every child row uses as its MAINID.
                object bob = uow.ExecuteScalar(sqlCMD + " (@MAINID, @KEY, @VALUE); SELECT SCOPE_IDENTITY();", new string[] { "@MAINID", "@KEY", "@VALUE" }, new object[] { 0, "Name", obj.Name });

                foreach (var prop in properties)
                {
                    string name = prop.Name;
                    object val = prop.GetValue(obj);
                    // Null and empty values get no row. GetSetting then leaves those properties at
                    // their defaults.
                    if (!string.IsNullOrEmpty(val?.ToString()))
                    {
                        // Each row gets its own numbered parameters, so all child rows go out in
                        // one multi-row INSERT. For example, two values give "(@MAINID0, @KEY0,
                        // @VALUE0 ), (@MAINID1, @KEY1, @VALUE1 )".
                        parameter.Add($"@MAINID{batch}");
                        values.Add(bob);

                        parameter.Add($"@KEY{batch}");
                        values.Add(name);

                        parameter.Add($"@VALUE{batch}");
                        values.Add(val.ToString());

                        strings.Add($"(@MAINID{batch}, @KEY{batch}, @VALUE{batch} )");

                        batch++;
                    }
                }

                uow.ExecuteScalar(sqlCMD + " " + string.Join(", ", strings), parameter.ToArray(), values.ToArray());

                // The ID is set only after the children are written. Until then the object still
                // takes the insert path.
                obj.ID = Convert.ToInt32(bob);
            }
            else
            {
                // obj.ID is an int, so putting it straight into the SQL text only ever adds
                // digits.
                var sqlCmd = $"SELECT TOP 1 [VALUE] FROM [{table}] WHERE [KEY] = 'OptimisticLockField' AND [MAINID] = {obj.ID}";

                var objects = uow.ExecuteScalar(sqlCmd);

                // Optimistic lock check. The stored counter must still equal the one that was
                // loaded. A missing lock row converts to 0, which matches a new object's 0.
                if (obj.OptimisticLockField == Convert.ToInt32(objects))
                {
                    // The counter is raised before the loop, so the loop writes the new value
                    // together with the other properties.
                    obj.OptimisticLockField++;

                    List<string> parameter = new List<string>();
                    List<object> values = new List<object>();

                    foreach (var prop in properties)
                    {
                        string name = prop.Name;
                        object val = prop.GetValue(obj);

                        parameter.Add($"@VALUE");
                        // An empty value is stored as NULL instead of deleting the row.
                        if (string.IsNullOrEmpty(val?.ToString())) val = DBNull.Value;
                        else val = val.ToString();
                        values.Add(val);

                        parameter.Add($"@KEY");
                        values.Add(name);

                        parameter.Add($"@MAINID");
                        values.Add(obj.ID);

                        var result = uow.ExecuteNonQuery($"UPDATE [{table}] SET [VALUE] = @VALUE WHERE [KEY] = @KEY AND [MAINID] = @MAINID", parameter.ToArray(), values.ToArray());
                        // An UPDATE that touched no row means the key did not exist yet. It is
                        // inserted only when there is a value, so empty properties never create
                        // rows.
                        if (result == 0 && !string.IsNullOrEmpty(val?.ToString()))
                        {
                            string sqlCMD = $"INSERT INTO [{table}] ([MAINID], [KEY], [VALUE]) VALUES ";
                            uow.ExecuteNonQuery(sqlCMD + "(@MAINID, @KEY, @VALUE)", parameter.ToArray(), values.ToArray());
                        }

                        // The same three parameter names are used again for every property, so the
                        // lists must be emptied each time round.
                        parameter.Clear();
                        values.Clear();
                    }
                }
                else
                {
                    // Looks up who saved last, so the user can be told whose change won.
                    var sqlCMD = $"SELECT TOP 1 [VALUE] FROM [{table}] WHERE [KEY] = @KEY AND [MAINID] = @MAINID";
                    object ergebnis = uow.ExecuteScalar(sqlCMD, new string[] { "@KEY", "@MAINID" }, new object[] { "MODIFIEDBY", obj.ID });
                    string meldung = $"Dieser Datensatz wurde seit Beginn der Bearbeitung von '{ergebnis}' geändert und konnte daher nicht in die Datenbank zurückgeschrieben werden." + Environment.NewLine + "Ihre Änderungen müssen verworfen werden, damit Sie den Datensatz verlassen können." + Environment.NewLine + Environment.NewLine + "Sollen Ihre Änderungen jetzt verworfen werden?";

                    return MessageBoxHandler.WarningShowYesNo(meldung, "E-Rechnung");
                }
            }

            return DialogResult.OK;
        }

        /// <summary>
        /// Removes the parent row and all its child rows in one statement.
        /// </summary>
        public void DeleteSetting(XRechnung_Setting obj)
        {
            var sqlCMD = $"DELETE FROM [{table}] WHERE [ID] = @ID OR [MAINID] = @ID";
            uow.ExecuteScalar(sqlCMD, new string[] { "@ID" }, new object[] { obj.ID });
        }

        #region Helper

        /// <summary>
        /// Registers the e-invoice contact type in the user database. If a type with the same
        /// display name or short name already exists, only its icon is refreshed. Errors are logged
        /// and not passed on.
        /// </summary>
        public void CreateContactType()
        {
            var commandViewModel = Cobra.Common.CobraMain.Container.ResolveType<Cobra.Common.Commands.Interfaces.ICommandViewModel>();

            var shortName = "ER";
            var displayName = "E-Rechnung";

            // The icon is inserted into the SQL as a binary literal, not passed as a parameter, so
            // it must stay a single 0x hex string.
            var icon = "0x28000000100000001000000001002000000000000004000000000000000000000000000000000000FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000B8824D00B8824D00B8824D00B8824D00B8824D00FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000B8824D00B8824D00B8824D00B8824D00B8824D00B8824D00B8824D00B8824D00FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000B8824D00B8824D00B8824D00B8824D00B8824D00B8824D00B8824D00B8824D00FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000B8824D00B8824D00B8824D00B8824D00FFFF0000FFFF0000FFFF0000FFFF0000B8824D00FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000B8824D00B8824D00B8824D00FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000B8824D00B8824D00B8824D00B8824D00B8824D00B8824D00B8824D00B8824D00B8824D00B8824D00B8824D00FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000B8824D00B8824D00B8824D00B8824D00B8824D00B8824D00B8824D00B8824D00B8824D00B8824D00B8824D00B8824D00FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000B8824D00B8824D00FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000B8824D00B8824D00B8824D00B8824D00B8824D00B8824D00B8824D00B8824D00B8824D00B8824D00B8824D00FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000B8824D00B8824D00B8824D00B8824D00B8824D00B8824D00B8824D00B8824D00B8824D00B8824D00B8824D00FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000B8824D00B8824D00B8824D00FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000B8824D00B8824D00B8824D00FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000B8824D00B8824D00B8824D00B8824D00FFFF0000FFFF0000FFFF0000FFFF0000B8824D00FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000B8824D00B8824D00B8824D00B8824D00B8824D00B8824D00B8824D00B8824D00FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000B8824D00B8824D00B8824D00B8824D00B8824D00B8824D00B8824D00FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000FFFF0000B8824D00B8824D00B8824D00B8824D00B8824D00FFFF0000FFFF0000";

            try
            {
                Cobra.Common.UnitOfWorkManagement.CobraUnitOfWork uow = Cobra.Common.CobraMain.UnitOfWorkProvider.UnitOfWorkUserDB;
                string sql = "SELECT COUNT(*) FROM [ContactTypes] WHERE [DisplayName] = @DisplayName OR [ShortName] = @ShortName";
                var i = (int)uow.ExecuteScalar(sql, new string[] { "@DisplayName", "@ShortName" }, new string[] { displayName, shortName });

                // Inserted as a non-system type that is enabled.
                if (i == 0)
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
                LoggerHandler.Exception(nameof(CreateContactType), ex);
            }
        }

        /// <summary>
        /// Saves the given IDs as a SYSTEM filter on the table. Any filter of the same name on the
        /// same table is overwritten. An empty list does nothing, because "in ()" would not be a
        /// valid criterion.
        /// </summary>
        public static void InsertFilter(List<int> ids, string table, string name = "Letzte Serienrechnung")
        {
            if (ids.Any())
            {
                CriteriaOperator op = CriteriaOperator.Parse($"[ID] in ({string.Join(", ", ids)})");
                Cobra.Common.UnitOfWorkManagement.CobraUnitOfWork uow = CobraMain.UnitOfWorkProvider.DefaultUnitOfWork;
                // If no table has this logical name, tableInfo is null and the filter is stored
                // without a table.
                TableInfo tableInfo = uow.Query<TableInfo>().FirstOrDefault(f => f.LogicalName == table);
                Filter filter = uow.Query<Filter>().FirstOrDefault(w => w.Name == name && w.Table == tableInfo && w.Scope == "SYSTEM");
                filter ??= new Filter(uow);
                filter.Name = name;
                filter.Table = tableInfo;
                filter.Scope = "SYSTEM";
                filter.FilterCriteria = op.LegacyToString();
                filter.Save();
                uow.CommitChanges();
            }
        }

        /// <summary>
        /// True if at least one DMS keyword refers to the field docRef of the table. A null
        /// argument is treated as an empty name.
        /// </summary>
        internal static bool CheckDMSKeywords(string table, string docRef)
        {
            Cobra.Common.UnitOfWorkManagement.CobraUnitOfWork uow = CobraMain.UnitOfWorkProvider.DefaultUnitOfWork;
            string qryCMD = "SELECT COUNT([ID]) FROM [DMS_KEYWORDS_DEF] WHERE [DocumentFieldInfo] = (SELECT TOP 1 [ID] FROM [AP_FIELDINFOS] WHERE [LOGICAL_NAME] = @DocRef AND [TABLE_ID] = (SELECT TOP 1 [ID] FROM [AP_TABLES] WHERE [LOGICAL_NAME] = @Table)) ";
            if ((int)uow.ExecuteScalar(qryCMD, new string[] { "@DocRef", "@Table" }, new object[] { docRef ?? string.Empty, table ?? string.Empty }) == 0) return false;
            else return true;
        }

        /// <summary>
        /// Returns the SQL type name of the column, or null if the table or column does not exist.
        /// </summary>
        internal static string GetDataTyp(string table, string fieldName)
        {
            Cobra.Common.UnitOfWorkManagement.CobraUnitOfWork uow = CobraMain.UnitOfWorkProvider.DefaultUnitOfWork;
            string sqlCMD = "SELECT DATA_TYPE FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = @Table AND COLUMN_NAME = @Column";
            var result = uow.ExecuteScalar(sqlCMD, new string[] { "@Table", "@Column" }, new string[] { table, fieldName });
            return result != null ? result.ToString() : null;
        }

        /// <summary>
        /// The result is the edition text, or null, returned as object.
        /// </summary>
        public static object GetServerEdition()
        {
            Cobra.Common.UnitOfWorkManagement.CobraUnitOfWork uow = CobraMain.UnitOfWorkProvider.DefaultUnitOfWork;
            string sqlCMD = "SELECT SERVERPROPERTY('Edition')";
            var result = uow.ExecuteScalar(sqlCMD);
            return result != null ? result.ToString() : null;
        }

        /// <summary>
        /// The result is the version text, or null, returned as object.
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
