/*
 * Static helpers for ZUGFeRD invoice export: fixed export settings, reading values from dynamic
 * records by dotted path, value formatting, and writing embedded Word templates to disk. Small
 * settings are kept in two kinds of INI file. One shared file under the system path holds the
 * version, the last user and the XML options. One file per user under the user path holds window
 * sizes and the update preference. IsVersionSame compares the running assembly version with the
 * stored one and runs the DBConverterHandler migrations in ascending order, while SetVersion
 * records the current version. Several methods resolve services from CobraMain.Container on each
 * call.
 */
using Cobra.Common;
using Cobra.Common.Commands.Interfaces;
using Cobra.Common.Database.Data;
using Cobra.Common.Database.Interfaces;
using Cobra.Common.Database.Schema;
using Cobra.Common.UnitOfWorkManagement;
using Cobra.Common.UserManagement;
using Cobra.Common.Utilities;
using Cobra.Common.Utilities.Interfaces;
using DevExpress.Xpf.Core;
using s2industries.ZUGFeRD;
using Contact = Cobra.Common.Database.Data.Contact;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;

namespace EvroTra.XRechnung.Common.Handler
{
    public class Helper
    {
        /// <summary>
        /// Nothing in this class assigns these private setters, so the version, profile, file name
        /// and description keep their initial values.
        /// </summary>
        public static ZUGFeRDVersion ZUGFeRDVersion { get; private set; } = ZUGFeRDVersion.Version23;
        public static Profile Profile { get; private set; } = Profile.Comfort;

        public static string FileName { get; private set; } = "factur-x.xml";
        public static string Description { get; private set; } = "Rechnungsdaten im ZUGFeRD-XML-Format";

        public static string GetZUGFeRDVersion()
        {
            // Prints the enum's numeric value divided by 100, then the profile. For example, a
            // value of 230 gives '2.3 Comfort'; the decimal separator follows the current culture.
            return $"{((decimal)ZUGFeRDVersion / 100)} {Profile}";
        }

        public static object GetCobraValue(DynamicClass data, string propertyName)
        {
            // Splitting on dots and dropping empty segments turns both 'A..B' and '.A.B.' into [A,
            // B]. Only the first two segments are ever used.
            var properties = propertyName?.Split('.').Where(s => !string.IsNullOrEmpty(s)).ToArray();
            if (properties == null)
            {
                return null;
            }
            if (properties.Length == 0)
            {
                return null;
            }

            if (properties.Length == 1)
            {
                // A single segment is read straight from the record, and a null record gives null.
                return data?.GetMemberValue(properties[0]);
            }
            else
            {
                IDatabaseSchema schema = CobraMain.Container.ResolveType<IDatabaseSchema>();

                // This branch requires a non-null record whose class name is known to the schema,
                // because data and tableInfo are used without checks.
                TableInfo tableInfo = schema.GetTableByLogicalName(data.ClassInfo.FullName);
                FieldInfo fieldInfo = tableInfo.FieldCollection.FirstOrDefault(x => x.LogicalName == properties[0]);

                // SUPERID is matched without regard to case. The related record is read through
                // the member named after the parent table of that field, so 'SUPERID.NAME' reads
                // NAME from that parent record.
                if (properties[0].ToUpper() == "SUPERID")
                {
                    var foreignData = data.GetMemberValue(fieldInfo.ParentField.Table.LogicalName) as DynamicClass;
                    return foreignData?.GetMemberValue(properties[1]);
                }
                else
                {
                    // Any other first segment names a member that holds a related record. If that
                    // member is not a DynamicClass, the result is null.
                    var foreignData = data.GetMemberValue(properties[0]) as DynamicClass;
                    return foreignData?.GetMemberValue(properties[1]);
                }
            }
        }

        public static object ConvertFormat(FieldInfo fieldInfo, object value)
        {
            object val = value;
            // A null value or a missing FieldInfo skips formatting and passes through unchanged.
            if (fieldInfo != null && value != null)
            {
                var columnFormatter = CobraMain.Container.ResolveType<IColumnFormatter>();
                val = FormatUtility.FormatValueByFieldFormat(columnFormatter, fieldInfo, value);
            }

            // Each Environment.NewLine becomes a single carriage return for the XML output. A null
            // value stays null.
            return val?.ToString().Replace(System.Environment.NewLine, "\r"); //XML
        }

        public static CurrencyCodes? GetCurrency(string code)
        {
            // Enum.TryParse also accepts numeric strings and comma-joined names, so IsDefined is
            // what limits the result to single named members. A failed parse leaves the default
            // value, which is returned only if it is itself defined.
            Enum.TryParse(code, out CurrencyCodes currency);
            if(Enum.IsDefined(typeof(CurrencyCodes), currency))
            {
                return currency;
            }

            return null;
        }

        public static (string, string) ExportDefaultTemplate()
        {
            // SystemPath is concatenated with 'Schnittstellen' rather than combined, so it must
            // already end with a directory separator.
            string dir = Path.Combine(CobraMain.SystemPath + @"Schnittstellen", "E-Rechnung");
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }

            string template1 = Path.Combine(dir, "Rechnung.dotx");
            // An existing file is never overwritten. Only a missing template is rewritten from the
            // embedded resource.
            if (!File.Exists(template1))
            {
                File.WriteAllBytes(template1, Properties.Resources.Rechnung);
            }

            string template2 = Path.Combine(dir, "Position.dotx");
            if (!File.Exists(template2))
            {
                File.WriteAllBytes(template2, Properties.Resources.Position);
            }

            return (template1, template2);
        }

        #region User-Window-Size

        public static void SaveUserWindowSize(ThemedWindow window)
        {
            try
            {
                // The per-user INI lives under UserPath in a folder named after the user's short
                // name. It is created empty if it is missing.
                string path = Path.Combine(CobraMain.UserPath, CobraMain.UnitOfWorkProvider.DefaultUnitOfWork.UserShortName, Handler.INIHandler.file);
                if (!File.Exists(path))
                {
                    File.Create(path).Close();
                }

                // Windows whose title contains a parenthesis or 'Datenweitergabe' are never
                // stored. This check runs after the file creation, so the file can exist without
                // entries.
                if ((window.Title.Contains("(") || window.Title.Contains(")")) || window.Title.Contains("Datenweitergabe"))
                {
                    return;
                }

                // The trimmed window title is the INI section, so windows with the same title
                // share one size entry.
                INIHandler iniHandler = new INIHandler(path);

                if (window.WindowState == WindowState.Maximized)
                {
                    // Zero for both width and height marks a maximized window. SetUserWindowSize
                    // checks only the width.
                    iniHandler.WriteValue(window.Title.Trim(), nameof(window.Width), 0.ToString());
                    iniHandler.WriteValue(window.Title.Trim(), nameof(window.Height), 0.ToString());
                }
                else
                {
                    // Actual sizes are truncated to whole units, so 812.6 becomes 812.
                    iniHandler.WriteValue(window.Title.Trim(), nameof(window.Width), ((int)window.ActualWidth).ToString());
                    iniHandler.WriteValue(window.Title.Trim(), nameof(window.Height), ((int)window.ActualHeight).ToString());
                }
            }
            catch (Exception e)
            {
                LoggerHandler.Exception("SaveUserWindowSize", e);
            }
        }

        public static void SetUserWindowSize(ThemedWindow window)
        {
            try
            {
                string path = Path.Combine(CobraMain.UserPath, CobraMain.UnitOfWorkProvider.DefaultUnitOfWork.UserShortName, Handler.INIHandler.file);
                if (!File.Exists(path))
                {
                    File.Create(path).Close();
                }

                INIHandler iniHandler = new INIHandler(path);

                string width = iniHandler.ReadValue(window.Title.Trim(), nameof(window.Width));
                // SaveUserWindowSize stores 0 for a maximized window.
                if (width == "0")
                {
                    window.WindowState = WindowState.Maximized;
                    return;
                }
                // A missing or non-numeric entry makes double.Parse throw. The empty catch
                // swallows it, and the window keeps its default size; Height is set only if Width
                // parsed.
                window.Width = double.Parse(iniHandler.ReadValue(window.Title.Trim(), nameof(window.Width)));
                window.Height = double.Parse(iniHandler.ReadValue(window.Title.Trim(), nameof(window.Height)));
            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region Validation
        public static bool IsModelValid(object obj, out List<ValidationResult> results)
        {
            // Passing true for validateAllProperties checks every data-annotation attribute, not
            // only Required. Nested objects are not validated, and each failure is added to
            // results.
            var validationContext = new ValidationContext(obj, serviceProvider: null, items: null);
            results = new List<ValidationResult>();

            return Validator.TryValidateObject(obj, validationContext, results, validateAllProperties: true);
        }
        #endregion

        #region Version

        /// <summary>
        /// The version of the executing assembly, read once when the class is initialized.
        /// </summary>
        public static Version Version { get; private set; } = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;

        public static bool IsVersionSame()
        {
            // This is the shared INI under the system path, separate from the per-user files.
            string path = Path.Combine(CobraMain.SystemPath, INIHandler.file);
            if (!File.Exists(path))
            {
                // No file means nothing is stored yet, so the current version is recorded and no
                // migration runs.
                SetVersion();
                return true;
            }

            INIHandler iniHandler = new INIHandler(path);
            // A missing or malformed Version entry makes Version.Parse below throw out of this
            // method.
            string version = iniHandler.ReadValue("Settings", "Version");
            string user = iniHandler.ReadValue("Settings", "User");

            if (Version < Version.Parse(version))
            {
                string message = "Dieses cobra Add-In befindet sich nicht mehr auf dem gleichen Stand" + System.Environment.NewLine +
                                 $"wie das von \"{user}\" und kann daher nicht mehr verwendet werden." + System.Environment.NewLine +
                                 System.Environment.NewLine +
                                 "Bitte aktualisieren Sie das Add-In auf die Version: " + version;
                MessageBoxHandler.Info(message, "E-Rechnung");
                return false;
            }

            if(Version.Parse(version) < new Version(1,1,2,0))
            {
                DBConverterHandler.Version1110();
            }
            if (Version.Parse(version) < new Version(1, 1, 3, 5))
            {
                DBConverterHandler.Version1135();
            }
            if (Version.Parse(version) < new Version(1, 1, 3, 86))
            {
                DBConverterHandler.Version11386();
            }
            return true;
        }

        public static void SetVersion()
        {
            string path = Path.Combine(CobraMain.SystemPath, INIHandler.file);
            if (!File.Exists(path))
            {
                File.Create(path).Close();
            }

            INIHandler iniHandler = new INIHandler(path);
            // Overwrites the shared Version and User entries with the running assembly version and
            // the current user's long name.
            iniHandler.WriteValue("Settings", "Version", Version.ToString());
            iniHandler.WriteValue("Settings", "User", CurrentUser);
        }

        /// <summary>
        /// Both values are read from the default unit of work when the class is initialized. A
        /// later change of user is not reflected.
        /// </summary>
        public static string UserShortName { get; private set; } = CobraMain.UnitOfWorkProvider.DefaultUnitOfWork.UserShortName;
        public static string CurrentUser { get; private set; } = CobraMain.UnitOfWorkProvider.DefaultUnitOfWork.CurrentUser.Longname;
        public static string ConvertAnsprechpartner1(string contact) 
        {
            if(!string.IsNullOrEmpty(contact))
            {
                // Only the exact placeholder '{CurUserName}' is replaced. Any other text,
                // including null or empty, is returned unchanged.
                if(contact == "{CurUserName}")
                {
                    contact = CurrentUser;
                }
            }

            return contact; 
        }

        #endregion

        #region Welveria

        internal static (string, string) ExportWelveriaTemplate()
        {
            // Follows the same pattern as ExportDefaultTemplate and writes the Welveria template
            // pair only when a file is missing.
            string dir = Path.Combine(CobraMain.SystemPath + @"Schnittstellen", "E-Rechnung");
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }

            string template1 = Path.Combine(dir, "Welveria Rechnung.dotx");
            if (!File.Exists(template1))
            {
                File.WriteAllBytes(template1, Properties.Resources.Welveria_Rechnung);
            }

            string template2 = Path.Combine(dir, "Welveria Position.dotx");
            if (!File.Exists(template2))
            {
                File.WriteAllBytes(template2, Properties.Resources.Welveria_Position);
            }

            return (template1, template2);
        }

        public static byte[] ConvertHexStringToByteArray(string hex)
        {
            // Each pair of hex digits becomes one byte, so '0AFF' gives 0x0A, 0xFF. An odd length
            // makes the last Substring throw, and a non-hex pair makes Convert.ToByte throw.
            int length = hex.Length;
            byte[] bytes = new byte[length / 2];
            for (int i = 0; i < length; i += 2)
            {
                bytes[i / 2] = Convert.ToByte(hex.Substring(i, 2), 16);
            }
            return bytes;
        }

        #endregion

        #region Macro

        public static void RefreshTable(string[] tables)
        {
            foreach (string table in tables)
            {

                try
                {
                    // Everything for one table runs inside this try, so a failure is ignored and
                    // the loop moves on to the next table.
                    IDatabaseController controller = CobraMain.Container.ResolveType<IDatabaseController>();
                    IEnumerable<ICobraDataSource> dataSources = controller.DataSources.Where(x => x.TableName == table);

                    foreach (ICobraDataSource dataSource in dataSources)
                    {
                        // For each matching data source, the view-data service is bound to that
                        // source's ID, its data is reloaded and the table view is redrawn.
                        ICurrentViewData currentViewData = CobraMain.Container.ResolveType<ICurrentViewData>();
                        currentViewData.Bind(dataSource.DataSourceId);
                        currentViewData.ReloadData();
                        currentViewData.RefreshTableView();
                    }
                }
                catch
                {

                }
            }
        }

        public static ICobraDataSource GetDataSourceInfo()
        {
            IRibbonContextController contextController = CobraMain.Container.ResolveType<IRibbonContextController>();
            // The ribbon context is dynamic, so its members are resolved at run time. If
            // DataSourceInfo or ID cannot be resolved, the lambda throws and control moves to the
            // fallback; with no data sources, the lambda never runs and the result is null.
            dynamic context = contextController.Current;
            IDatabaseController controller = CobraMain.Container.ResolveType<IDatabaseController>();

            ICobraDataSource cobraDataSource;
            try
            {
                cobraDataSource = controller.DataSources
                .FirstOrDefault(x => x.DataSourceId == context.DataSourceInfo.ID);
            }
            catch
            {
                // The fallback drops the first character of the context's table name and uses the
                // rest as the logical name. It then picks the data source that shows the current
                // record of that table's view.
                string table = ((string)context.DataSourceInfo.TableName).Substring(1);

                IDatabaseSchema schema = CobraMain.Container.ResolveType<IDatabaseSchema>();
                TableInfo tableInfo = schema.GetTableByLogicalName(table);
                IDatabaseViewModel databaseViewModel = CobraMain.Container.ResolveType<IDatabaseViewModel>();

                ICurrentViewData currentViewData = databaseViewModel.GetViewRecord(tableInfo, false);
                cobraDataSource = controller.DataSources.FirstOrDefault(x => x.RecordId == currentViewData.CurrentId && x.TableName == table);
            }
            return cobraDataSource;
        }

        public static decimal? ConvertDecimalNull(string text)
        {
            // Parsing uses the current culture, so '1,5' is 1.5 under a German culture. Null,
            // empty or non-numeric text gives null.
            if (decimal.TryParse(text, out decimal wert))
            {
                return wert;
            }
            else
            {
                return null;
            }
        }

        #endregion

        internal static void CleanUserIni()
        {
            try
            {
                // Deletes the per-user INI in every folder under UserPath. A failure on one file
                // is logged and the remaining files are still tried.
                var dirs = Directory.GetDirectories(CobraMain.UserPath);
                foreach (var dir in dirs)
                {
                    var file = Path.Combine(dir, $"{INIHandler.file}");
                    if (File.Exists(file))
                    {
                        try
                        {
                            File.Delete(file);
                        }
                        catch (Exception e)
                        {
                            LoggerHandler.Error(e.ToString());
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LoggerHandler.Error(e.ToString());
            }
        }

        public static DynamicClass GetRecord(string table, int id)
        {
            DynamicClass record;
            CobraUnitOfWork uow = CobraMain.UnitOfWorkProvider.DefaultUnitOfWork;
            // Table names are matched by substring, so any name containing ADDRESSES or CONTACTS
            // uses the typed classes.
            if (table.Contains("ADDRESSES"))
            {
                record = uow.GetObjectByKey<Address>(id, true);
            }
            else if (table.Contains("CONTACTS"))
            {
                record = uow.GetObjectByKey<Contact>(id, true);
            }
            else
            {
                var classInfo = uow.GetClassInfo("", table);
                // The result is cast with as, so an object that is not a DynamicClass gives null.
                record = uow.GetObjectByKey(classInfo, id, true) as DynamicClass;
            }
            return record;
        }

        #region User-Update

        public static UserUpdate GetUserUpdate()
        {
            try
            {
                string path = Path.Combine(CobraMain.UserPath, CobraMain.UnitOfWorkProvider.DefaultUnitOfWork.UserShortName, Handler.INIHandler.file);
                INIHandler iniHandler = new INIHandler(path);
                string value = iniHandler.ReadValue("Update", "Search");
                // Parsing ignores case. A missing or unparsable value leaves the default, Null,
                // because it is the first enum member; No is returned only after an exception.
                Enum.TryParse(value, true, out UserUpdate userUpdate);
                return userUpdate;
            }
            catch { }
            return UserUpdate.No;
        }

        public static void SetUserUpdate(UserUpdate update)
        {
            try
            {
                string path = Path.Combine(CobraMain.UserPath, CobraMain.UnitOfWorkProvider.DefaultUnitOfWork.UserShortName, Handler.INIHandler.file);
                INIHandler iniHandler = new INIHandler(path);
                iniHandler.WriteValue("Update", "Search", update.ToString());
                // Choosing Yes stores today's date as yyyy-MM-dd, and any other choice passes null
                // as the Date value. Any failure is silently ignored.
                if (update == UserUpdate.Yes)
                {
                    iniHandler.WriteValue("Update", "Date", DateTime.Now.ToString("yyyy-MM-dd"));
                }
                else
                {
                    iniHandler.WriteValue("Update", "Date", null);
                }
            }
            catch { }
        }
        #endregion

        #region XML-Einstellungen
        
        public static bool IsInvoiceReferencedDocument()
        {
            bool isInvoiceReferencedDocument = false;
            string path = Path.Combine(CobraMain.SystemPath, INIHandler.file);
            if (File.Exists(path))
            {
                INIHandler iniHandler = new INIHandler(path);
                string value = iniHandler.ReadValue("Settings", "InvoiceReferencedDocument");
                // A missing file, a missing entry or non-boolean text leaves the default false.
                // bool.TryParse accepts 'true' in any case.
                bool.TryParse(value, out isInvoiceReferencedDocument);
            }
            return isInvoiceReferencedDocument;
        }
        
        public static bool IsAttachment()
        {
            bool isAttachment = false;
            string path = Path.Combine(CobraMain.SystemPath, INIHandler.file);
            if (File.Exists(path))
            {
                INIHandler iniHandler = new INIHandler(path);
                string value = iniHandler.ReadValue("Settings", "Attachment");
                bool.TryParse(value, out isAttachment);
            }
            return isAttachment;
        }

        public static bool GetAcrylic()
        {
            // Reads EnableAcrylic the same way, defaulting to false.
            bool isAcrylic = false;
            string path = Path.Combine(CobraMain.SystemPath, INIHandler.file);
            if (File.Exists(path))
            {
                INIHandler iniHandler = new INIHandler(path);
                string value = iniHandler.ReadValue("Settings", "EnableAcrylic");
                bool.TryParse(value, out isAcrylic);
            }
            return isAcrylic;
        }
        #endregion

        /// <summary>
        /// Matches a brace-delimited placeholder such as '{CurUserName}'. Excluding '}' inside the
        /// braces makes '{A}{B}' give two matches instead of one.
        /// </summary>
        public static Regex Regex { get; private set; } = new Regex(@"\{[^}]*\}");

        public enum UserUpdate
        {
            /// <summary>
            /// Null has the value zero, so it is the value a failed parse in GetUserUpdate
            /// produces.
            /// </summary>
            Null,
            Yes,
            No
        }
    }
}
