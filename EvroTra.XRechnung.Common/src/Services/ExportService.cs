/*
 * Loads an export setting by id, builds a filter from it for a month, a year, a quarter, a date
 * range or all records, and writes the document files of the matching invoices into a ZIP archive.
 * GetSetting must run before any Criteria* method. One of those must run before Export or
 * GetCount, which both query the invoice table named in the setting with the stored filter. Export
 * turns each record's document reference into a file path through the document controller and asks
 * whether to go on when files are missing. It then copies the files into a temp folder under
 * unique names and zips them. The last chosen setting id and period are kept per user in an INI
 * file under section "ZIP".
 */
using Cobra.Common;
using Cobra.Common.Database.Data;
using Cobra.Common.DocumentManagement.Interfaces;
using EvroTra.XRechnung.Common.Handler;
using EvroTra.XRechnung.Common.Model;
using DevExpress.Compression;
using DevExpress.Data.Filtering;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace EvroTra.XRechnung.Common.Services
{
    public class ExportService
    {
        /// <summary>
        /// Loaded by GetSetting. The criteria methods splice its Filter, DocRef and InvoiceDate
        /// text into filter expressions, and Export and GetCount query the class named by
        /// InvoiceTable.
        /// </summary>
        private XRechnung_Setting setting { get; set; }
        /// <summary>
        /// Built by the last Criteria* call and read by Export and GetCount; each new Criteria*
        /// call replaces it.
        /// </summary>
        private CriteriaOperator criteria { get; set; }

        /// <summary>
        /// Joins the setting's own filter, a non-null document reference and month and year tests
        /// on the invoice date. The month and year values are bound to the "?" placeholders instead
        /// of being spliced into the text.
        /// </summary>
        public void CriteriaMonth(string month, string year)
        {
            var opFilter = CriteriaOperator.Parse(setting.Filter);
            // A record without a document reference cannot yield a file, so such records are left
            // out of the count and the export.
            var opDocRef = CriteriaOperator.Parse(setting.DocRef).IsNotNull();
            var opMonth = CriteriaOperator.Parse($"GetMonth({setting.InvoiceDate}) = ?", month);
            var opYear = CriteriaOperator.Parse($"GetYear({setting.InvoiceDate}) = ?", year);
            criteria = CriteriaOperator.And(opFilter, opDocRef, opMonth, opYear);
        }

        public void CriteriaYear(string year)
        {
            // Without a loaded setting nothing happens and the previous filter stays in place.
            if (setting != null)
            {
                var opFilter = CriteriaOperator.Parse(setting.Filter);
                var opDocRef = CriteriaOperator.Parse(setting.DocRef).IsNotNull();
                var opYear = CriteriaOperator.Parse($"GetYear({setting.InvoiceDate}) = ?", year);
                criteria = CriteriaOperator.And(opFilter, opDocRef, opYear);
            }
        }

        public void CriteriaStartEnd(DateTime start, DateTime end)
        {
            var opFilter = CriteriaOperator.Parse(setting.Filter);
            var opDocRef = CriteriaOperator.Parse(setting.DocRef).IsNotNull();
            // Adding one day and comparing with "<" covers the whole end day: an end on the 31st
            // becomes midnight of the next month's 1st.
            var opDate = CriteriaOperator.Parse($"{setting.InvoiceDate} >= ? AND {setting.InvoiceDate} < ?", start, end.AddDays(1));
            criteria = CriteriaOperator.And(opFilter, opDocRef, opDate);
        }

        public void CriteriaAll()
        {
            var opFilter = CriteriaOperator.Parse(setting.Filter);
            var opDocRef = CriteriaOperator.Parse(setting.DocRef).IsNotNull();
            // No period is applied here; the only date condition is that the invoice date is set.
            var opDate = CriteriaOperator.Parse(setting.InvoiceDate).IsNotNull();
            criteria = CriteriaOperator.And(opFilter, opDocRef, opDate);
        }

        public void CriteriaQuartal(string quartal, string year)
        {
            // The quarter's first month is (quarter - 1) * 3 + 1, so quarter 3 gives month 7. Text
            // that is not a number makes Convert.ToInt32 throw, and a quarter outside 1 to 4 gives
            // an invalid month, which makes the DateTime constructor throw.
            DateTime quarterStart = new DateTime((Convert.ToInt32(year)), ((Convert.ToInt32(quartal) - 1) * 3) + 1, 1);
            // This is the start of the next quarter. The criteria below compare with "<", so
            // every time of the quarter's last day is matched.
            DateTime quarterEnd = quarterStart.AddMonths(3);
            var opFilter = CriteriaOperator.Parse(setting.Filter);
            var opDocRef = CriteriaOperator.Parse(setting.DocRef).IsNotNull();
            var opDate = CriteriaOperator.Parse($"{setting.InvoiceDate} >= ? AND {setting.InvoiceDate} < ?", quarterStart, quarterEnd);
            criteria = CriteriaOperator.And(opFilter, opDocRef, opDate);
        }

        public void GetSetting(string id)
        {
            SqlService service = new SqlService();
            setting = service.GetSetting(id);
        }

        /// <summary>
        /// On failure the validation messages are shown in one warning, one message per line, and
        /// false is returned.
        /// </summary>
        public bool IsSettingValid()
        {
            bool isValid = Helper.IsModelValid(setting, out var results);
            if (!isValid)
            {
                var message = $"Es sind noch nicht alle erforderlichen Felder korrekt ausgefüllt: {Environment.NewLine}{Environment.NewLine}{string.Join(Environment.NewLine, results.Select(s => s.ErrorMessage))}";
                MessageBoxHandler.Warning(message, $"E-Rechnung");
            }
            return isValid;
        }

        public bool Export(string zipFileName)
        {
            MessageBoxHandler.ShowSplashScreen();
            var controller = CobraMain.Container.ResolveType<IDmsController>();
            var unitOfWork = CobraMain.UnitOfWorkProvider.DefaultUnitOfWork;
            var classInfo = unitOfWork.GetClassInfo("", setting.InvoiceTable);
            LoggerHandler.Info(criteria.ToString());
            // Records are sorted by ID, and int.MaxValue as the top count fetches every match.
            List<DynamicClass> collection = unitOfWork.GetObjects(classInfo, criteria, new DevExpress.Xpo.SortingCollection("ID"), int.MaxValue, false, false).OfType<DynamicClass>().ToList();
            List<string> filenames = new List<string>() { };
            List<string> nonexisting = new List<string>();
            foreach (var item in collection)
            {
                var docvalue = item.GetMemberValue(setting.DocRef);
                var file = controller.GetDocumentFileName(docvalue.ToString());
                if (System.IO.File.Exists(file))
                {
                    filenames.Add(file);
                }
                else
                {
                    // Missing files are reported by the record's display name, because no path
                    // exists to show.
                    nonexisting.Add(item.GetDisplayNameForScope());
                }
            }
            if (nonexisting.Any())
            {
                var message = $"Die folgenden Rechnungen wurden nicht gefunden. Möchten Sie ohne diese fortfahren?{Environment.NewLine}{Environment.NewLine}{string.Join(Environment.NewLine, nonexisting)}";
                // Any answer other than Yes cancels before any file is copied.
                if (MessageBoxHandler.InfoYesNo(message, $"E-Rechnung") != DialogResult.Yes)
                {
                    return false;
                }
            }
            // Files are staged in a fresh random temp folder, so entries can be renamed without
            // touching the source documents. The folder is removed when the export ends.
            string destinationFolder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            try
            {
                Directory.CreateDirectory(destinationFolder);
                List<string> copiedFiles = new List<string>();
                foreach (var file in filenames)
                {
                    string entryName = Path.GetFileName(file);
                    string entryPath = Path.Combine(destinationFolder, entryName);
                    int index = 1;
                    string baseEntryName = entryName;
                    // Renames a name already in the folder by appending " (1)", " (2)" and so on.
                    // For example, a second "R1.pdf" becomes "R1 (1).pdf".
                    while (File.Exists(entryPath))
                    {
                        entryName = Path.GetFileNameWithoutExtension(baseEntryName) + string.Format(" ({0})", index) + Path.GetExtension(baseEntryName);
                        entryPath = Path.Combine(destinationFolder, entryName);
                        index++;
                    }
                    File.Copy(file, entryPath);
                    copiedFiles.Add(entryPath);
                }
                // With no copied files no archive is written, but the method still goes on to the
                // summary below.
                if (copiedFiles.Any())
                {
                    using (ZipArchive zip = new ZipArchive())
                    {
                        zip.EncryptionType = EncryptionType.PkZip;
                        // Every file goes to the archive root, which is why equal file names were
                        // renamed above.
                        zip.AddFiles(copiedFiles, "/");
                        zip.Save(zipFileName);
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure is shown and returns false, and the finally block still removes the
                // temp folder.
                MessageBoxHandler.Exception(ex, "ZIP-Export");
                return false;
            }
            finally
            {
                if (Directory.Exists(destinationFolder))
                {
                    Directory.Delete(destinationFolder, true);
                }
            }
            // Reports files found against records matched; 10 records with 8 existing files gives
            // "8 von 10".
            MessageBoxHandler.Info($"Es wurden {filenames.Count} von {collection.Count} Exportiert", $"E-Rechnung");
            // The folder holding the ZIP is opened, and true returned, only when at least one file
            // was found.
            if (filenames.Count > 0)
            {
                var folder = Path.GetDirectoryName(zipFileName);
                System.Diagnostics.Process.Start(folder);
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Runs the same query as Export and returns the count wrapped as " (12)" for appending to
        /// a label, or " (0)" when no setting is loaded.
        /// </summary>
        public string GetCount()
        {
            if (setting != null)
            {
                var unitOfWork = CobraMain.UnitOfWorkProvider.DefaultUnitOfWork;
                var classInfo = unitOfWork.GetClassInfo("", setting.InvoiceTable);
                LoggerHandler.Info(criteria.ToString());
                List<DynamicClass> collection = unitOfWork.GetObjects(classInfo, criteria, new DevExpress.Xpo.SortingCollection("ID"), int.MaxValue, false, false).OfType<DynamicClass>().ToList();
                return $" ({collection.Count})";
            }
            return " (0)";
        }

        /// <summary>
        /// The member names "Format" and "Period" serve as the keys in the user's INI section.
        /// </summary>
        public enum Type
        {
            Format, Period
        }

        /// <summary>
        /// Creates an empty INI file first when none exists, so the handler has a file to write
        /// into. Errors are logged and not rethrown.
        /// </summary>
        public void SetLastUserFormat(string id, string period)
        {
            try
            {
                var userfile = Path.Combine(CobraMain.UserPath, CobraMain.UnitOfWorkProvider.DefaultUnitOfWork.UserShortName, INIHandler.file);
                if (!File.Exists(userfile))
                {
                    File.Create(userfile).Dispose();
                }
                INIHandler userhandler = new INIHandler(userfile);
                userhandler.WriteValue("ZIP", Type.Format.ToString(), id);
                userhandler.WriteValue("ZIP", Type.Period.ToString(), period);
            }
            catch (Exception ex) { LoggerHandler.Exception("SetLastUserFormat", ex); }
        }

        /// <summary>
        /// Returns null when the key is missing or empty, or when reading fails, because the
        /// exception is logged and result stays "".
        /// </summary>
        public string GetLastUserFormat(Type type)
        {
            string result = "";
            try
            {
                var userfile = Path.Combine(CobraMain.UserPath, CobraMain.UnitOfWorkProvider.DefaultUnitOfWork.UserShortName, INIHandler.file);
                if (!File.Exists(userfile))
                {
                    File.Create(userfile).Dispose();
                }
                INIHandler userhandler = new INIHandler(userfile);
                result = userhandler.ReadValue("ZIP", type.ToString());
            }
            catch (Exception ex) { LoggerHandler.Exception("GetLastUserFormat", ex); }
            return (string.IsNullOrEmpty(result)) ? null : result;
        }
    }
}
