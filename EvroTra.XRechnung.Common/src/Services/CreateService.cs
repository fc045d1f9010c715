/*
 * Checks a stored e-invoice setting and gathers the records it should apply to before any invoice
 * is generated. Callers run separate yes/no checks: field validation, template files and
 * placeholders, document management, filter match, the existing-document prompt and country code
 * mode. Each failed check warns the user and returns false. TemplateExists writes the resolved
 * absolute template paths back into the setting, so later steps see those paths. The last chosen
 * format is kept per user in an INI file; record lists are returned as combo box items whose value
 * is the record ID as text.
 */
using Cobra.Common;
using Cobra.Common.Commands.Interfaces;
using Cobra.Common.Database;
using Cobra.Common.Database.BusinessObjects.Schema;
using Cobra.Common.Database.Data;
using Cobra.Common.Database.Interfaces;
using Cobra.Common.Database.Schema;
using Cobra.Common.DocumentManagement;
using Cobra.Common.DocumentManagement.Interfaces;
using Cobra.Common.UnitOfWorkManagement;
using Cobra.Common.Zip.Classes;
using Cobra.Common.Zip.Interfaces;
using EvroTra.XRechnung.Common.Handler;
using EvroTra.XRechnung.Common.Model;
using DevExpress.Data.Filtering;
using DevExpress.Xpf.Core.FilteringUI;
using DevExpress.Xpo;
using DevExpress.Xpo.Metadata;
using DevExpress.XtraPrinting;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using System.Xml;
using MessageBox = System.Windows.MessageBox;

namespace EvroTra.XRechnung.Common.Services;

/// <summary>
/// The only instance state is the system path read at construction; every other value is resolved
/// from the container or passed in.
/// </summary>
public class CreateService
{
	/// <summary>
	/// Only TemplateExists reads this; relative template paths are resolved against its parent
	/// directory.
	/// </summary>
	private readonly string _systemPath = CobraMain.SystemPath;

	/// <summary>
	/// Selects how GetRecords finds records: Single takes the current record of each matching bound
	/// view, Multiple queries every filtered record that has no document date yet.
	/// </summary>
	public enum Type
	{
		Single,
		Multiple,
	}

	/// <summary>
	/// Stores the format ID under section "XRechnung", key "Create" in the user's INI file, which
	/// sits under the user path in a folder named after the user's short name. Any exception is
	/// logged and swallowed, so the caller never learns that the write failed.
	/// </summary>
	public void SetLastUserFormat(string id)
	{
		try
		{
			var iniPath = Path.Combine(CobraMain.UserPath, CobraMain.UnitOfWorkProvider.DefaultUnitOfWork.UserShortName, INIHandler.file);
			if (!File.Exists(iniPath))
			{
				// An empty file is created first so the INI handler always opens an existing file;
				// the stream is disposed at once so the handle is not held.
				File.Create(iniPath).Dispose();
			}

			var ini = new INIHandler(iniPath);
			ini.WriteValue("XRechnung", "Create", id);
		}
		catch (Exception ex)
		{
			LoggerHandler.Exception("SetLastUserFormat", ex);
		}
	}

	/// <summary>
	/// Reads the value that SetLastUserFormat wrote, from the same path, section and key.
	/// </summary>
	public string GetLastUserFormat()
	{
		var result = "";
		try
		{
			var iniPath = Path.Combine(CobraMain.UserPath, CobraMain.UnitOfWorkProvider.DefaultUnitOfWork.UserShortName, INIHandler.file);
			if (!File.Exists(iniPath))
			{
				File.Create(iniPath).Dispose();
			}

			var ini = new INIHandler(iniPath);
			result = ini.ReadValue("XRechnung", "Create");
		}
		catch (Exception ex)
		{
			LoggerHandler.Exception("GetLastUserFormat", ex);
		}

		// Both a missing key and a failed read become null, so callers test for null only.
		return string.IsNullOrEmpty(result) ? null : result;
	}

	/// <summary>
	/// Helper.IsModelValid supplies the failed validation results; their messages are shown one per
	/// line under a heading, and the method returns false.
	/// </summary>
	public bool IsSettingValid(XRechnung_Setting setting)
	{
		if (Helper.IsModelValid(setting, out var results) == false)
		{
			var message = "Es sind noch nicht alle erforderlichen Felder korrekt ausgefüllt: " + Environment.NewLine +
						  Environment.NewLine + string.Join(Environment.NewLine, results.Select(s => s.ErrorMessage));

			MessageBoxHandler.Warning(message, "E-Rechnung");
			return false;
		}

		return true;
	}

	public bool CheckAdditionalFields(XRechnung_Setting setting)
	{
		return new AdditionalFieldsService().CheckFields(setting);
	}

    /// <summary>
    /// Runs three checks in order and stops at the first failure with a warning: that the template
    /// files exist, that every placeholder is known, and that the main template holds the table
    /// placeholders. An empty template path skips its file check.
    /// </summary>
    public bool TemplateExists(XRechnung_Setting setting)
	{
        var systemDirectory = new DirectoryInfo(_systemPath);
        // Relative templates are stored against the directory above the system path, not the
        // system path itself.
        var parent = systemDirectory.Parent.FullName;

		var main = setting.Template1?.Trim();
		// For example, with system path C:\Data\System, the value \Vorlagen\Rechnung.docx becomes
		// C:\Data\Vorlagen\Rechnung.docx. The leading backslash must be trimmed first, because
		// Path.Combine returns a rooted second argument unchanged.
		if (!string.IsNullOrEmpty(main))
		{
			// Bei UNC Netzwerkpfaden Pfad vor absoluten Pfad prüfen!!!
			if (main.StartsWith(@"\") && !main.StartsWith(@"\\"))
			{
				// Relativen Pfad in absoluten wandeln anhand Datenpfad.
				main = Path.Combine(parent, main.TrimStart('\\'));
			}

			if (!File.Exists(main))
			{
				var message = "Die Hauptvorlage wurde nicht gefunden." + Environment.NewLine + main;
				MessageBoxHandler.Warning(message, "E-Rechnung");
				return false;
			}
		}

		var sub = setting.Template2?.Trim();
		if (!string.IsNullOrEmpty(sub))
		{
			// Bei UNC Netzwerkpfaden Pfad vor absoluten Pfad prüfen!!!
			if (sub.StartsWith(@"\") && !sub.StartsWith(@"\\"))
			{
				// Relativen Pfad in absoluten wandeln anhand Datenpfad.
				sub = Path.Combine(parent, sub.TrimStart('\\'));
			}

			if (!File.Exists(sub))
			{
				var message = "Die Untervorlage wurde nicht gefunden." + Environment.NewLine + sub;
				MessageBoxHandler.Warning(message, "E-Rechnung");
				return false;
			}
		}

		// setzte veränderte Pfade für den Nächten Test der Plaveholder
		setting.Template1 = main;
		// The caller's setting keeps the resolved, trimmed paths after this call, even when a
		// later check fails.
		setting.Template2 = sub;

		// Placeholders from both templates are checked against the invoice, line and charge tables
		// here. Only after that does CheckSubtable confirm that the main template references the
		// line and charge tables.
		var unknownPlaceholders = ValidateTemplate(setting.Template1, setting.Template2, setting.InvoiceTable, setting.LineTable, setting.ChargeTable);
		if (unknownPlaceholders.Any())
		{
			var message = "Die folgenden Platzhalter aus der Word-Vorlage existieren nicht:";
			if (unknownPlaceholders.Count == 1)
			{
				message = "Der folgende Platzhalter aus der Word-Vorlage existiert nicht:";
			}

			message = message + Environment.NewLine + Environment.NewLine + string.Join(Environment.NewLine, unknownPlaceholders);

			MessageBoxHandler.Warning(message, "E-Rechnung");
			return false;
		}

		var missingTablePlaceholders = CheckSubtable(setting.Template1, setting.LineTable, setting.ChargeTable);
		if (missingTablePlaceholders.Any())
		{
			var message = "Die folgenden Platzhalter fehlen in der Hauptvorlage:";
			if (missingTablePlaceholders.Count == 1)
			{
				message = "Der folgende Platzhalter fehlt in der Hauptvorlage:";
			}

			message = message + Environment.NewLine + Environment.NewLine + string.Join(Environment.NewLine, missingTablePlaceholders);

			MessageBoxHandler.Warning(message, "E-Rechnung");
			return false;
		}

		return true;
	}

	/// <summary>
	/// The main template must contain the line table's placeholder and, when a charge table is set,
	/// the charge table's placeholder. As in ValidateTemplate, a table that does not exist has no
	/// placeholder to look for.
	/// </summary>
	private List<string> CheckSubtable(string main, string lineTable, string chargeTable)
	{
		var result = new List<string>();

		// Only the main document part is read, so a table placeholder that appears only in the sub
		// template does not pass.
		var mainPlaceholders = TemplateHandler.GetPlaceHolder(main, TemplateHandler.Part.MainDocument);
		var schema = CobraMain.Container.ResolveType<IDatabaseSchema>();

		var table = schema.GetTableByName(lineTable);
		if (table != null && !mainPlaceholders.Contains($"{{{table.DisplayName}}}"))
		{
			result.Add($"{{{table.DisplayName}}}");
		}

		if (!string.IsNullOrEmpty(chargeTable))
		{
			var chargeTableInfo = schema.GetTableByName(chargeTable);
			if (chargeTableInfo != null && !mainPlaceholders.Contains($"{{{chargeTableInfo.DisplayName}}}"))
			{
				result.Add($"{{{chargeTableInfo.DisplayName}}}");
			}
		}

		return result;
	}

    /// <summary>
    /// Returns each template placeholder that cannot be resolved. Dotted placeholders must start
    /// with one of the allowed tables and name existing fields along the path. Undotted ones must
    /// be in the database placeholder list or be a table placeholder.
    /// </summary>
    private List<string> ValidateTemplate(string main, string sub, string rechnung, string position, string charge)
	{
		// Tables a dotted placeholder may start from: the address table, the invoice table, and
		// the line and charge tables once they are found in the schema.
		var dynamicTables = new List<string> { "ADDRESSES", rechnung };

		var schema = CobraMain.Container.ResolveType<IDatabaseSchema>();
		var table = schema.GetTableByName(position);

		// Get all Word Placeholder from Template 
		var mainPlaceholders = TemplateHandler.GetPlaceHolder(main, TemplateHandler.Part.MainDocument);
		var subPlaceholders = TemplateHandler.GetPlaceHolder(sub, TemplateHandler.Part.SubDocument);
		// Main and sub placeholders are checked together; duplicates are removed only from the
		// result.
		var complete = mainPlaceholders.Concat(subPlaceholders).ToList();


		// Ger all PlaceHolder from Database
		var knownHolder = TemplateHandler.GetAllPlaceHolder();

		// Add table placeholder to the known ones
		if (table != null)
		{
			// The interpolation yields the display name in single braces, for example
			// {Positionen}, matching how placeholders come back from the template.
			knownHolder = knownHolder.Concat(new[] { $"{{{table.DisplayName}}}" }).ToArray();
			dynamicTables.Add(position);
		}

		if (!string.IsNullOrEmpty(charge))
		{
			// Add table placeholder to the known ones
			table = schema.GetTableByName(charge);
			if (table != null)
			{
				knownHolder = knownHolder.Concat(new[] { $"{{{table.DisplayName}}}" }).ToArray();
				dynamicTables.Add(charge);
			}
		}

		var lostPlaceHolder = new List<string>();
		foreach (var word in complete)
		{
			// For example, {Rechnung.Kunde.Name} becomes Rechnung.Kunde.Name; only undotted names
			// are later compared with braces kept.
			var fieldName = word.Replace("{", "").Replace("}", "");

			// look into dynamic tables
			if (fieldName.Contains("."))
			{
				var fieldArray = fieldName.Split('.');
				// The first segment is looked up with GetTableByName, but membership is tested on
				// the table's LogicalName.
				table = schema.GetTableByName(fieldArray[0]);
				if (table != null)
				{
					if (dynamicTables.Contains(table.LogicalName))
					{
						// it can be deep inside the Referenz
						FieldInfo tableField = null;
						// Each later segment is matched by display name in the current table, so
						// Rechnung.Kunde.Name looks up Kunde in Rechnung and then Name in the
						// table Kunde refers to.
						foreach (var item in fieldArray.Skip(1))
						{
							tableField = table.AllFieldsCollection.FirstOrDefault(f => f.DisplayName == item);
							if (tableField == null)
							{
                                // Segments starting with IMAGE# need no matching field, so a
                                // missing one does not make the placeholder unknown.
                                if (item.StartsWith("IMAGE#"))
                                {
                                    continue;
                                }

                                // The walk continues after a missing segment, so one placeholder
                                // can be added more than once; Distinct at the end collapses
                                // these.
                                lostPlaceHolder.Add(word);
                                continue;
                            }

                            if (tableField.ParentField != null)
                            {
                                // Only fields with a parent field move the lookup to the
                                // referenced table; otherwise the next segment is searched in the
                                // same table.
                                table = tableField.ParentField.Table;
                            }
                        }
                    }
                    else
                    {
                        lostPlaceHolder.Add(word);
                        continue;
                    }
                }
                else
                {
                    lostPlaceHolder.Add(word);
                    continue;
                }

                continue;
            }

            // or is it a known one
            if (!knownHolder.Contains(word))
            {
                // Here the word still has its braces, and both the known list and the table
                // placeholders carry braces too.
                lostPlaceHolder.Add(word);
                continue;
            }
        }

        // Distinct keeps the first occurrence, so the message lists placeholders in template
        // order.
        return lostPlaceHolder.Distinct().ToList();
	}

	/// <summary>
	/// Fails when document management is off. In the extended mode, it also fails without keywords
	/// for the invoice document field or without a root directory in the provider settings. The
	/// messages are shown as HTML with help links.
	/// </summary>
	public bool IsDmsActive(XRechnung_Setting setting)
	{
		IDmsController controller = CobraMain.Container.ResolveType<IDmsController>();
		//  Die Dokumentenverwaltung ist nicht aktiv
		if (controller.IsDmsActive == false)
		{
			var message = @"cobra <a href=""https://admin.help.example/docs/dokumentenverwaltung/dokuverwalt"">Dokumentenverwaltung</a> ist nicht aktiv.";

            MessageBoxHandler.WarningHtml(message, "E-Rechnung");
			return false;
        }

		//  Prüfung für die erweiterte Funktion
		if (controller.IsCobraDmsActive)
		{
			// Checked against the invoice table and the document reference field of the setting.
			if (SqlService.CheckDMSKeywords(setting.InvoiceTable, setting.DocRef) == false)
			{
				var message = "Für das Dokumentenfeld wurden noch keine <a href=\"https://admin.help.example/docs/dokumentenverwaltung/dokuverwalt#schlagwoerter\">Schlagwörter</a> festgelegt.";

                MessageBoxHandler.WarningHtml(message, "E-Rechnung");
				return false;
			}

			var dmsSettings = controller.GetSettings();
			// An empty RootPath element returns an empty string, which fails this check just like
			// a missing element.
			var root = GetRoot(dmsSettings.ProviderSettings);
			if (string.IsNullOrEmpty(root))
			{
				var message = @"Es wurde noch kein <a href=""https://admin.help.example/docs/dokumentenverwaltung/dokuverwalt#einstellungen"">Stammverzeichnis</a> für die Dokumentenverwaltung ausgewählt.";

                MessageBoxHandler.WarningHtml(message, "E-Rechnung");
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// Parses the provider settings as XML and takes the text of the first RootPath element at any
	/// depth, or null when there is none. LoadXml throws on text that is not well-formed XML; this
	/// method does not catch it.
	/// </summary>
	private string GetRoot(string providerSettings)
	{
		var document = new XmlDocument();
		document.LoadXml(providerSettings);

        var rootNode = document.SelectSingleNode("//RootPath");

		return rootNode != null ? rootNode.InnerText : null;
	}

	/// <summary>
	/// Builds the selectable records for the chosen Type; each item's value is the record ID as a
	/// string. Any other Type value returns an empty list.
	/// </summary>
	public List<ComboBoxItem> GetRecords(XRechnung_Setting setting, Type type)
	{
		var list = new List<ComboBoxItem>();

		if (type == Type.Single)
		{
			// ID des Datensatzes ermitteln
			List<int> recordIds = new List<int>();
            var dataSource = Helper.GetDataSourceInfo();

			var datasources = CobraMain.Container.ResolveType<IDatabaseController>().DataSources.Where(x =>
				x.TableName == setting.InvoiceTable && x.DataSourceId == dataSource.DataSourceId);
			
			var currentView = CobraMain.Container.ResolveType<ICurrentViewData>();
			foreach (var item in datasources)
			{
				// Binding the shared current-view object to each data source makes CurrentId that
				// view's selected record. Only positive integer IDs are kept, so views with no
				// selection add nothing.
				currentView.Bind(item.DataSourceId);
				if (currentView.CurrentId is int id)
				{
					if (id > 0)
					{
						recordIds.Add(id);
					}
				}
			}

			// Several views on the same table can show the same record; each ID is listed once.
			recordIds = recordIds.Distinct().ToList();

			foreach (var id in recordIds)
			{
				var record = Helper.GetRecord(setting.InvoiceTable, id);
				var display = record.GetDisplayNameForScope(DisplayFormatScope.Document);
				// Single-mode labels are cut to 50 characters; Multiple-mode labels below are not.
				list.Add(new ComboBoxItem{Display = TruncateString50(display), Value = $"{id}"});
			}
		}
		else if (type == Type.Multiple)
		{
			var unitOfWork = CobraMain.UnitOfWorkProvider.DefaultUnitOfWork;

            var classInfo = unitOfWork.GetClassInfo(string.Empty, setting.InvoiceTable);

            //Filter bauen
            var filterRechnung = CriteriaOperator.Parse(setting.Filter);
			// Parsing the field name and applying IsNull selects records whose document date is
			// still empty, meaning no e-invoice was exported for them yet.
			var filterNoExport = CriteriaOperator.Parse(setting.DocDate).IsNull();

			var filter = CriteriaOperator.And(filterRechnung, filterNoExport);

			// Rows are sorted by ID with no practical count limit.
			var rows = unitOfWork.GetObjects(classInfo, filter, new SortingCollection("ID"), int.MaxValue, false, false).OfType<DynamicClass>().ToList();
			foreach (var row in rows)
			{
				var display = row.GetDisplayNameForScope(DisplayFormatScope.Document);
				list.Add(new ComboBoxItem{Display = display, Value = $"{row.CurrentId}"});
			}
		}

		return list;
	}

	/// <summary>
	/// Strings up to 50 characters are returned unchanged. A 60-character string becomes its first
	/// 49 characters plus an ellipsis, which is 50 characters. Null and empty come back as they
	/// are.
	/// </summary>
	private string TruncateString50(string input)
	{
		if (string.IsNullOrEmpty(input))
			return input;

		return input.Length <= 50 ? input : input.Substring(0, 49) + "…";
	}

	/// <summary>
	/// Returns true without asking when the record has no document date yet. When the query finds
	/// no row, which is also the result for an ID not in the table, the user is warned that an
	/// e-invoice was already generated and decides with Yes or No.
	/// </summary>
	public bool HaveDocument(XRechnung_Setting setting, int datensatz)
	{
		var filterNoExport = CriteriaOperator.Parse(setting.DocDate).IsNull();
		var filterRecord = CriteriaOperator.Parse("ID = ?", datensatz);

		var filter = CriteriaOperator.And(filterNoExport, filterRecord);

		IDatabaseController controller = CobraMain.Container.ResolveType<IDatabaseController>();

		IEnumerable<ReadOnlyDynamicClass> rows = controller.FindRecords(CobraDatabaseType.CurrentConnection, setting.InvoiceTable, filter);
		if (rows.Count() == 0)
		{
			string message = "Für diesen Datensatz wurde bereits eine E-Rechnung generiert." + Environment.NewLine + "Möchten Sie eine neue E-Rechnung generieren?";
            DialogResult confirmation = MessageBoxHandler.WarningShowYesNo(message, "E-Rechnung");
			if (confirmation == DialogResult.Yes)
			{
				return true;
			}
			else
			{
				return false;
			}
		}
		else
		{
			return true;
		}
	}

    /// <summary>
    /// Loads the setting for the format ID and returns GetRecords for it, but only after three
    /// checks: the invoice table name is set, that table exists, and the document date field is
    /// set. Each failed check shows its own warning.
    /// </summary>
    public List<ComboBoxItem> GetViewFormat(string format, Type type)
	{
		if (!string.IsNullOrEmpty(format))
		{
			var service = new SqlService();
			var setting = service.GetSetting(format);
			if (setting != null)
			{
				if (!string.IsNullOrEmpty(setting.InvoiceTable))
				{
					if (TableExists(setting.InvoiceTable))
					{
						if (!string.IsNullOrEmpty(setting.DocDate))
						{
							return GetRecords(setting, type);
						}
						else
						{
							MessageBoxHandler.Warning("Das Feld 'Dokumentdatum' fehlt im angegebenen Format.", "E-Rechnung");
                        }
					}
					else
					{
                        MessageBoxHandler.Warning($"Die Tabelle '{setting.InvoiceTable}' wurde nicht gefunden.", "E-Rechnung");
                    }
				}
				else
				{
                    MessageBoxHandler.Warning($"Die Tabelle 'Rechnung' fehlt im angegebenen Format.", "E-Rechnung");
				}
			}
        }

        // Null is also returned silently when the format is empty or no setting is found, so
        // callers must handle null as well as an empty list.
        return null;
    }

    /// <summary>
    /// Looks the table up by logical name, while the template checks use GetTableByName.
    /// </summary>
    private bool TableExists(string table)
	{
		var schema = CobraMain.Container.ResolveType<IDatabaseSchema>();
		var info = schema.GetTableByLogicalName(table);
		return info != null;
	}

	/// <summary>
	/// An empty filter accepts every record. Otherwise the record must match the setting's filter
	/// combined with its ID, and a non-matching record gets an info message that shows the filter
	/// in readable form.
	/// </summary>
	public bool CheckFilter(XRechnung_Setting setting, int datensatz)
	{
		if (string.IsNullOrEmpty(setting.Filter))
			return true;

		var filterRechnung = CriteriaOperator.Parse(setting.Filter);
		var filterRecord = CriteriaOperator.Parse("ID = ?", datensatz);

		var filter = CriteriaOperator.And(filterRechnung, filterRecord);

		IDatabaseController controller = CobraMain.Container.ResolveType<IDatabaseController>();
		IEnumerable<ReadOnlyDynamicClass> rows = controller.FindRecords(CobraDatabaseType.CurrentConnection, setting.InvoiceTable, filter);
		if (rows.Count() == 0)
		{
			var filterText = ConvertFilter(setting.InvoiceTable, setting.Filter);
            var message = "Dieser Datensatz entspricht nicht Ihren Filterkriterien." + Environment.NewLine + Environment.NewLine + filterText;

            MessageBoxHandler.Info(message, "E-Rechnung");
			return false;
		}

		return true;
	}

	/// <summary>
	/// Loads the table's filter fields into a DevExpress FilterBehavior so the stored filter string
	/// is rendered as the display text users see in the filter editor.
	/// </summary>
	private string ConvertFilter(string table, string filterRechnung)
	{
		var items = SettingService.GetFilterSource(table);
		var behavior = new FilterBehavior();
		behavior.Fields.AddRange(items);
		behavior.FilterString = filterRechnung;
		return behavior.FilterDisplayText;
	}

	/// <summary>
	/// Returns null when the current ribbon context has no command with that name or when it is not
	/// a command button.
	/// </summary>
	public string GetCurrentTableCaption()
	{
		var command = CobraMain.Container.ResolveType<IRibbonContextController>().Current.Commands.FirstOrDefault(c => c.CommandName == "TableDesciptionCommand") as ICobraCommandButton;
		return command?.Caption;
	}

	/// <summary>
	/// The record ID is cast to int, as in GetCurrentId; a record that cannot be found gives null
	/// instead of a display text.
	/// </summary>
	public string GetCurrentDisplay(ICobraDataSource dataSource)
	{
		var record = Helper.GetRecord(dataSource.TableName, (int) dataSource.RecordId);
		return record?.GetDisplayNameForScope(DisplayFormatScope.Document);
	}

	public int GetCurrentId(ICobraDataSource dataSource)
	{
		return (int) dataSource.RecordId;
	}

	/// <summary>
	/// Only the two-letter country mode passes. Any other mode shows an HTML warning naming the
	/// current setting and returns false.
	/// </summary>
	public bool CheckIsoFormat()
	{
        dynamic zipViewController = CobraMain.Container.ResolveType<IZipViewController>();
        ZipCountryMode mode = zipViewController.ZipController.CurrentConfiguration.ClientSettings.CountryMode;
        if (mode == ZipCountryMode.Country2Letter)
        {
            return true;
        }

        var modeName = mode.ToString();
        // Both vehicle and plain country code modes get the same readable label; modes not named
        // here show their enum name.
        if (mode == ZipCountryMode.CountryCodeVehicle || mode == ZipCountryMode.CountryCode)
        {
            modeName = "KFZ-Ländercodes";
        }
        else if (mode == ZipCountryMode.Country3Letter)
        {
            modeName = "ISO 3166-1 alpha-3";
        }

        string message = $"Für die E-Rechnung wird der Ländercode im <a href=\"https://einvoice.help.example/docs/ErsteHilfe#iso-3166-alpha-2-einstellen-und-reorganisieren\">ISO 3166-1 alpha-2</a> (2-stellig) benötigt." + Environment.NewLine + "Aktuelle Einstellung: " + modeName;

        MessageBoxHandler.WarningHtml(message, "E-Rechnung");
        return false;
    }
}
