/*
 * One-off database migrations that rewrite rows directly with SQL through the default unit of
 * work. Helper.IsVersionSame calls each one when the stored add-in version is below its threshold.
 * Version1110 first collects logical table names from a settings table and updates field metadata
 * for each table the schema knows. It then reloads the database view. The other two methods are
 * single UPDATE statements.
 */
using Cobra.Common;
using Cobra.Common.Database.Interfaces;
using Cobra.Common.Database.Schema;
using Cobra.Common.GridControls.Interfaces;
using EvroTra.XRechnung.Common.Services;
using DevExpress.Data.Filtering;
using DevExpress.Xpo.DB;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;

namespace EvroTra.XRechnung.Common.Handler
{
    internal class DBConverterHandler
    {
        internal static void Version1110()
        {
            // Both branches of the final if close this splash screen again.
            MessageBoxHandler.ShowSplashScreen("", "");
            var unitOfWork = CobraMain.UnitOfWorkProvider.DefaultUnitOfWork;
            List<string> tables = new List<string>();

            try
            {
                // Every VALUE whose KEY ends in 'Table' is read and treated as a logical table
                // name.
                string sql = $"SELECT [VALUE] FROM [{SqlService.table}] WHERE [KEY] like '%Table'";


                using var reader = unitOfWork.ExecuteReader(sql);
                while (reader.Read())
                {
                    if (reader[0] is string table)
                    {
                        if (!string.IsNullOrEmpty(table))
                        {
                            tables.Add(table);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // A failed read is only logged. tables stays empty, so the method just closes the
                // splash screen.
                LoggerHandler.Exception("Version1110", e);
            }

            if (tables.Any())
            {
                // Several keys can hold the same table name, so duplicates are removed to run the
                // update only once per table.
                tables = tables.Distinct().ToList();

                IDatabaseSchema schema = CobraMain.Container.ResolveType<IDatabaseSchema>();
                foreach (string table in tables)
                {
                    // Names the schema does not know return no TableInfo and are skipped without
                    // notice.
                    TableInfo tableInfo = schema.GetTableByLogicalName(table);
                    if (tableInfo != null)
                    {
                        // Only field rows of this table whose MEMBERSHIPEXT is still 928 and whose
                        // logical name starts with a listed prefix are changed. Rows that are
                        // already converted no longer match, so running the update again changes
                        // nothing.
                        string sql = "UPDATE [AP_FIELDINFOS] SET [MEMBERSHIPEXT] = 896, [MEMBERSHIP] = 8913150 WHERE [MEMBERSHIPEXT] = 928 " +
                        "AND [TABLE_ID] = @p0 " +
                        "AND ([LOGICAL_NAME] like 'NUMBER%' OR [LOGICAL_NAME] like 'NUMBER%' OR [LOGICAL_NAME] like 'EMAIL%' OR [LOGICAL_NAME] like 'TEXT%' OR [LOGICAL_NAME] like 'DATE%')";

                        // The table ID is converted to a string and bound to @p0.
                        unitOfWork.ExecuteNonQuery(sql, new QueryParameterCollection(new OperandValue(Convert.ToString(tableInfo.ID))));
                    }
                }

                MessageBoxHandler.Show("Die Datenbankstruktur wurde konvertiert.", "E-Rechnung");

                MessageBoxHandler.CloseSplashScreen();
                // The view is reloaded only when at least one table name was found, and only after
                // the user has closed the message.
                var viewManager = CobraMain.Container.ResolveType<IViewManagerBridge>();
                viewManager.ReloadDatabase(true);
            }
            else
            {
                MessageBoxHandler.CloseSplashScreen();
            }
        }

        internal static void Version1135()
        {
            LoggerHandler.Debug("1.1.3.5 Konvertieren. (USERGROUP Öffentlich)");
            var unitOfWork = CobraMain.UnitOfWorkProvider.DefaultUnitOfWork;
            // Contacts whose USERGROUP matches 'Öffentlich' get NULL. ExecuteScalar runs the
            // UPDATE here, and its return value is ignored.
            string sql = "UPDATE [CONTACTS] SET [USERGROUP] = NULL WHERE [USERGROUP] like 'Öffentlich' ";
            unitOfWork.ExecuteScalar(sql);
        }

        internal static void Version11386()
        {
            LoggerHandler.Debug("1.1.3.86 Konvertieren. (Currency)");
            var unitOfWork = CobraMain.UnitOfWorkProvider.DefaultUnitOfWork;
            // Only the Currency setting holding '978' is replaced by 'EUR'. Any other stored value
            // is left unchanged.
            string sql = "UPDATE [XRechnung_Setting] SET [Value] = 'EUR' WHERE [Key] = 'Currency' AND [Value] = '978' ";
            unitOfWork.ExecuteScalar(sql);
        }
    }
}
