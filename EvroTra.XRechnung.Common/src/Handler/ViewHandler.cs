/*
 * Finds the .fma view file behind the host's current view name, saves a dated copy beside it, and
 * adds a new tab with invoice, line and charge grids to the XML layout it holds. CreateCobraView
 * runs the steps in order. GetFirstTab picks the tab container. GetMasterTable and DataSources add
 * one DataSource entry each for the invoice, line and charge tables. RechnungPositionCharge builds
 * the tab markup, which is appended before the file is saved over. A Guid made for the invoice
 * grid links these parts: it is written into the line and charge DataSource entries as
 * "table:guid" and passed to every markup builder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using Cobra.Common;
using Cobra.Common.Database.Schema;
using EvroTra.XRechnung.Common.Model;
using s2industries.ZUGFeRD;

namespace EvroTra.XRechnung.Common.Handler
{
	/// <summary>
	/// All members are static and the class has no fields, so calls share nothing except the
	/// XmlDocument and the paths passed between them.
	/// </summary>
	public class ViewHandler
	{
		/// <summary>
		/// The steps run in a fixed order: resolve the view file, copy it, load it, find the tab
		/// container, add the DataSource entries, build and append the tab, then save. An exception
		/// from file access, XML parsing or the field lookups ends the run before doc.Save, so the
		/// view file is rewritten only when every step succeeded; the dated copy may already exist
		/// by then. Each call adds another tab and three more DataSource entries, since nothing
		/// here looks for those written by an earlier call.
		/// </summary>
		public static void CreateCobraView(XRechnung_Setting model)
		{

			// Holds the full path of the view file. FirstOrDefault below sets it to null when no
			// file matches; the view is then left as it is.
			string viewFile = "";
			//VIEW lesen
			var viewNameParts = CobraMain.CobraStatusInfo.CurrentViewName?.Split(':');
			// The current view name is split at ':' and parts 0 and 1 are read, so the code
			// expects the form "owner:name"; with "A:B:C" only "B" is used as the file name. The
			// owner part chooses the folder. "System" selects CobraMain.SystemPath, the current
			// user's short name selects that user's folder under CobraMain.UserPath, and any other
			// owner is treated as a group folder under CobraMain.GroupPath. For example,
			// "System:Standard" looks for Standard.fma in SystemPath. The comparison with "System"
			// is case-sensitive.
			if (viewNameParts[0] == "System")
			{
				// Only the system folder itself is listed, not its subfolders. With a three-letter
				// extension in the pattern, Windows can also return names whose extension merely
				// starts with .fma; the EndsWith test below drops them, together with the dated
				// copies this method writes.
				var filesView = Directory.GetFiles(CobraMain.SystemPath, "*.fma");
				// Matching on separator + name + ".fma" only accepts an exact file name (in any letter
				// case, as Windows file names), so a view "Standard" does not pick up
				// "MyStandard.fma". It also skips the dated backups
				// written below, such as "05032024-Standard.fma", because there the name follows a
				// dash rather than a separator.
				viewFile = filesView.FirstOrDefault(f => f.EndsWith(Path.DirectorySeparatorChar + viewNameParts[1] + ".fma", StringComparison.OrdinalIgnoreCase));
			}
			else if (viewNameParts[0] == CobraMain.UnitOfWorkProvider.DefaultUnitOfWork.UserShortName)
			{
				// For a user view the folder is the owner part joined to CobraMain.UserPath with a
				// literal backslash; owner "ABC" gives UserPath\ABC. The match below uses
				// Path.DirectorySeparatorChar, which is also a backslash on Windows, so the two
				// agree there.
				var filesView = Directory.GetFiles(CobraMain.UserPath + "\\" + viewNameParts[0], "*.fma");
				// This is the same exact-name match as in the System branch, applied to the
				// listing of the user folder.
				viewFile = filesView.FirstOrDefault(f => f.EndsWith(Path.DirectorySeparatorChar + viewNameParts[1] + ".fma", StringComparison.OrdinalIgnoreCase));
			}
			else
			{
				// Every owner that is neither "System" nor the current user's short name lands
				// here, so another user's short name is also looked up as a folder under
				// CobraMain.GroupPath.
				var filesView = Directory.GetFiles(CobraMain.GroupPath + "\\" + viewNameParts[0], "*.fma");
				// This is the same exact-name match, applied to the listing of the group folder.
				viewFile = filesView.FirstOrDefault(f => f.EndsWith(Path.DirectorySeparatorChar + viewNameParts[1] + ".fma", StringComparison.OrdinalIgnoreCase));
			}
			// This return comes before File.Copy, so a view that cannot be found leaves no dated
			// copy behind and writes nothing.
			if (viewFile == null)
			{
				// The user sees a message box saying the view could not be extended because its
				// file was not found; the method then ends normally instead of throwing.
				MessageBoxHandler.Info("View konnte nicht erweitert werden, da die View-Datei nicht gefunden wurde!", "E-Rechnung");
				return;
			}
			//Backup anlegen
			string docPath = Path.GetDirectoryName(viewFile);
			// docPath and fileName split the found path so the copy lands in the same folder under
			// a prefixed name: Standard.fma becomes DDMMYYYY-Standard.fma, using the current day,
			// month and four-digit year.
			string fileName = Path.GetFileName(viewFile);

			//mit neuem Datum versehen
			string destFile = Path.Combine(docPath, DateTime.Now.ToString("ddMMyyyy") + "-" + fileName);
			// The copy overwrites an existing file, so a second run on the same day replaces that
			// day's copy with the file as it is then, which already holds the tab from the first
			// run. Within one run the copy is taken before doc.Load and doc.Save, so it reflects
			// the file from before this run.
			File.Copy(viewFile, destFile, true);

			//View erweitern um die XRechnung Daten
			XmlDocument doc = new XmlDocument();
			//VIEW lesen
			doc.Load(viewFile);
			//erste Registerkarte lesen
			XmlNode tabContainer = GetFirstTab(doc);
			// GetFirstTab searched the view before anything was added, so the new tab joins the
			// container of the first existing tab. When the view has no tab item, only the message
			// in the else branch runs: no DataSource entries are added and nothing is saved, but
			// the dated copy made above remains.
			if (tabContainer != null) 
			{ 
				//Masterdatum erzeugen
				string masterTable = GetMasterTable(doc);
				// The invoice table's DataSource entry gets the master control found by
				// GetMasterTable. When no ParentGrid in the view names an ADDRESSES control, the
				// entry gets an empty MasterTableControl attribute instead. This call and the two
				// DataSources calls below change only the in-memory document; they reach the disk
				// through doc.Save at the end.
				DataSources(doc, model.InvoiceTable, masterTable);

				// InvoiceGuid names the new invoice grid. It is written into the line and charge
				// DataSource entries below and is passed as RechnungGuid to the builders of all
				// three grid parts, so the entries and the markup refer to the same grid.
				Guid InvoiceGuid = Guid.NewGuid();
				// LineOfInvoiceGuid reaches the markup only through RechnungPositionCharge, as
				// PositionGuid. New values are made on every run, so grids added by repeated runs
				// carry different guids.
				Guid LineOfInvoiceGuid = Guid.NewGuid();
				// ChargeGuid is handed on as ChargeGuid to ViewTable.ChargeSuperid and is not
				// written into any DataSource entry here.
				Guid ChargeGuid = Guid.NewGuid();
				// string.Format writes the Guid in its default hyphenated form, the same form
				// string.Format gives the guids inside the generated layout. For a table named
				// INVOICES the value reads INVOICES:xxxxxxxx-xxxx-xxxx-xxxx-xxxxxxxxxxxx. This
				// ties the line table's entry to the new invoice grid rather than to the master
				// control found by GetMasterTable.
				DataSources(doc, model.LineTable, string.Format("{0}:{1}", model.InvoiceTable, InvoiceGuid));
				// The charge table hangs off the invoice grid in the same way.
				DataSources(doc, model.ChargeTable, string.Format("{0}:{1}", model.InvoiceTable, InvoiceGuid));

				// GetFieldInfos takes a table and a field name. From its result,
				// TableInfo.DisplayName becomes the caption, TableInfo.LogicalName the table name,
				// and FieldInfo the link field passed to the markup builders. The field is
				// model.Buyer for the invoice, model.LineFK for lines and model.ChargeFK for
				// charges. The three lookups run after the DataSource entries were added in
				// memory, so a lookup that throws discards those entries together with the rest of
				// the run.
				var InvoiceInfos = DatabaseStructureHandler.GetFieldInfos(model.InvoiceTable, model.Buyer);
				// This is the line table lookup; its FieldInfo becomes PositionLinkField in
				// RechnungPositionCharge.
				var LineInfos = DatabaseStructureHandler.GetFieldInfos(model.LineTable, model.LineFK);
				// This is the charge table lookup; its FieldInfo becomes ChargeLinkField in
				// RechnungPositionCharge.
				var ChargeInfos = DatabaseStructureHandler.GetFieldInfos(model.ChargeTable, model.ChargeFK);

				// The arguments come in three groups of caption, table name, link field and guid,
				// in the order invoice, line, charge. The parameter order of
				// RechnungPositionCharge must match, because captions and table names are all
				// plain strings and a swap would compile without error. The invoice display name
				// also becomes the caption of the new tab item.
				var tabItem = RechnungPositionCharge(doc, InvoiceInfos.TableInfo.DisplayName, InvoiceInfos.TableInfo.LogicalName, InvoiceInfos.FieldInfo, InvoiceGuid, LineInfos.TableInfo.DisplayName, LineInfos.TableInfo.LogicalName, LineInfos.FieldInfo, LineOfInvoiceGuid, ChargeInfos.TableInfo.DisplayName, ChargeInfos.TableInfo.LogicalName, ChargeInfos.FieldInfo, ChargeGuid);
				// The returned node is an XmlDocumentFragment owned by doc, so no ImportNode is
				// needed. Appending a fragment moves its children, here the single TabItem
				// component, to the end of the container, so the new tab becomes the last one.
				tabContainer.AppendChild(tabItem);
				//speichern

				doc.Save(viewFile);

			}
			else
				MessageBoxHandler.Info("View konnte nicht erweitert werden, da kein Registerkarte gefunden wurde!", "E-Rechnung");
		}

		/// <summary>
		/// This builds a tab item with two grids: the invoice part comes from
		/// ViewTable.RechnungSuperid, and a line grid is spelled out inline in the format string
		/// below. That string holds the grid layout, the filter bar layout and the link to the
		/// parent. The line grid points to the invoice grid through ParentGrid MasterTableControl
		/// "Faktura:FakturaGuid" and is named "Position:PositionGuid" in GridName, the same
		/// "table:guid" form CreateCobraView writes into DataSource entries. RechnungLinkField is
		/// only handed to RechnungSuperid, while PositionLinkField supplies the relation field's
		/// name and ID.
		/// </summary>
		private static XmlNode RechnungPosition(XmlDocument xml, string Caption1, string Faktura, FieldInfo RechnungLinkField, Guid FakturaGuid, string Caption2, string Position, FieldInfo PositionLinkField, Guid PositionGuid)
		{
			
			// One Guid fills both ActiveDataSourceDefinitionGuid of the Table component ({4}) and
			// the Id of its DataSource element ({16}). That pairing is how the table selects the
			// data source, so both placeholders must keep getting the same value.
			Guid dataSourceGuid = Guid.NewGuid();
			// code and viewXml are built separately but parsed together, because each alone leaves
			// elements open or closes elements it did not open.
			string ts, code, viewXml;
			// The format gives 16 digits, from the year down to hundredths of a second, and is
			// appended to "Split" for the outer splitter's SettingsKey. Two builds within the same
			// hundredth of a second would produce the same key.
			ts = DateTime.Now.ToString("yyyyMMddHHmmssff");
			// This string opens the TabItem and the Splitter and leaves both open; only the first
			// Frame, around the invoice part, is closed here. Caption1 goes straight into an
			// attribute value, so it must not contain a double quote, & or <. Otherwise the
			// InnerXml assignment below throws an XmlException; the same holds for every value
			// placed into the format string.
			code = "<Component Type=\"TabItem\" Caption=\"" + Caption1 + "\">" +
					"\r\n      <Component Type=\"Splitter\" Position=\"0\" SplitterPadding=\"0\" SettingsKey=\"Split" + ts + "\">" +
					
					"\r\n" +
					"\r\n" +
					
					"\r\n        <Component Type=\"Frame\">\r\n           " +
					ViewTable.RechnungSuperid(Caption1, Faktura, RechnungLinkField, FakturaGuid) + " \r\n        </Component>";

			// ts is read again for the Tab and Table settings keys ({0} and {2}). Their Tab and
			// Table prefixes and the "_2" suffix keep them apart from the Split key even when ts
			// has not changed. In the argument list, Faktura fills {6}, {7}, {8} and {17};
			// PositionLinkField.LogicalName fills {9}, {10}, {11} and {14}; Position fills {3},
			// {5}, {12} and {20}; Caption2 fills {1} and {19}.
			ts = DateTime.Now.ToString("yyyyMMddHHmmssff");

			// string.Format placeholders {0} to {21} are filled from the argument list at the end,
			// in order. Braces meant literally in the layout, such as the summary format
			// "{{0:n2}}", are doubled so Format leaves a single brace. Adding a placeholder means
			// renumbering every later one and the argument list to match. The GridLayout and
			// GridFilterLayout blocks are XML stored as escaped text inside an element, so their
			// angle brackets must stay as &lt; and &gt;. The closing tags at the end close the
			// elements that "code" opened and left open.
			viewXml = string.Format("<Component Type=\"Frame\">" +
					"\r\n          <Component Type=\"Tab\" SettingsKey=\"Tab{0}_2\" MultiLine=\"False\" SelectionIndex=\"0\" TabAppearance=\"StateButtons\" OneNoteColors=\"False\">" +
					"\r\n            <Component Type=\"TabItem\" Caption=\"{1}\">" +
					"\r\n              <Component Type=\"Table\" Name=\"ADDRESSES\" SettingsKey=\"Table{2}_2\" HeaderFont=\"Tahoma,90\" TableName=\"{3}\" ActiveDataSourceDefinitionGuid=\"{4}\" FocusTarget=\"TABLE{5}\">" +
					"\r\n            <GridLayout>" +
					"\r\n              &lt;XtraSerializer version=\"1.0\" application=\"View\"&gt;" +
					"\r\n              &lt;property name=\"#LayoutVersion\"&gt;cobra2017&lt;/property&gt;" +
					"\r\n              &lt;property name=\"#LayoutScaleFactor\"&gt;@10,Width=1.16666663@10,Height=1.23076928&lt;/property&gt;" +
					"\r\n              &lt;property name=\"OptionsView\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"GroupFooterShowMode\"&gt;VisibleAlways&lt;/property&gt;" +
					"\r\n              &lt;property name=\"ShowAutoFilterRow\"&gt;true&lt;/property&gt;" +
					"\r\n              &lt;property name=\"ShowFooter\"&gt;true&lt;/property&gt;" +
					"\r\n              &lt;property name=\"ShowGroupPanel\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"ShowIndicator\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"EnableAppearanceOddRow\"&gt;true&lt;/property&gt;" +
					"\r\n              &lt;property name=\"EnableAppearanceEvenRow\"&gt;true&lt;/property&gt;" +
					"\r\n              &lt;property name=\"ShowButtonMode\"&gt;ShowAlways&lt;/property&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"ActiveFilterEnabled\"&gt;true&lt;/property&gt;" +
					"\r\n              &lt;property name=\"Columns\" iskey=\"true\" value=\"22\"&gt;" +
					"\r\n              &lt;property name=\"Item1\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"Name\"&gt;colCALCULATE1&lt;/property&gt;" +
					"\r\n              &lt;property name=\"OptionsColumn\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"AllowGroup\"&gt;False&lt;/property&gt;" +
					"\r\n              &lt;property name=\"AllowSort\"&gt;True&lt;/property&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"OptionsFilter\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"AutoFilterCondition\"&gt;BeginsWith&lt;/property&gt;" +
					"\r\n              &lt;property name=\"PopupExcelFilterNumericValuesTabFilterType\"&gt;List&lt;/property&gt;" +
					"\r\n              &lt;property name=\"PopupExcelFilterDateTimeValuesTabFilterType\"&gt;List&lt;/property&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"ImageAlignment\"&gt;Near&lt;/property&gt;" +
					"\r\n              &lt;property name=\"ImageIndex\"&gt;-1&lt;/property&gt;" +
					"\r\n              &lt;property name=\"FieldName\"&gt;CALCULATE1&lt;/property&gt;" +
					"\r\n              &lt;property name=\"ColumnEditName\" /&gt;" +
					"\r\n              &lt;property name=\"VisibleIndex\"&gt;4&lt;/property&gt;" +
					"\r\n              &lt;property name=\"Tag\" type=\"System.String\"&gt;False&amp;lt;***&amp;gt;Default&amp;lt;***&amp;gt;&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;Gesamt(NETTO)&amp;lt;***&amp;gt;CALCULATE1&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;None&amp;lt;***&amp;gt;List&amp;lt;***&amp;gt;List&amp;lt;***&amp;gt;$DEFAULT$&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;0&amp;lt;***&amp;gt;0&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;0&amp;lt;***&amp;gt;0&lt;/property&gt;" +
					"\r\n              &lt;property name=\"Visible\"&gt;true&lt;/property&gt;" +
					"\r\n              &lt;property name=\"Width\"&gt;87&lt;/property&gt;" +
					"\r\n              &lt;property name=\"DisplayFormat\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"FormatString\"&gt;n2&lt;/property&gt;" +
					"\r\n              &lt;property name=\"FormatType\"&gt;Numeric&lt;/property&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"MinWidth\"&gt;23&lt;/property&gt;" +
					"\r\n              &lt;property name=\"MaxWidth\"&gt;0&lt;/property&gt;" +
					"\r\n              &lt;property name=\"UnboundDataTypeName\" /&gt;" +
					"\r\n              &lt;property name=\"Summary\" iskey=\"true\" value=\"1\"&gt;" +
					"\r\n              &lt;property name=\"Item1\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"Tag\" isnull=\"true\" /&gt;" +
					"\r\n              &lt;property name=\"FieldName\"&gt;CALCULATE1&lt;/property&gt;" +
					"\r\n              &lt;property name=\"SummaryType\"&gt;Sum&lt;/property&gt;" +
					"\r\n              &lt;property name=\"Mode\"&gt;AllRows&lt;/property&gt;" +
					"\r\n              &lt;property name=\"DisplayFormat\"&gt;∑={{0:n2}}&lt;/property&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"FORMAT\"&gt;$DEFAULT$&lt;/property&gt;" +
					"\r\n              &lt;property name=\"ACTIONBUTTONVISIBLE\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"DISPLAYFORMATASTOOLTIP\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"SHOWPROGRESSBAR\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"SHOWPROGRESSBARMAXVALUE\"&gt;0&lt;/property&gt;" +
					"\r\n              &lt;property name=\"SHOWPROGRESSBARMINVALUE\"&gt;0&lt;/property&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"Item2\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"Name\"&gt;colCALCULATE2&lt;/property&gt;" +
					"\r\n              &lt;property name=\"OptionsColumn\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"AllowGroup\"&gt;False&lt;/property&gt;" +
					"\r\n              &lt;property name=\"AllowSort\"&gt;True&lt;/property&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"OptionsFilter\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"AutoFilterCondition\"&gt;BeginsWith&lt;/property&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"ImageAlignment\"&gt;Near&lt;/property&gt;" +
					"\r\n              &lt;property name=\"ImageIndex\"&gt;-1&lt;/property&gt;" +
					"\r\n              &lt;property name=\"FieldName\"&gt;CALCULATE2&lt;/property&gt;" +
					"\r\n              &lt;property name=\"ColumnEditName\" /&gt;" +
					"\r\n              &lt;property name=\"Tag\" type=\"System.String\"&gt;False&amp;lt;***&amp;gt;Default&amp;lt;***&amp;gt;&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;&amp;lt;***&amp;gt;colCALCULATE2&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;None&amp;lt;***&amp;gt;Default&amp;lt;***&amp;gt;List&amp;lt;***&amp;gt;&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;0&amp;lt;***&amp;gt;0&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;0&amp;lt;***&amp;gt;0&lt;/property&gt;" +
					"\r\n              &lt;property name=\"Width\"&gt;87&lt;/property&gt;" +
					"\r\n              &lt;property name=\"DisplayFormat\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"FormatString\"&gt;n2&lt;/property&gt;" +
					"\r\n              &lt;property name=\"FormatType\"&gt;Numeric&lt;/property&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"MinWidth\"&gt;23&lt;/property&gt;" +
					"\r\n              &lt;property name=\"MaxWidth\"&gt;0&lt;/property&gt;" +
					"\r\n              &lt;property name=\"UnboundDataTypeName\" /&gt;" +
					"\r\n              &lt;property name=\"FORMAT\"&gt;n2&lt;/property&gt;" +
					"\r\n              &lt;property name=\"ACTIONBUTTONVISIBLE\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"DISPLAYFORMATASTOOLTIP\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"SHOWPROGRESSBAR\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"SHOWPROGRESSBARMAXVALUE\"&gt;0&lt;/property&gt;" +
					"\r\n              &lt;property name=\"SHOWPROGRESSBARMINVALUE\"&gt;0&lt;/property&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"Item3\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"Name\"&gt;colCALCULATE3&lt;/property&gt;" +
					"\r\n              &lt;property name=\"OptionsColumn\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"AllowGroup\"&gt;False&lt;/property&gt;" +
					"\r\n              &lt;property name=\"AllowSort\"&gt;True&lt;/property&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"OptionsFilter\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"AutoFilterCondition\"&gt;BeginsWith&lt;/property&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"ImageAlignment\"&gt;Near&lt;/property&gt;" +
					"\r\n              &lt;property name=\"ImageIndex\"&gt;-1&lt;/property&gt;" +
					"\r\n              &lt;property name=\"FieldName\"&gt;CALCULATE3&lt;/property&gt;" +
					"\r\n              &lt;property name=\"ColumnEditName\" /&gt;" +
					"\r\n              &lt;property name=\"Tag\" type=\"System.String\"&gt;False&amp;lt;***&amp;gt;Default&amp;lt;***&amp;gt;&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;&amp;lt;***&amp;gt;colCALCULATE3&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;None&amp;lt;***&amp;gt;Default&amp;lt;***&amp;gt;List&amp;lt;***&amp;gt;&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;0&amp;lt;***&amp;gt;0&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;0&amp;lt;***&amp;gt;0&lt;/property&gt;" +
					"\r\n              &lt;property name=\"Width\"&gt;87&lt;/property&gt;" +
					"\r\n              &lt;property name=\"DisplayFormat\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"FormatString\"&gt;n2&lt;/property&gt;" +
					"\r\n              &lt;property name=\"FormatType\"&gt;Numeric&lt;/property&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"MinWidth\"&gt;23&lt;/property&gt;" +
					"\r\n              &lt;property name=\"MaxWidth\"&gt;0&lt;/property&gt;" +
					"\r\n              &lt;property name=\"UnboundDataTypeName\" /&gt;" +
					"\r\n              &lt;property name=\"FORMAT\"&gt;n2&lt;/property&gt;" +
					"\r\n              &lt;property name=\"ACTIONBUTTONVISIBLE\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"DISPLAYFORMATASTOOLTIP\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"SHOWPROGRESSBAR\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"SHOWPROGRESSBARMAXVALUE\"&gt;0&lt;/property&gt;" +
					"\r\n              &lt;property name=\"SHOWPROGRESSBARMINVALUE\"&gt;0&lt;/property&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"Item4\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"Name\"&gt;colCALCULATE4&lt;/property&gt;" +
					"\r\n              &lt;property name=\"OptionsColumn\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"AllowGroup\"&gt;False&lt;/property&gt;" +
					"\r\n              &lt;property name=\"AllowSort\"&gt;True&lt;/property&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"OptionsFilter\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"AutoFilterCondition\"&gt;BeginsWith&lt;/property&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"ImageAlignment\"&gt;Near&lt;/property&gt;" +
					"\r\n              &lt;property name=\"ImageIndex\"&gt;-1&lt;/property&gt;" +
					"\r\n              &lt;property name=\"FieldName\"&gt;CALCULATE4&lt;/property&gt;" +
					"\r\n              &lt;property name=\"ColumnEditName\" /&gt;" +
					"\r\n              &lt;property name=\"Tag\" type=\"System.String\"&gt;False&amp;lt;***&amp;gt;Default&amp;lt;***&amp;gt;&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;&amp;lt;***&amp;gt;colCALCULATE4&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;None&amp;lt;***&amp;gt;Default&amp;lt;***&amp;gt;List&amp;lt;***&amp;gt;&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;0&amp;lt;***&amp;gt;0&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;0&amp;lt;***&amp;gt;0&lt;/property&gt;" +
					"\r\n              &lt;property name=\"Width\"&gt;87&lt;/property&gt;" +
					"\r\n              &lt;property name=\"DisplayFormat\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"FormatString\"&gt;n2&lt;/property&gt;" +
					"\r\n              &lt;property name=\"FormatType\"&gt;Numeric&lt;/property&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"MinWidth\"&gt;23&lt;/property&gt;" +
					"\r\n              &lt;property name=\"MaxWidth\"&gt;0&lt;/property&gt;" +
					"\r\n              &lt;property name=\"UnboundDataTypeName\" /&gt;" +
					"\r\n              &lt;property name=\"FORMAT\"&gt;n2&lt;/property&gt;" +
					"\r\n              &lt;property name=\"ACTIONBUTTONVISIBLE\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"DISPLAYFORMATASTOOLTIP\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"SHOWPROGRESSBAR\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"SHOWPROGRESSBARMAXVALUE\"&gt;0&lt;/property&gt;" +
					"\r\n              &lt;property name=\"SHOWPROGRESSBARMINVALUE\"&gt;0&lt;/property&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"Item5\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"Name\"&gt;colCALCULATE5&lt;/property&gt;" +
					"\r\n              &lt;property name=\"OptionsColumn\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"AllowGroup\"&gt;False&lt;/property&gt;" +
					"\r\n              &lt;property name=\"AllowSort\"&gt;True&lt;/property&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"OptionsFilter\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"AutoFilterCondition\"&gt;BeginsWith&lt;/property&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"ImageAlignment\"&gt;Near&lt;/property&gt;" +
					"\r\n              &lt;property name=\"ImageIndex\"&gt;-1&lt;/property&gt;" +
					"\r\n              &lt;property name=\"FieldName\"&gt;CALCULATE5&lt;/property&gt;" +
					"\r\n              &lt;property name=\"ColumnEditName\" /&gt;" +
					"\r\n              &lt;property name=\"Tag\" type=\"System.String\"&gt;False&amp;lt;***&amp;gt;Default&amp;lt;***&amp;gt;&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;&amp;lt;***&amp;gt;colCALCULATE5&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;None&amp;lt;***&amp;gt;Default&amp;lt;***&amp;gt;List&amp;lt;***&amp;gt;&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;0&amp;lt;***&amp;gt;0&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;0&amp;lt;***&amp;gt;0&lt;/property&gt;" +
					"\r\n              &lt;property name=\"Width\"&gt;87&lt;/property&gt;" +
					"\r\n              &lt;property name=\"DisplayFormat\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"FormatString\"&gt;n2&lt;/property&gt;" +
					"\r\n              &lt;property name=\"FormatType\"&gt;Numeric&lt;/property&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"MinWidth\"&gt;23&lt;/property&gt;" +
					"\r\n              &lt;property name=\"MaxWidth\"&gt;0&lt;/property&gt;" +
					"\r\n              &lt;property name=\"UnboundDataTypeName\" /&gt;" +
					"\r\n              &lt;property name=\"FORMAT\"&gt;n2&lt;/property&gt;" +
					"\r\n              &lt;property name=\"ACTIONBUTTONVISIBLE\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"DISPLAYFORMATASTOOLTIP\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"SHOWPROGRESSBAR\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"SHOWPROGRESSBARMAXVALUE\"&gt;0&lt;/property&gt;" +
					"\r\n              &lt;property name=\"SHOWPROGRESSBARMINVALUE\"&gt;0&lt;/property&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"Item6\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"Name\"&gt;colCREATEDBY&lt;/property&gt;" +
					"\r\n              &lt;property name=\"OptionsColumn\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"AllowGroup\"&gt;False&lt;/property&gt;" +
					"\r\n              &lt;property name=\"AllowSort\"&gt;True&lt;/property&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"OptionsFilter\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"AutoFilterCondition\"&gt;BeginsWith&lt;/property&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"ImageAlignment\"&gt;Near&lt;/property&gt;" +
					"\r\n              &lt;property name=\"ImageIndex\"&gt;-1&lt;/property&gt;" +
					"\r\n              &lt;property name=\"FieldName\"&gt;CREATEDBY&lt;/property&gt;" +
					"\r\n              &lt;property name=\"ColumnEditName\" /&gt;" +
					"\r\n              &lt;property name=\"Tag\" type=\"System.String\"&gt;False&amp;lt;***&amp;gt;Default&amp;lt;***&amp;gt;&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;&amp;lt;***&amp;gt;colCREATEDBY&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;None&amp;lt;***&amp;gt;Default&amp;lt;***&amp;gt;List&amp;lt;***&amp;gt;&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;0&amp;lt;***&amp;gt;0&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;0&amp;lt;***&amp;gt;0&lt;/property&gt;" +
					"\r\n              &lt;property name=\"Width\"&gt;87&lt;/property&gt;" +
					"\r\n              &lt;property name=\"MinWidth\"&gt;23&lt;/property&gt;" +
					"\r\n              &lt;property name=\"MaxWidth\"&gt;0&lt;/property&gt;" +
					"\r\n              &lt;property name=\"UnboundDataTypeName\" /&gt;" +
					"\r\n              &lt;property name=\"FORMAT\" /&gt;" +
					"\r\n              &lt;property name=\"ACTIONBUTTONVISIBLE\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"DISPLAYFORMATASTOOLTIP\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"SHOWPROGRESSBAR\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"SHOWPROGRESSBARMAXVALUE\"&gt;0&lt;/property&gt;" +
					"\r\n              &lt;property name=\"SHOWPROGRESSBARMINVALUE\"&gt;0&lt;/property&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"Item7\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"Name\"&gt;colDATECREATE&lt;/property&gt;" +
					"\r\n              &lt;property name=\"OptionsColumn\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"AllowGroup\"&gt;False&lt;/property&gt;" +
					"\r\n              &lt;property name=\"AllowSort\"&gt;True&lt;/property&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"OptionsFilter\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"AutoFilterCondition\"&gt;BeginsWith&lt;/property&gt;" +
					"\r\n              &lt;property name=\"FilterPopupMode\"&gt;Excel&lt;/property&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"ImageAlignment\"&gt;Near&lt;/property&gt;" +
					"\r\n              &lt;property name=\"ImageIndex\"&gt;-1&lt;/property&gt;" +
					"\r\n              &lt;property name=\"FieldName\"&gt;DATECREATE&lt;/property&gt;" +
					"\r\n              &lt;property name=\"ColumnEditName\" /&gt;" +
					"\r\n              &lt;property name=\"Tag\" type=\"System.String\"&gt;False&amp;lt;***&amp;gt;Default&amp;lt;***&amp;gt;&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;&amp;lt;***&amp;gt;colDATECREATE&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;None&amp;lt;***&amp;gt;Default&amp;lt;***&amp;gt;List&amp;lt;***&amp;gt;&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;0&amp;lt;***&amp;gt;0&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;0&amp;lt;***&amp;gt;0&lt;/property&gt;" +
					"\r\n              &lt;property name=\"Width\"&gt;87&lt;/property&gt;" +
					"\r\n              &lt;property name=\"MinWidth\"&gt;23&lt;/property&gt;" +
					"\r\n              &lt;property name=\"MaxWidth\"&gt;0&lt;/property&gt;" +
					"\r\n              &lt;property name=\"UnboundDataTypeName\" /&gt;" +
					"\r\n              &lt;property name=\"FORMAT\" /&gt;" +
					"\r\n              &lt;property name=\"ACTIONBUTTONVISIBLE\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"DISPLAYFORMATASTOOLTIP\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"SHOWPROGRESSBAR\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"SHOWPROGRESSBARMAXVALUE\"&gt;0&lt;/property&gt;" +
					"\r\n              &lt;property name=\"SHOWPROGRESSBARMINVALUE\"&gt;0&lt;/property&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"Item8\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"Name\"&gt;colDATEMODIFIED&lt;/property&gt;" +
					"\r\n              &lt;property name=\"OptionsColumn\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"AllowGroup\"&gt;False&lt;/property&gt;" +
					"\r\n              &lt;property name=\"AllowSort\"&gt;True&lt;/property&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"OptionsFilter\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"AutoFilterCondition\"&gt;BeginsWith&lt;/property&gt;" +
					"\r\n              &lt;property name=\"FilterPopupMode\"&gt;Excel&lt;/property&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"ImageAlignment\"&gt;Near&lt;/property&gt;" +
					"\r\n              &lt;property name=\"ImageIndex\"&gt;-1&lt;/property&gt;" +
					"\r\n              &lt;property name=\"FieldName\"&gt;DATEMODIFIED&lt;/property&gt;" +
					"\r\n              &lt;property name=\"ColumnEditName\" /&gt;" +
					"\r\n              &lt;property name=\"Tag\" type=\"System.String\"&gt;False&amp;lt;***&amp;gt;Default&amp;lt;***&amp;gt;&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;&amp;lt;***&amp;gt;colDATEMODIFIED&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;None&amp;lt;***&amp;gt;Default&amp;lt;***&amp;gt;List&amp;lt;***&amp;gt;&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;0&amp;lt;***&amp;gt;0&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;0&amp;lt;***&amp;gt;0&lt;/property&gt;" +
					"\r\n              &lt;property name=\"Width\"&gt;87&lt;/property&gt;" +
					"\r\n              &lt;property name=\"MinWidth\"&gt;23&lt;/property&gt;" +
					"\r\n              &lt;property name=\"MaxWidth\"&gt;0&lt;/property&gt;" +
					"\r\n              &lt;property name=\"UnboundDataTypeName\" /&gt;" +
					"\r\n              &lt;property name=\"FORMAT\" /&gt;" +
					"\r\n              &lt;property name=\"ACTIONBUTTONVISIBLE\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"DISPLAYFORMATASTOOLTIP\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"SHOWPROGRESSBAR\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"SHOWPROGRESSBARMAXVALUE\"&gt;0&lt;/property&gt;" +
					"\r\n              &lt;property name=\"SHOWPROGRESSBARMINVALUE\"&gt;0&lt;/property&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"Item9\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"Name\"&gt;colID&lt;/property&gt;" +
					"\r\n              &lt;property name=\"OptionsColumn\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"AllowGroup\"&gt;False&lt;/property&gt;" +
					"\r\n              &lt;property name=\"AllowSort\"&gt;True&lt;/property&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"OptionsFilter\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"AutoFilterCondition\"&gt;BeginsWith&lt;/property&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"ImageAlignment\"&gt;Near&lt;/property&gt;" +
					"\r\n              &lt;property name=\"ImageIndex\"&gt;-1&lt;/property&gt;" +
					"\r\n              &lt;property name=\"FieldName\"&gt;ID&lt;/property&gt;" +
					"\r\n              &lt;property name=\"ColumnEditName\" /&gt;" +
					"\r\n              &lt;property name=\"Tag\" type=\"System.String\"&gt;False&amp;lt;***&amp;gt;Default&amp;lt;***&amp;gt;&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;&amp;lt;***&amp;gt;colID&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;None&amp;lt;***&amp;gt;Default&amp;lt;***&amp;gt;List&amp;lt;***&amp;gt;&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;0&amp;lt;***&amp;gt;0&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;0&amp;lt;***&amp;gt;0&lt;/property&gt;" +
					"\r\n              &lt;property name=\"Width\"&gt;87&lt;/property&gt;" +
					"\r\n              &lt;property name=\"MinWidth\"&gt;23&lt;/property&gt;" +
					"\r\n              &lt;property name=\"MaxWidth\"&gt;0&lt;/property&gt;" +
					"\r\n              &lt;property name=\"UnboundDataTypeName\" /&gt;" +
					"\r\n              &lt;property name=\"FORMAT\" /&gt;" +
					"\r\n              &lt;property name=\"ACTIONBUTTONVISIBLE\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"DISPLAYFORMATASTOOLTIP\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"SHOWPROGRESSBAR\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"SHOWPROGRESSBARMAXVALUE\"&gt;0&lt;/property&gt;" +
					"\r\n              &lt;property name=\"SHOWPROGRESSBARMINVALUE\"&gt;0&lt;/property&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"Item10\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"Name\"&gt;colMODIFIEDBY&lt;/property&gt;" +
					"\r\n              &lt;property name=\"OptionsColumn\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"AllowGroup\"&gt;False&lt;/property&gt;" +
					"\r\n              &lt;property name=\"AllowSort\"&gt;True&lt;/property&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"OptionsFilter\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"AutoFilterCondition\"&gt;BeginsWith&lt;/property&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"ImageAlignment\"&gt;Near&lt;/property&gt;" +
					"\r\n              &lt;property name=\"ImageIndex\"&gt;-1&lt;/property&gt;" +
					"\r\n              &lt;property name=\"FieldName\"&gt;MODIFIEDBY&lt;/property&gt;" +
					"\r\n              &lt;property name=\"ColumnEditName\" /&gt;" +
					"\r\n              &lt;property name=\"Tag\" type=\"System.String\"&gt;False&amp;lt;***&amp;gt;Default&amp;lt;***&amp;gt;&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;&amp;lt;***&amp;gt;colMODIFIEDBY&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;None&amp;lt;***&amp;gt;Default&amp;lt;***&amp;gt;List&amp;lt;***&amp;gt;&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;0&amp;lt;***&amp;gt;0&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;0&amp;lt;***&amp;gt;0&lt;/property&gt;" +
					"\r\n              &lt;property name=\"Width\"&gt;87&lt;/property&gt;" +
					"\r\n              &lt;property name=\"MinWidth\"&gt;23&lt;/property&gt;" +
					"\r\n              &lt;property name=\"MaxWidth\"&gt;0&lt;/property&gt;" +
					"\r\n              &lt;property name=\"UnboundDataTypeName\" /&gt;" +
					"\r\n              &lt;property name=\"FORMAT\" /&gt;" +
					"\r\n              &lt;property name=\"ACTIONBUTTONVISIBLE\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"DISPLAYFORMATASTOOLTIP\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"SHOWPROGRESSBAR\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"SHOWPROGRESSBARMAXVALUE\"&gt;0&lt;/property&gt;" +
					"\r\n              &lt;property name=\"SHOWPROGRESSBARMINVALUE\"&gt;0&lt;/property&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"Item11\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"Name\"&gt;colNUMBER1&lt;/property&gt;" +
					"\r\n              &lt;property name=\"OptionsColumn\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"AllowGroup\"&gt;False&lt;/property&gt;" +
					"\r\n              &lt;property name=\"AllowSort\"&gt;True&lt;/property&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"OptionsFilter\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"AutoFilterCondition\"&gt;BeginsWith&lt;/property&gt;" +
					"\r\n              &lt;property name=\"PopupExcelFilterNumericValuesTabFilterType\"&gt;List&lt;/property&gt;" +
					"\r\n              &lt;property name=\"PopupExcelFilterDateTimeValuesTabFilterType\"&gt;List&lt;/property&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"ImageAlignment\"&gt;Near&lt;/property&gt;" +
					"\r\n              &lt;property name=\"ImageIndex\"&gt;-1&lt;/property&gt;" +
					"\r\n              &lt;property name=\"FieldName\"&gt;NUMBER1&lt;/property&gt;" +
					"\r\n              &lt;property name=\"ColumnEditName\" /&gt;" +
					"\r\n              &lt;property name=\"VisibleIndex\"&gt;3&lt;/property&gt;" +
					"\r\n              &lt;property name=\"Tag\" type=\"System.String\"&gt;False&amp;lt;***&amp;gt;Default&amp;lt;***&amp;gt;&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;Menge&amp;lt;***&amp;gt;NUMBER1&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;None&amp;lt;***&amp;gt;List&amp;lt;***&amp;gt;List&amp;lt;***&amp;gt;$DEFAULT$&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;0&amp;lt;***&amp;gt;0&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;0&amp;lt;***&amp;gt;0&lt;/property&gt;" +
					"\r\n              &lt;property name=\"Visible\"&gt;true&lt;/property&gt;" +
					"\r\n              &lt;property name=\"Width\"&gt;87&lt;/property&gt;" +
					"\r\n              &lt;property name=\"MinWidth\"&gt;23&lt;/property&gt;" +
					"\r\n              &lt;property name=\"MaxWidth\"&gt;0&lt;/property&gt;" +
					"\r\n              &lt;property name=\"UnboundDataTypeName\" /&gt;" +
					"\r\n              &lt;property name=\"FORMAT\"&gt;$DEFAULT$&lt;/property&gt;" +
					"\r\n              &lt;property name=\"ACTIONBUTTONVISIBLE\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"DISPLAYFORMATASTOOLTIP\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"SHOWPROGRESSBAR\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"SHOWPROGRESSBARMAXVALUE\"&gt;0&lt;/property&gt;" +
					"\r\n              &lt;property name=\"SHOWPROGRESSBARMINVALUE\"&gt;0&lt;/property&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"Item12\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"Name\"&gt;colNUMBER2&lt;/property&gt;" +
					"\r\n              &lt;property name=\"OptionsColumn\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"AllowGroup\"&gt;False&lt;/property&gt;" +
					"\r\n              &lt;property name=\"AllowSort\"&gt;True&lt;/property&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"OptionsFilter\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"AutoFilterCondition\"&gt;BeginsWith&lt;/property&gt;" +
					"\r\n              &lt;property name=\"PopupExcelFilterNumericValuesTabFilterType\"&gt;List&lt;/property&gt;" +
					"\r\n              &lt;property name=\"PopupExcelFilterDateTimeValuesTabFilterType\"&gt;List&lt;/property&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"ImageAlignment\"&gt;Near&lt;/property&gt;" +
					"\r\n              &lt;property name=\"ImageIndex\"&gt;-1&lt;/property&gt;" +
					"\r\n              &lt;property name=\"FieldName\"&gt;NUMBER2&lt;/property&gt;" +
					"\r\n              &lt;property name=\"ColumnEditName\" /&gt;" +
					"\r\n              &lt;property name=\"VisibleIndex\"&gt;2&lt;/property&gt;" +
					"\r\n              &lt;property name=\"Tag\" type=\"System.String\"&gt;False&amp;lt;***&amp;gt;Default&amp;lt;***&amp;gt;&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;Einzelpreis(NETTO)&amp;lt;***&amp;gt;NUMBER2&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;None&amp;lt;***&amp;gt;List&amp;lt;***&amp;gt;List&amp;lt;***&amp;gt;$DEFAULT$&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;0&amp;lt;***&amp;gt;0&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;0&amp;lt;***&amp;gt;0&lt;/property&gt;" +
					"\r\n              &lt;property name=\"Visible\"&gt;true&lt;/property&gt;" +
					"\r\n              &lt;property name=\"Width\"&gt;87&lt;/property&gt;" +
					"\r\n              &lt;property name=\"DisplayFormat\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"FormatString\"&gt;n2&lt;/property&gt;" +
					"\r\n              &lt;property name=\"FormatType\"&gt;Numeric&lt;/property&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"MinWidth\"&gt;23&lt;/property&gt;" +
					"\r\n              &lt;property name=\"MaxWidth\"&gt;0&lt;/property&gt;" +
					"\r\n              &lt;property name=\"UnboundDataTypeName\" /&gt;" +
					"\r\n              &lt;property name=\"Summary\" iskey=\"true\" value=\"1\"&gt;" +
					"\r\n              &lt;property name=\"Item1\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"Tag\" isnull=\"true\" /&gt;" +
					"\r\n              &lt;property name=\"FieldName\"&gt;NUMBER2&lt;/property&gt;" +
					"\r\n              &lt;property name=\"SummaryType\"&gt;Sum&lt;/property&gt;" +
					"\r\n              &lt;property name=\"Mode\"&gt;AllRows&lt;/property&gt;" +
					"\r\n              &lt;property name=\"DisplayFormat\"&gt;∑={{0:n2}}&lt;/property&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"FORMAT\"&gt;$DEFAULT$&lt;/property&gt;" +
					"\r\n              &lt;property name=\"ACTIONBUTTONVISIBLE\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"DISPLAYFORMATASTOOLTIP\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"SHOWPROGRESSBAR\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"SHOWPROGRESSBARMAXVALUE\"&gt;0&lt;/property&gt;" +
					"\r\n              &lt;property name=\"SHOWPROGRESSBARMINVALUE\"&gt;0&lt;/property&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"Item13\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"Name\"&gt;colNUMBER3&lt;/property&gt;" +
					"\r\n              &lt;property name=\"OptionsColumn\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"AllowGroup\"&gt;False&lt;/property&gt;" +
					"\r\n              &lt;property name=\"AllowSort\"&gt;True&lt;/property&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"OptionsFilter\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"AutoFilterCondition\"&gt;BeginsWith&lt;/property&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"ImageAlignment\"&gt;Near&lt;/property&gt;" +
					"\r\n              &lt;property name=\"ImageIndex\"&gt;-1&lt;/property&gt;" +
					"\r\n              &lt;property name=\"FieldName\"&gt;NUMBER3&lt;/property&gt;" +
					"\r\n              &lt;property name=\"ColumnEditName\" /&gt;" +
					"\r\n              &lt;property name=\"Tag\" type=\"System.String\"&gt;False&amp;lt;***&amp;gt;Default&amp;lt;***&amp;gt;&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;&amp;lt;***&amp;gt;colNUMBER3&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;None&amp;lt;***&amp;gt;Default&amp;lt;***&amp;gt;List&amp;lt;***&amp;gt;&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;0&amp;lt;***&amp;gt;0&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;0&amp;lt;***&amp;gt;0&lt;/property&gt;" +
					"\r\n              &lt;property name=\"Width\"&gt;87&lt;/property&gt;" +
					"\r\n              &lt;property name=\"MinWidth\"&gt;23&lt;/property&gt;" +
					"\r\n              &lt;property name=\"MaxWidth\"&gt;0&lt;/property&gt;" +
					"\r\n              &lt;property name=\"UnboundDataTypeName\" /&gt;" +
					"\r\n              &lt;property name=\"FORMAT\" /&gt;" +
					"\r\n              &lt;property name=\"ACTIONBUTTONVISIBLE\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"DISPLAYFORMATASTOOLTIP\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"SHOWPROGRESSBAR\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"SHOWPROGRESSBARMAXVALUE\"&gt;0&lt;/property&gt;" +
					"\r\n              &lt;property name=\"SHOWPROGRESSBARMINVALUE\"&gt;0&lt;/property&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"Item14\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"Name\"&gt;colNUMBER4&lt;/property&gt;" +
					"\r\n              &lt;property name=\"OptionsColumn\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"AllowGroup\"&gt;False&lt;/property&gt;" +
					"\r\n              &lt;property name=\"AllowSort\"&gt;True&lt;/property&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"OptionsFilter\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"AutoFilterCondition\"&gt;BeginsWith&lt;/property&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"ImageAlignment\"&gt;Near&lt;/property&gt;" +
					"\r\n              &lt;property name=\"ImageIndex\"&gt;-1&lt;/property&gt;" +
					"\r\n              &lt;property name=\"FieldName\"&gt;NUMBER4&lt;/property&gt;" +
					"\r\n              &lt;property name=\"ColumnEditName\" /&gt;" +
					"\r\n              &lt;property name=\"Tag\" type=\"System.String\"&gt;False&amp;lt;***&amp;gt;Default&amp;lt;***&amp;gt;&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;&amp;lt;***&amp;gt;colNUMBER4&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;None&amp;lt;***&amp;gt;Default&amp;lt;***&amp;gt;List&amp;lt;***&amp;gt;&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;0&amp;lt;***&amp;gt;0&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;0&amp;lt;***&amp;gt;0&lt;/property&gt;" +
					"\r\n              &lt;property name=\"Width\"&gt;87&lt;/property&gt;" +
					"\r\n              &lt;property name=\"MinWidth\"&gt;23&lt;/property&gt;" +
					"\r\n              &lt;property name=\"MaxWidth\"&gt;0&lt;/property&gt;" +
					"\r\n              &lt;property name=\"UnboundDataTypeName\" /&gt;" +
					"\r\n              &lt;property name=\"FORMAT\" /&gt;" +
					"\r\n              &lt;property name=\"ACTIONBUTTONVISIBLE\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"DISPLAYFORMATASTOOLTIP\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"SHOWPROGRESSBAR\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"SHOWPROGRESSBARMAXVALUE\"&gt;0&lt;/property&gt;" +
					"\r\n              &lt;property name=\"SHOWPROGRESSBARMINVALUE\"&gt;0&lt;/property&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"Item15\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"Name\"&gt;colNUMBER5&lt;/property&gt;" +
					"\r\n              &lt;property name=\"OptionsColumn\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"AllowGroup\"&gt;False&lt;/property&gt;" +
					"\r\n              &lt;property name=\"AllowSort\"&gt;True&lt;/property&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"OptionsFilter\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"AutoFilterCondition\"&gt;BeginsWith&lt;/property&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"ImageAlignment\"&gt;Near&lt;/property&gt;" +
					"\r\n              &lt;property name=\"ImageIndex\"&gt;-1&lt;/property&gt;" +
					"\r\n              &lt;property name=\"FieldName\"&gt;NUMBER5&lt;/property&gt;" +
					"\r\n              &lt;property name=\"ColumnEditName\" /&gt;" +
					"\r\n              &lt;property name=\"Tag\" type=\"System.String\"&gt;False&amp;lt;***&amp;gt;Default&amp;lt;***&amp;gt;&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;&amp;lt;***&amp;gt;colNUMBER5&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;None&amp;lt;***&amp;gt;Default&amp;lt;***&amp;gt;List&amp;lt;***&amp;gt;&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;0&amp;lt;***&amp;gt;0&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;0&amp;lt;***&amp;gt;0&lt;/property&gt;" +
					"\r\n              &lt;property name=\"Width\"&gt;87&lt;/property&gt;" +
					"\r\n              &lt;property name=\"DisplayFormat\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"FormatString\"&gt;n2&lt;/property&gt;" +
					"\r\n              &lt;property name=\"FormatType\"&gt;Numeric&lt;/property&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"MinWidth\"&gt;23&lt;/property&gt;" +
					"\r\n              &lt;property name=\"MaxWidth\"&gt;0&lt;/property&gt;" +
					"\r\n              &lt;property name=\"UnboundDataTypeName\" /&gt;" +
					"\r\n              &lt;property name=\"FORMAT\"&gt;n2&lt;/property&gt;" +
					"\r\n              &lt;property name=\"ACTIONBUTTONVISIBLE\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"DISPLAYFORMATASTOOLTIP\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"SHOWPROGRESSBAR\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"SHOWPROGRESSBARMAXVALUE\"&gt;0&lt;/property&gt;" +
					"\r\n              &lt;property name=\"SHOWPROGRESSBARMINVALUE\"&gt;0&lt;/property&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"Item16\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"Name\"&gt;colTEXT1&lt;/property&gt;" +
					"\r\n              &lt;property name=\"OptionsColumn\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"AllowGroup\"&gt;False&lt;/property&gt;" +
					"\r\n              &lt;property name=\"AllowSort\"&gt;True&lt;/property&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"OptionsFilter\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"AutoFilterCondition\"&gt;BeginsWith&lt;/property&gt;" +
					"\r\n              &lt;property name=\"PopupExcelFilterNumericValuesTabFilterType\"&gt;List&lt;/property&gt;" +
					"\r\n              &lt;property name=\"PopupExcelFilterDateTimeValuesTabFilterType\"&gt;List&lt;/property&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"ImageAlignment\"&gt;Near&lt;/property&gt;" +
					"\r\n              &lt;property name=\"ImageIndex\"&gt;-1&lt;/property&gt;" +
					"\r\n              &lt;property name=\"FieldName\"&gt;TEXT1&lt;/property&gt;" +
					"\r\n              &lt;property name=\"ColumnEditName\" /&gt;" +
					"\r\n              &lt;property name=\"VisibleIndex\"&gt;1&lt;/property&gt;" +
					"\r\n              &lt;property name=\"Tag\" type=\"System.String\"&gt;False&amp;lt;***&amp;gt;Default&amp;lt;***&amp;gt;&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;Bezeichnung&amp;lt;***&amp;gt;TEXT1&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;None&amp;lt;***&amp;gt;List&amp;lt;***&amp;gt;List&amp;lt;***&amp;gt;$DEFAULT$&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;0&amp;lt;***&amp;gt;0&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;0&amp;lt;***&amp;gt;0&lt;/property&gt;" +
					"\r\n              &lt;property name=\"Visible\"&gt;true&lt;/property&gt;" +
					"\r\n              &lt;property name=\"Width\"&gt;87&lt;/property&gt;" +
					"\r\n              &lt;property name=\"MinWidth\"&gt;23&lt;/property&gt;" +
					"\r\n              &lt;property name=\"MaxWidth\"&gt;0&lt;/property&gt;" +
					"\r\n              &lt;property name=\"UnboundDataTypeName\" /&gt;" +
					"\r\n              &lt;property name=\"FORMAT\"&gt;$DEFAULT$&lt;/property&gt;" +
					"\r\n              &lt;property name=\"ACTIONBUTTONVISIBLE\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"DISPLAYFORMATASTOOLTIP\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"SHOWPROGRESSBAR\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"SHOWPROGRESSBARMAXVALUE\"&gt;0&lt;/property&gt;" +
					"\r\n              &lt;property name=\"SHOWPROGRESSBARMINVALUE\"&gt;0&lt;/property&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"Item17\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"Name\"&gt;colTEXT2&lt;/property&gt;" +
					"\r\n              &lt;property name=\"OptionsColumn\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"AllowGroup\"&gt;False&lt;/property&gt;" +
					"\r\n              &lt;property name=\"AllowSort\"&gt;True&lt;/property&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"OptionsFilter\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"AutoFilterCondition\"&gt;BeginsWith&lt;/property&gt;" +
					"\r\n              &lt;property name=\"PopupExcelFilterNumericValuesTabFilterType\"&gt;List&lt;/property&gt;" +
					"\r\n              &lt;property name=\"PopupExcelFilterDateTimeValuesTabFilterType\"&gt;List&lt;/property&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"ImageAlignment\"&gt;Near&lt;/property&gt;" +
					"\r\n              &lt;property name=\"ImageIndex\"&gt;-1&lt;/property&gt;" +
					"\r\n              &lt;property name=\"FieldName\"&gt;TEXT2&lt;/property&gt;" +
					"\r\n              &lt;property name=\"ColumnEditName\" /&gt;" +
					"\r\n              &lt;property name=\"VisibleIndex\"&gt;0&lt;/property&gt;" +
					"\r\n              &lt;property name=\"Tag\" type=\"System.String\"&gt;False&amp;lt;***&amp;gt;Default&amp;lt;***&amp;gt;&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;Artikel-Nr&amp;lt;***&amp;gt;TEXT2&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;None&amp;lt;***&amp;gt;List&amp;lt;***&amp;gt;List&amp;lt;***&amp;gt;$DEFAULT$&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;0&amp;lt;***&amp;gt;0&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;0&amp;lt;***&amp;gt;0&lt;/property&gt;" +
					"\r\n              &lt;property name=\"Visible\"&gt;true&lt;/property&gt;" +
					"\r\n              &lt;property name=\"Width\"&gt;87&lt;/property&gt;" +
					"\r\n              &lt;property name=\"MinWidth\"&gt;23&lt;/property&gt;" +
					"\r\n              &lt;property name=\"MaxWidth\"&gt;0&lt;/property&gt;" +
					"\r\n              &lt;property name=\"UnboundDataTypeName\" /&gt;" +
					"\r\n              &lt;property name=\"FORMAT\"&gt;$DEFAULT$&lt;/property&gt;" +
					"\r\n              &lt;property name=\"ACTIONBUTTONVISIBLE\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"DISPLAYFORMATASTOOLTIP\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"SHOWPROGRESSBAR\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"SHOWPROGRESSBARMAXVALUE\"&gt;0&lt;/property&gt;" +
					"\r\n              &lt;property name=\"SHOWPROGRESSBARMINVALUE\"&gt;0&lt;/property&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"Item18\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"Name\"&gt;colTEXT3&lt;/property&gt;" +
					"\r\n              &lt;property name=\"OptionsColumn\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"AllowGroup\"&gt;False&lt;/property&gt;" +
					"\r\n              &lt;property name=\"AllowSort\"&gt;True&lt;/property&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"OptionsFilter\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"AutoFilterCondition\"&gt;BeginsWith&lt;/property&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"ImageAlignment\"&gt;Near&lt;/property&gt;" +
					"\r\n              &lt;property name=\"ImageIndex\"&gt;-1&lt;/property&gt;" +
					"\r\n              &lt;property name=\"FieldName\"&gt;TEXT3&lt;/property&gt;" +
					"\r\n              &lt;property name=\"ColumnEditName\" /&gt;" +
					"\r\n              &lt;property name=\"Tag\" type=\"System.String\"&gt;False&amp;lt;***&amp;gt;Default&amp;lt;***&amp;gt;&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;&amp;lt;***&amp;gt;colTEXT3&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;None&amp;lt;***&amp;gt;Default&amp;lt;***&amp;gt;List&amp;lt;***&amp;gt;&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;0&amp;lt;***&amp;gt;0&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;0&amp;lt;***&amp;gt;0&lt;/property&gt;" +
					"\r\n              &lt;property name=\"Width\"&gt;87&lt;/property&gt;" +
					"\r\n              &lt;property name=\"MinWidth\"&gt;23&lt;/property&gt;" +
					"\r\n              &lt;property name=\"MaxWidth\"&gt;0&lt;/property&gt;" +
					"\r\n              &lt;property name=\"UnboundDataTypeName\" /&gt;" +
					"\r\n              &lt;property name=\"FORMAT\" /&gt;" +
					"\r\n              &lt;property name=\"ACTIONBUTTONVISIBLE\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"DISPLAYFORMATASTOOLTIP\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"SHOWPROGRESSBAR\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"SHOWPROGRESSBARMAXVALUE\"&gt;0&lt;/property&gt;" +
					"\r\n              &lt;property name=\"SHOWPROGRESSBARMINVALUE\"&gt;0&lt;/property&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"Item19\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"Name\"&gt;col{6}!&lt;/property&gt;" +
					"\r\n              &lt;property name=\"OptionsColumn\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"AllowSort\"&gt;False&lt;/property&gt;" +
					"\r\n              &lt;property name=\"AllowFocus\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"ShowInCustomizationForm\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"OptionsFilter\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"AllowFilter\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"AutoFilterCondition\"&gt;BeginsWith&lt;/property&gt;" +
					"\r\n              &lt;property name=\"AllowAutoFilter\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"ImageAlignment\"&gt;Near&lt;/property&gt;" +
					"\r\n              &lt;property name=\"ImageIndex\"&gt;-1&lt;/property&gt;" +
					"\r\n              &lt;property name=\"FieldName\"&gt;{7}!&lt;/property&gt;" +
					"\r\n              &lt;property name=\"ColumnEditName\" /&gt;" +
					"\r\n              &lt;property name=\"Tag\" type=\"System.String\"&gt;False&amp;lt;***&amp;gt;Default&amp;lt;***&amp;gt;&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;&amp;lt;***&amp;gt;col{8}!&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;None&amp;lt;***&amp;gt;Default&amp;lt;***&amp;gt;List&amp;lt;***&amp;gt;&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;0&amp;lt;***&amp;gt;0&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;0&amp;lt;***&amp;gt;0&lt;/property&gt;" +
					"\r\n              &lt;property name=\"Width\"&gt;87&lt;/property&gt;" +
					"\r\n              &lt;property name=\"MinWidth\"&gt;23&lt;/property&gt;" +
					"\r\n              &lt;property name=\"MaxWidth\"&gt;0&lt;/property&gt;" +
					"\r\n              &lt;property name=\"UnboundDataTypeName\" /&gt;" +
					"\r\n              &lt;property name=\"FORMAT\" /&gt;" +
					"\r\n              &lt;property name=\"ACTIONBUTTONVISIBLE\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"DISPLAYFORMATASTOOLTIP\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"SHOWPROGRESSBAR\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"SHOWPROGRESSBARMAXVALUE\"&gt;0&lt;/property&gt;" +
					"\r\n              &lt;property name=\"SHOWPROGRESSBARMINVALUE\"&gt;0&lt;/property&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"Item20\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"Name\"&gt;col{9}&lt;/property&gt;" +
					"\r\n              &lt;property name=\"OptionsColumn\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"AllowGroup\"&gt;False&lt;/property&gt;" +
					"\r\n              &lt;property name=\"AllowSort\"&gt;True&lt;/property&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"OptionsFilter\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"AutoFilterCondition\"&gt;BeginsWith&lt;/property&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"ImageAlignment\"&gt;Near&lt;/property&gt;" +
					"\r\n              &lt;property name=\"ImageIndex\"&gt;-1&lt;/property&gt;" +
					"\r\n              &lt;property name=\"FieldName\"&gt;{10}&lt;/property&gt;" +
					"\r\n              &lt;property name=\"ColumnEditName\" /&gt;" +
					"\r\n              &lt;property name=\"Tag\" type=\"System.String\"&gt;False&amp;lt;***&amp;gt;Default&amp;lt;***&amp;gt;&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;&amp;lt;***&amp;gt;col{11}&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;None&amp;lt;***&amp;gt;Default&amp;lt;***&amp;gt;List&amp;lt;***&amp;gt;&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;0&amp;lt;***&amp;gt;0&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;0&amp;lt;***&amp;gt;0&lt;/property&gt;" +
					"\r\n              &lt;property name=\"Width\"&gt;87&lt;/property&gt;" +
					"\r\n              &lt;property name=\"MinWidth\"&gt;23&lt;/property&gt;" +
					"\r\n              &lt;property name=\"MaxWidth\"&gt;0&lt;/property&gt;" +
					"\r\n              &lt;property name=\"UnboundDataTypeName\" /&gt;" +
					"\r\n              &lt;property name=\"FORMAT\" /&gt;" +
					"\r\n              &lt;property name=\"ACTIONBUTTONVISIBLE\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"DISPLAYFORMATASTOOLTIP\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"SHOWPROGRESSBAR\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"SHOWPROGRESSBARMAXVALUE\"&gt;0&lt;/property&gt;" +
					"\r\n              &lt;property name=\"SHOWPROGRESSBARMINVALUE\"&gt;0&lt;/property&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"Item21\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"Name\"&gt;colDisplayName&lt;/property&gt;" +
					"\r\n              &lt;property name=\"OptionsColumn\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"AllowGroup\"&gt;False&lt;/property&gt;" +
					"\r\n              &lt;property name=\"AllowSort\"&gt;False&lt;/property&gt;" +
					"\r\n              &lt;property name=\"ShowInCustomizationForm\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"OptionsFilter\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"AllowFilter\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"AutoFilterCondition\"&gt;BeginsWith&lt;/property&gt;" +
					"\r\n              &lt;property name=\"AllowAutoFilter\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"ImageAlignment\"&gt;Near&lt;/property&gt;" +
					"\r\n              &lt;property name=\"ImageIndex\"&gt;-1&lt;/property&gt;" +
					"\r\n              &lt;property name=\"FieldName\"&gt;DisplayName&lt;/property&gt;" +
					"\r\n              &lt;property name=\"ColumnEditName\" /&gt;" +
					"\r\n              &lt;property name=\"Tag\" type=\"System.String\"&gt;False&amp;lt;***&amp;gt;Default&amp;lt;***&amp;gt;&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;&amp;lt;***&amp;gt;colDisplayName&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;None&amp;lt;***&amp;gt;Default&amp;lt;***&amp;gt;List&amp;lt;***&amp;gt;&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;0&amp;lt;***&amp;gt;0&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;0&amp;lt;***&amp;gt;0&lt;/property&gt;" +
					"\r\n              &lt;property name=\"Width\"&gt;87&lt;/property&gt;" +
					"\r\n              &lt;property name=\"MinWidth\"&gt;23&lt;/property&gt;" +
					"\r\n              &lt;property name=\"MaxWidth\"&gt;0&lt;/property&gt;" +
					"\r\n              &lt;property name=\"UnboundDataTypeName\" /&gt;" +
					"\r\n              &lt;property name=\"FORMAT\" /&gt;" +
					"\r\n              &lt;property name=\"ACTIONBUTTONVISIBLE\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"DISPLAYFORMATASTOOLTIP\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"SHOWPROGRESSBAR\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"SHOWPROGRESSBARMAXVALUE\"&gt;0&lt;/property&gt;" +
					"\r\n              &lt;property name=\"SHOWPROGRESSBARMINVALUE\"&gt;0&lt;/property&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"Item22\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"Name\"&gt;colIMAGEPREVIEW&lt;/property&gt;" +
					"\r\n              &lt;property name=\"OptionsColumn\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"AllowGroup\"&gt;False&lt;/property&gt;" +
					"\r\n              &lt;property name=\"AllowSort\"&gt;True&lt;/property&gt;" +
					"\r\n              &lt;property name=\"ShowInCustomizationForm\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"OptionsFilter\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"AutoFilterCondition\"&gt;BeginsWith&lt;/property&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"ImageAlignment\"&gt;Near&lt;/property&gt;" +
					"\r\n              &lt;property name=\"ImageIndex\"&gt;-1&lt;/property&gt;" +
					"\r\n              &lt;property name=\"FieldName\"&gt;IMAGEPREVIEW&lt;/property&gt;" +
					"\r\n              &lt;property name=\"ColumnEditName\" /&gt;" +
					"\r\n              &lt;property name=\"Tag\" type=\"System.String\"&gt;False&amp;lt;***&amp;gt;Default&amp;lt;***&amp;gt;&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;&amp;lt;***&amp;gt;colIMAGEPREVIEW&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;None&amp;lt;***&amp;gt;Default&amp;lt;***&amp;gt;List&amp;lt;***&amp;gt;&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;0&amp;lt;***&amp;gt;0&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;False&amp;lt;***&amp;gt;0&amp;lt;***&amp;gt;0&lt;/property&gt;" +
					"\r\n              &lt;property name=\"Width\"&gt;87&lt;/property&gt;" +
					"\r\n              &lt;property name=\"MinWidth\"&gt;23&lt;/property&gt;" +
					"\r\n              &lt;property name=\"MaxWidth\"&gt;0&lt;/property&gt;" +
					"\r\n              &lt;property name=\"UnboundDataTypeName\" /&gt;" +
					"\r\n              &lt;property name=\"FORMAT\" /&gt;" +
					"\r\n              &lt;property name=\"ACTIONBUTTONVISIBLE\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"DISPLAYFORMATASTOOLTIP\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"SHOWPROGRESSBAR\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"SHOWPROGRESSBARMAXVALUE\"&gt;0&lt;/property&gt;" +
					"\r\n              &lt;property name=\"SHOWPROGRESSBARMINVALUE\"&gt;0&lt;/property&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"GroupSummary\" iskey=\"true\" value=\"0\" /&gt;" +
					"\r\n              &lt;property name=\"ActiveFilterString\" /&gt;" +
					"\r\n              &lt;property name=\"SortInfoState\" iskey=\"true\" value=\"1\"&gt;" +
					"\r\n              &lt;property name=\"Item1\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"Orders\"&gt;Descending&lt;/property&gt;" +
					"\r\n              &lt;property name=\"Columns\"&gt;colDATECREATE&lt;/property&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"Content\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"GroupCount\"&gt;0&lt;/property&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"GroupSummarySortInfoState\" /&gt;" +
					"\r\n              &lt;property name=\"FindFilterText\" /&gt;" +
					"\r\n              &lt;property name=\"FindPanelVisible\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"FINDPANELVISIBLE\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;/XtraSerializer&gt;" +
					"\r\n            </GridLayout>" +
					"\r\n\r\n\r\n" +
					"\r\n                 <GridFilterLayout>" +
					"\r\n              &lt;XtraSerializer version=\"1.0\" application=\"BarManager\"&gt;" +
					"\r\n              &lt;property name=\"#LayoutVersion\" /&gt;" +
					"\r\n              &lt;property name=\"ItemLinkIdCollection\" iskey=\"true\" value=\"38\"&gt;" +
					"\r\n              &lt;property name=\"Item1\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"Id\" /&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"Item2\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"Id\" /&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"Item3\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"Id\"&gt;FilterConfigurationCommandName&lt;/property&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"Item4\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"Id\"&gt;Filterstatus&lt;/property&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"Item5\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"Id\"&gt;Tabellenbeschriftung&lt;/property&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"Item6\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"Id\" /&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"Item7\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"Id\"&gt;TABLECOUNTBUTTON&lt;/property&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"Item8\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"Id\" /&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"Item9\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"Id\" /&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"Item10\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"Id\" /&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"Item11\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"Id\" /&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"Item12\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"Id\" /&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"Item13\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"Id\"&gt;barEditReferenceSources&lt;/property&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"Item14\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"Id\" /&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"Item15\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"Id\" /&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"Item16\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"Id\" /&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"Item17\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"Id\" /&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"Item18\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"Id\" /&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"Item19\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"Id\" /&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"Item20\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"Id\" /&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"Item21\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"Id\" /&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"Item22\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"Id\" /&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"Item23\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"Id\" /&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"Item24\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"Id\" /&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"Item25\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"Id\" /&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"Item26\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"Id\" /&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"Item27\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"Id\" /&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"Item28\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"Id\" /&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"Item29\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"Id\" /&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"Item30\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"Id\" /&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"Item31\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"Id\" /&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"Item32\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"Id\" /&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"Item33\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"Id\" /&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"Item34\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"Id\" /&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"Item35\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"Id\" /&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"Item36\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"Id\"&gt;FilterContainer&lt;/property&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"Item37\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"Id\" /&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"Item38\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"Id\"&gt;LayoutContainer&lt;/property&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"Items\" iskey=\"true\" value=\"2\"&gt;" +
					"\r\n              &lt;property name=\"Item1\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"AllowSerializeChildren\"&gt;Default&lt;/property&gt;" +
					"\r\n              &lt;property name=\"ItemLinks\" iskey=\"true\" value=\"3\"&gt;" +
					"\r\n              &lt;property name=\"Item1\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"ImageIndex\"&gt;-1&lt;/property&gt;" +
					"\r\n              &lt;property name=\"DropDownKeyTip\" /&gt;" +
					"\r\n              &lt;property name=\"AllowCollapseInSimplifiedRibbon\"&gt;true&lt;/property&gt;" +
					"\r\n              &lt;property name=\"IsMerged\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"IsPageGroupContentToolbarButtonLink\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"GalleryLinkIndex\"&gt;-1&lt;/property&gt;" +
					"\r\n              &lt;property name=\"PageGroupName\" /&gt;" +
					"\r\n              &lt;property name=\"IsGalleryToolbarItemLink\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"GalleryBarItemName\" /&gt;" +
					"\r\n              &lt;property name=\"ItemId\"&gt;1000000007&lt;/property&gt;" +
					"\r\n              &lt;property name=\"ClickCount\"&gt;20&lt;/property&gt;" +
					"\r\n              &lt;property name=\"UserWidth\"&gt;0&lt;/property&gt;" +
					"\r\n              &lt;property name=\"UserEditWidth\"&gt;0&lt;/property&gt;" +
					"\r\n              &lt;property name=\"UserCaption\" /&gt;" +
					"\r\n              &lt;property name=\"UserRibbonStyle\"&gt;Default&lt;/property&gt;" +
					"\r\n              &lt;property name=\"UserAlignment\"&gt;Default&lt;/property&gt;" +
					"\r\n              &lt;property name=\"UserPaintStyle\"&gt;Standard&lt;/property&gt;" +
					"\r\n              &lt;property name=\"Width\"&gt;0&lt;/property&gt;" +
					"\r\n              &lt;property name=\"RecentIndex\"&gt;2&lt;/property&gt;" +
					"\r\n              &lt;property name=\"Visible\"&gt;true&lt;/property&gt;" +
					"\r\n              &lt;property name=\"MostRecentlyUsed\"&gt;true&lt;/property&gt;" +
					"\r\n              &lt;property name=\"BeginGroup\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"ActAsButtonGroup\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"KeyTip\" /&gt;" +
					"\r\n              &lt;property name=\"UserDefine\"&gt;None&lt;/property&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"Item2\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"ImageIndex\"&gt;-1&lt;/property&gt;" +
					"\r\n              &lt;property name=\"DropDownKeyTip\" /&gt;" +
					"\r\n              &lt;property name=\"AllowCollapseInSimplifiedRibbon\"&gt;true&lt;/property&gt;" +
					"\r\n              &lt;property name=\"IsMerged\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"IsPageGroupContentToolbarButtonLink\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"GalleryLinkIndex\"&gt;-1&lt;/property&gt;" +
					"\r\n              &lt;property name=\"PageGroupName\" /&gt;" +
					"\r\n              &lt;property name=\"IsGalleryToolbarItemLink\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"GalleryBarItemName\" /&gt;" +
					"\r\n              &lt;property name=\"ItemId\"&gt;1000000001&lt;/property&gt;" +
					"\r\n              &lt;property name=\"ClickCount\"&gt;20&lt;/property&gt;" +
					"\r\n              &lt;property name=\"UserWidth\"&gt;0&lt;/property&gt;" +
					"\r\n              &lt;property name=\"UserEditWidth\"&gt;0&lt;/property&gt;" +
					"\r\n              &lt;property name=\"UserCaption\" /&gt;" +
					"\r\n              &lt;property name=\"UserRibbonStyle\"&gt;Default&lt;/property&gt;" +
					"\r\n              &lt;property name=\"UserAlignment\"&gt;Default&lt;/property&gt;" +
					"\r\n              &lt;property name=\"UserPaintStyle\"&gt;Standard&lt;/property&gt;" +
					"\r\n              &lt;property name=\"Width\"&gt;0&lt;/property&gt;" +
					"\r\n              &lt;property name=\"RecentIndex\"&gt;1&lt;/property&gt;" +
					"\r\n              &lt;property name=\"Visible\"&gt;true&lt;/property&gt;" +
					"\r\n              &lt;property name=\"MostRecentlyUsed\"&gt;true&lt;/property&gt;" +
					"\r\n              &lt;property name=\"BeginGroup\"&gt;true&lt;/property&gt;" +
					"\r\n              &lt;property name=\"ActAsButtonGroup\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"KeyTip\" /&gt;" +
					"\r\n              &lt;property name=\"UserDefine\"&gt;None&lt;/property&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"Item3\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"ImageIndex\"&gt;-1&lt;/property&gt;" +
					"\r\n              &lt;property name=\"DropDownKeyTip\" /&gt;" +
					"\r\n              &lt;property name=\"AllowCollapseInSimplifiedRibbon\"&gt;true&lt;/property&gt;" +
					"\r\n              &lt;property name=\"IsMerged\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"IsPageGroupContentToolbarButtonLink\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"GalleryLinkIndex\"&gt;-1&lt;/property&gt;" +
					"\r\n              &lt;property name=\"PageGroupName\" /&gt;" +
					"\r\n              &lt;property name=\"IsGalleryToolbarItemLink\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"GalleryBarItemName\" /&gt;" +
					"\r\n              &lt;property name=\"ItemId\"&gt;1000000002&lt;/property&gt;" +
					"\r\n              &lt;property name=\"ClickCount\"&gt;20&lt;/property&gt;" +
					"\r\n              &lt;property name=\"UserWidth\"&gt;0&lt;/property&gt;" +
					"\r\n              &lt;property name=\"UserEditWidth\"&gt;0&lt;/property&gt;" +
					"\r\n              &lt;property name=\"UserCaption\" /&gt;" +
					"\r\n              &lt;property name=\"UserRibbonStyle\"&gt;Default&lt;/property&gt;" +
					"\r\n              &lt;property name=\"UserAlignment\"&gt;Default&lt;/property&gt;" +
					"\r\n              &lt;property name=\"UserPaintStyle\"&gt;Standard&lt;/property&gt;" +
					"\r\n              &lt;property name=\"Width\"&gt;0&lt;/property&gt;" +
					"\r\n              &lt;property name=\"RecentIndex\"&gt;0&lt;/property&gt;" +
					"\r\n              &lt;property name=\"Visible\"&gt;true&lt;/property&gt;" +
					"\r\n              &lt;property name=\"MostRecentlyUsed\"&gt;true&lt;/property&gt;" +
					"\r\n              &lt;property name=\"BeginGroup\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"ActAsButtonGroup\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"KeyTip\" /&gt;" +
					"\r\n              &lt;property name=\"UserDefine\"&gt;None&lt;/property&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"Id\"&gt;1000000004&lt;/property&gt;" +
					"\r\n              &lt;property name=\"Visibility\"&gt;Always&lt;/property&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"Item2\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"AllowSerializeChildren\"&gt;Default&lt;/property&gt;" +
					"\r\n              &lt;property name=\"ItemLinks\" iskey=\"true\" value=\"1\"&gt;" +
					"\r\n              &lt;property name=\"Item1\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"ImageIndex\"&gt;-1&lt;/property&gt;" +
					"\r\n              &lt;property name=\"DropDownKeyTip\" /&gt;" +
					"\r\n              &lt;property name=\"AllowCollapseInSimplifiedRibbon\"&gt;true&lt;/property&gt;" +
					"\r\n              &lt;property name=\"IsMerged\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"IsPageGroupContentToolbarButtonLink\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"GalleryLinkIndex\"&gt;-1&lt;/property&gt;" +
					"\r\n              &lt;property name=\"PageGroupName\" /&gt;" +
					"\r\n              &lt;property name=\"IsGalleryToolbarItemLink\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"GalleryBarItemName\" /&gt;" +
					"\r\n              &lt;property name=\"ItemId\"&gt;-1&lt;/property&gt;" +
					"\r\n              &lt;property name=\"ClickCount\"&gt;0&lt;/property&gt;" +
					"\r\n              &lt;property name=\"UserWidth\"&gt;0&lt;/property&gt;" +
					"\r\n              &lt;property name=\"UserEditWidth\"&gt;0&lt;/property&gt;" +
					"\r\n              &lt;property name=\"UserCaption\" /&gt;" +
					"\r\n              &lt;property name=\"UserRibbonStyle\"&gt;Default&lt;/property&gt;" +
					"\r\n              &lt;property name=\"UserAlignment\"&gt;Default&lt;/property&gt;" +
					"\r\n              &lt;property name=\"UserPaintStyle\"&gt;Standard&lt;/property&gt;" +
					"\r\n              &lt;property name=\"Width\"&gt;0&lt;/property&gt;" +
					"\r\n              &lt;property name=\"RecentIndex\"&gt;-1&lt;/property&gt;" +
					"\r\n              &lt;property name=\"Visible\"&gt;true&lt;/property&gt;" +
					"\r\n              &lt;property name=\"MostRecentlyUsed\"&gt;true&lt;/property&gt;" +
					"\r\n              &lt;property name=\"BeginGroup\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"ActAsButtonGroup\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"KeyTip\" /&gt;" +
					"\r\n              &lt;property name=\"UserDefine\"&gt;None&lt;/property&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"Id\"&gt;1000000019&lt;/property&gt;" +
					"\r\n              &lt;property name=\"Visibility\"&gt;Always&lt;/property&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"PopupMenuAlignment\"&gt;Default&lt;/property&gt;" +
					"\r\n              &lt;property name=\"CloseButtonAffectAllTabs\"&gt;true&lt;/property&gt;" +
					"\r\n              &lt;property name=\"RightToLeft\"&gt;Default&lt;/property&gt;" +
					"\r\n              &lt;property name=\"TransparentEditorsMode\"&gt;Default&lt;/property&gt;" +
					"\r\n              &lt;property name=\"ShowFullMenus\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"ShowFullMenusAfterDelay\"&gt;true&lt;/property&gt;" +
					"\r\n              &lt;property name=\"ShowShortcutInScreenTips\"&gt;true&lt;/property&gt;" +
					"\r\n              &lt;property name=\"ShowScreenTipsInToolbars\"&gt;true&lt;/property&gt;" +
					"\r\n              &lt;property name=\"LargeIcons\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"MenuAnimationType\"&gt;System&lt;/property&gt;" +
					"\r\n              &lt;property name=\"Bars\" iskey=\"true\" value=\"3\"&gt;" +
					"\r\n              &lt;property name=\"Item1\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"OptionsBar\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"MinHeight\"&gt;0&lt;/property&gt;" +
					"\r\n              &lt;property name=\"DistanceBetweenItems\"&gt;0&lt;/property&gt;" +
					"\r\n              &lt;property name=\"AutoPopupMode\"&gt;Default&lt;/property&gt;" +
					"\r\n              &lt;property name=\"DrawBorder\"&gt;true&lt;/property&gt;" +
					"\r\n              &lt;property name=\"AllowCollapse\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"BarState\"&gt;Expanded&lt;/property&gt;" +
					"\r\n              &lt;property name=\"AllowDelete\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"AllowRename\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"AllowQuickCustomization\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"DisableClose\"&gt;true&lt;/property&gt;" +
					"\r\n              &lt;property name=\"DisableCustomization\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"DrawDragBorder\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"DrawSizeGrip\"&gt;true&lt;/property&gt;" +
					"\r\n              &lt;property name=\"Hidden\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"MultiLine\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"RotateWhenVertical\"&gt;true&lt;/property&gt;" +
					"\r\n              &lt;property name=\"UseWholeRow\"&gt;true&lt;/property&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"FloatSize\"&gt;@1,Width=0@1,Height=0&lt;/property&gt;" +
					"\r\n              &lt;property name=\"FloatLocation\"&gt;@1,X=0@1,Y=0&lt;/property&gt;" +
					"\r\n              &lt;property name=\"BarName\"&gt;Tools&lt;/property&gt;" +
					"\r\n              &lt;property name=\"Visible\"&gt;true&lt;/property&gt;" +
					"\r\n              &lt;property name=\"DockStyle\"&gt;Top&lt;/property&gt;" +
					"\r\n              &lt;property name=\"StandaloneBarDockControlName\" /&gt;" +
					"\r\n              &lt;property name=\"DockRow\"&gt;0&lt;/property&gt;" +
					"\r\n              &lt;property name=\"DockCol\"&gt;0&lt;/property&gt;" +
					"\r\n              &lt;property name=\"Offset\"&gt;0&lt;/property&gt;" +
					"\r\n              &lt;property name=\"ItemLinks\" iskey=\"true\" value=\"4\"&gt;" +
					"\r\n              &lt;property name=\"Item1\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"AllowCollapseInSimplifiedRibbon\"&gt;true&lt;/property&gt;" +
					"\r\n              &lt;property name=\"IsMerged\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"IsPageGroupContentToolbarButtonLink\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"GalleryLinkIndex\"&gt;-1&lt;/property&gt;" +
					"\r\n              &lt;property name=\"PageGroupName\" /&gt;" +
					"\r\n              &lt;property name=\"IsGalleryToolbarItemLink\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"GalleryBarItemName\" /&gt;" +
					"\r\n              &lt;property name=\"ItemId\"&gt;1000000003&lt;/property&gt;" +
					"\r\n              &lt;property name=\"ClickCount\"&gt;0&lt;/property&gt;" +
					"\r\n              &lt;property name=\"UserWidth\"&gt;0&lt;/property&gt;" +
					"\r\n              &lt;property name=\"UserEditWidth\"&gt;0&lt;/property&gt;" +
					"\r\n              &lt;property name=\"UserCaption\" /&gt;" +
					"\r\n              &lt;property name=\"UserRibbonStyle\"&gt;Default&lt;/property&gt;" +
					"\r\n              &lt;property name=\"UserAlignment\"&gt;Default&lt;/property&gt;" +
					"\r\n              &lt;property name=\"UserPaintStyle\"&gt;Standard&lt;/property&gt;" +
					"\r\n              &lt;property name=\"RecentIndex\"&gt;-1&lt;/property&gt;" +
					"\r\n              &lt;property name=\"Visible\"&gt;true&lt;/property&gt;" +
					"\r\n              &lt;property name=\"MostRecentlyUsed\"&gt;true&lt;/property&gt;" +
					"\r\n              &lt;property name=\"ImageIndex\"&gt;-1&lt;/property&gt;" +
					"\r\n              &lt;property name=\"BeginGroup\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"ActAsButtonGroup\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"KeyTip\" /&gt;" +
					"\r\n              &lt;property name=\"UserDefine\"&gt;None&lt;/property&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"Item2\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"EditWidth\"&gt;200&lt;/property&gt;" +
					"\r\n              &lt;property name=\"Width\"&gt;200&lt;/property&gt;" +
					"\r\n              &lt;property name=\"AllowCollapseInSimplifiedRibbon\"&gt;true&lt;/property&gt;" +
					"\r\n              &lt;property name=\"IsMerged\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"IsPageGroupContentToolbarButtonLink\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"GalleryLinkIndex\"&gt;-1&lt;/property&gt;" +
					"\r\n              &lt;property name=\"PageGroupName\" /&gt;" +
					"\r\n              &lt;property name=\"IsGalleryToolbarItemLink\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"GalleryBarItemName\" /&gt;" +
					"\r\n              &lt;property name=\"ItemId\"&gt;1000000006&lt;/property&gt;" +
					"\r\n              &lt;property name=\"ClickCount\"&gt;0&lt;/property&gt;" +
					"\r\n              &lt;property name=\"UserWidth\"&gt;0&lt;/property&gt;" +
					"\r\n              &lt;property name=\"UserEditWidth\"&gt;0&lt;/property&gt;" +
					"\r\n              &lt;property name=\"UserCaption\" /&gt;" +
					"\r\n              &lt;property name=\"UserRibbonStyle\"&gt;Default&lt;/property&gt;" +
					"\r\n              &lt;property name=\"UserAlignment\"&gt;Default&lt;/property&gt;" +
					"\r\n              &lt;property name=\"UserPaintStyle\"&gt;Standard&lt;/property&gt;" +
					"\r\n              &lt;property name=\"RecentIndex\"&gt;-1&lt;/property&gt;" +
					"\r\n              &lt;property name=\"Visible\"&gt;true&lt;/property&gt;" +
					"\r\n              &lt;property name=\"MostRecentlyUsed\"&gt;true&lt;/property&gt;" +
					"\r\n              &lt;property name=\"ImageIndex\"&gt;-1&lt;/property&gt;" +
					"\r\n              &lt;property name=\"BeginGroup\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"ActAsButtonGroup\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"KeyTip\" /&gt;" +
					"\r\n              &lt;property name=\"UserDefine\"&gt;None&lt;/property&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"Item3\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"AllowCollapseInSimplifiedRibbon\"&gt;true&lt;/property&gt;" +
					"\r\n              &lt;property name=\"IsMerged\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"IsPageGroupContentToolbarButtonLink\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"GalleryLinkIndex\"&gt;-1&lt;/property&gt;" +
					"\r\n              &lt;property name=\"PageGroupName\" /&gt;" +
					"\r\n              &lt;property name=\"IsGalleryToolbarItemLink\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"GalleryBarItemName\" /&gt;" +
					"\r\n              &lt;property name=\"ItemId\"&gt;1000000004&lt;/property&gt;" +
					"\r\n              &lt;property name=\"ClickCount\"&gt;0&lt;/property&gt;" +
					"\r\n              &lt;property name=\"UserWidth\"&gt;0&lt;/property&gt;" +
					"\r\n              &lt;property name=\"UserEditWidth\"&gt;0&lt;/property&gt;" +
					"\r\n              &lt;property name=\"UserCaption\" /&gt;" +
					"\r\n              &lt;property name=\"UserRibbonStyle\"&gt;Default&lt;/property&gt;" +
					"\r\n              &lt;property name=\"UserAlignment\"&gt;Default&lt;/property&gt;" +
					"\r\n              &lt;property name=\"UserPaintStyle\"&gt;Standard&lt;/property&gt;" +
					"\r\n              &lt;property name=\"Width\"&gt;0&lt;/property&gt;" +
					"\r\n              &lt;property name=\"RecentIndex\"&gt;-1&lt;/property&gt;" +
					"\r\n              &lt;property name=\"Visible\"&gt;true&lt;/property&gt;" +
					"\r\n              &lt;property name=\"MostRecentlyUsed\"&gt;true&lt;/property&gt;" +
					"\r\n              &lt;property name=\"ImageIndex\"&gt;-1&lt;/property&gt;" +
					"\r\n              &lt;property name=\"BeginGroup\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"ActAsButtonGroup\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"KeyTip\" /&gt;" +
					"\r\n              &lt;property name=\"UserDefine\"&gt;None&lt;/property&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"Item4\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"AllowCollapseInSimplifiedRibbon\"&gt;true&lt;/property&gt;" +
					"\r\n              &lt;property name=\"IsMerged\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"IsPageGroupContentToolbarButtonLink\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"GalleryLinkIndex\"&gt;-1&lt;/property&gt;" +
					"\r\n              &lt;property name=\"PageGroupName\" /&gt;" +
					"\r\n              &lt;property name=\"IsGalleryToolbarItemLink\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"GalleryBarItemName\" /&gt;" +
					"\r\n              &lt;property name=\"ItemId\"&gt;1000000019&lt;/property&gt;" +
					"\r\n              &lt;property name=\"ClickCount\"&gt;0&lt;/property&gt;" +
					"\r\n              &lt;property name=\"UserWidth\"&gt;0&lt;/property&gt;" +
					"\r\n              &lt;property name=\"UserEditWidth\"&gt;0&lt;/property&gt;" +
					"\r\n              &lt;property name=\"UserCaption\" /&gt;" +
					"\r\n              &lt;property name=\"UserRibbonStyle\"&gt;Default&lt;/property&gt;" +
					"\r\n              &lt;property name=\"UserAlignment\"&gt;Default&lt;/property&gt;" +
					"\r\n              &lt;property name=\"UserPaintStyle\"&gt;Standard&lt;/property&gt;" +
					"\r\n              &lt;property name=\"Width\"&gt;0&lt;/property&gt;" +
					"\r\n              &lt;property name=\"RecentIndex\"&gt;-1&lt;/property&gt;" +
					"\r\n              &lt;property name=\"Visible\"&gt;true&lt;/property&gt;" +
					"\r\n              &lt;property name=\"MostRecentlyUsed\"&gt;true&lt;/property&gt;" +
					"\r\n              &lt;property name=\"ImageIndex\"&gt;-1&lt;/property&gt;" +
					"\r\n              &lt;property name=\"BeginGroup\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"ActAsButtonGroup\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"KeyTip\" /&gt;" +
					"\r\n              &lt;property name=\"UserDefine\"&gt;None&lt;/property&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"Item2\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"OptionsBar\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"MinHeight\"&gt;0&lt;/property&gt;" +
					"\r\n              &lt;property name=\"DistanceBetweenItems\"&gt;0&lt;/property&gt;" +
					"\r\n              &lt;property name=\"AutoPopupMode\"&gt;Default&lt;/property&gt;" +
					"\r\n              &lt;property name=\"DrawBorder\"&gt;true&lt;/property&gt;" +
					"\r\n              &lt;property name=\"AllowCollapse\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"BarState\"&gt;Expanded&lt;/property&gt;" +
					"\r\n              &lt;property name=\"AllowDelete\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"AllowRename\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"AllowQuickCustomization\"&gt;true&lt;/property&gt;" +
					"\r\n              &lt;property name=\"DisableClose\"&gt;true&lt;/property&gt;" +
					"\r\n              &lt;property name=\"DisableCustomization\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"DrawDragBorder\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"DrawSizeGrip\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"Hidden\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"MultiLine\"&gt;true&lt;/property&gt;" +
					"\r\n              &lt;property name=\"RotateWhenVertical\"&gt;true&lt;/property&gt;" +
					"\r\n              &lt;property name=\"UseWholeRow\"&gt;true&lt;/property&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"FloatSize\"&gt;@1,Width=0@1,Height=0&lt;/property&gt;" +
					"\r\n              &lt;property name=\"FloatLocation\"&gt;@1,X=0@1,Y=0&lt;/property&gt;" +
					"\r\n              &lt;property name=\"BarName\"&gt;Main menu&lt;/property&gt;" +
					"\r\n              &lt;property name=\"Visible\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"DockStyle\"&gt;Top&lt;/property&gt;" +
					"\r\n              &lt;property name=\"StandaloneBarDockControlName\" /&gt;" +
					"\r\n              &lt;property name=\"DockRow\"&gt;1&lt;/property&gt;" +
					"\r\n              &lt;property name=\"DockCol\"&gt;0&lt;/property&gt;" +
					"\r\n              &lt;property name=\"Offset\"&gt;0&lt;/property&gt;" +
					"\r\n              &lt;property name=\"ItemLinks\" iskey=\"true\" value=\"0\" /&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"Item3\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"OptionsBar\" isnull=\"true\" iskey=\"true\"&gt;" +
					"\r\n              &lt;property name=\"MinHeight\"&gt;0&lt;/property&gt;" +
					"\r\n              &lt;property name=\"DistanceBetweenItems\"&gt;0&lt;/property&gt;" +
					"\r\n              &lt;property name=\"AutoPopupMode\"&gt;Default&lt;/property&gt;" +
					"\r\n              &lt;property name=\"DrawBorder\"&gt;true&lt;/property&gt;" +
					"\r\n              &lt;property name=\"AllowCollapse\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"BarState\"&gt;Expanded&lt;/property&gt;" +
					"\r\n              &lt;property name=\"AllowDelete\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"AllowRename\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"AllowQuickCustomization\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"DisableClose\"&gt;true&lt;/property&gt;" +
					"\r\n              &lt;property name=\"DisableCustomization\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"DrawDragBorder\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"DrawSizeGrip\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"Hidden\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"MultiLine\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"RotateWhenVertical\"&gt;true&lt;/property&gt;" +
					"\r\n              &lt;property name=\"UseWholeRow\"&gt;true&lt;/property&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;property name=\"FloatSize\"&gt;@1,Width=0@1,Height=0&lt;/property&gt;" +
					"\r\n              &lt;property name=\"FloatLocation\"&gt;@1,X=0@1,Y=0&lt;/property&gt;" +
					"\r\n              &lt;property name=\"BarName\"&gt;Status bar&lt;/property&gt;" +
					"\r\n              &lt;property name=\"Visible\"&gt;false&lt;/property&gt;" +
					"\r\n              &lt;property name=\"DockStyle\"&gt;Bottom&lt;/property&gt;" +
					"\r\n              &lt;property name=\"StandaloneBarDockControlName\" /&gt;" +
					"\r\n              &lt;property name=\"DockRow\"&gt;0&lt;/property&gt;" +
					"\r\n              &lt;property name=\"DockCol\"&gt;0&lt;/property&gt;" +
					"\r\n              &lt;property name=\"Offset\"&gt;0&lt;/property&gt;" +
					"\r\n              &lt;property name=\"ItemLinks\" iskey=\"true\" value=\"0\" /&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;/property&gt;" +
					"\r\n              &lt;/XtraSerializer&gt;" +
					"\r\n            </GridFilterLayout>" +
					"\r\n\r\n" +
					"\r\n                <ParameterEx>" +
					"\r\n                  <Table TableName=\",{12}\"/>" +
					"\r\n                  <Relation>" +
					"\r\n                    <DataSources>" +
					"\r\n                      <DataSource Caption=\"Standard ({13})\" Relation=\"{14}=?\" Filter=\"\" Field=\"{15}\" Serializing=\"WNRmQgKquuTRTHTpKtQp3CWJiWfIBEXLp71N/o35N54=\" Id=\"{16}\">" +
					"\r\n                        <ForeignKeyCreationDefinitions/>" +
					"\r\n                      </DataSource>" +
					"\r\n                    </DataSources>" +
					"\r\n                  </Relation>" +
					"\r\n                  <ParentGrid MasterTableControl=\"{17}:{18}\"/>" +
					"\r\n                  <GridOptions GridConfiguration=\"&lt;?xml version=&quot;1.0&quot; encoding=&quot;utf-16&quot;?&gt;" +
					"\r\n                    &lt;GridConfiguration xmlns:xsi=&quot;http://www.w3.org/2001/XMLSchema-instance&quot; xmlns:xsd=&quot;http://www.w3.org/2001/XMLSchema&quot;&gt;" +
					"\r\n                      &lt;Caption&gt;{19}&lt;/Caption&gt;" +
					"\r\n                      &lt;ShowAutoFilterRow&gt;true&lt;/ShowAutoFilterRow&gt;" +
					"\r\n                      &lt;ShowColumnFilters&gt;true&lt;/ShowColumnFilters&gt;" +
					"\r\n                      &lt;AllowGroup&gt;false&lt;/AllowGroup&gt;" +
					"\r\n                      &lt;ShowSearchRow&gt;false&lt;/ShowSearchRow&gt;" +
					"\r\n                      &lt;ApplyChangesToSorting&gt;false&lt;/ApplyChangesToSorting&gt;" +
					"\r\n                      &lt;ShowFooter&gt;false&lt;/ShowFooter&gt;" +
					"\r\n                      &lt;ShowGroupFooter&gt;false&lt;/ShowGroupFooter&gt;" +
					"\r\n                      &lt;ShowGroupPanel&gt;false&lt;/ShowGroupPanel&gt;" +
					"\r\n                      &lt;ColumnBestFit&gt;true&lt;/ColumnBestFit&gt;" +
					"\r\n                      &lt;EnablePrinting&gt;false&lt;/EnablePrinting&gt;" +
					"\r\n                      &lt;EnableExcelExport&gt;false&lt;/EnableExcelExport&gt;" +
					"\r\n                      &lt;ToolbarEditable&gt;true&lt;/ToolbarEditable&gt;" +
					"\r\n                      &lt;ToolbarVisible&gt;true&lt;/ToolbarVisible&gt;" +
					"\r\n                      &lt;DisableAddNewRecord&gt;false&lt;/DisableAddNewRecord&gt;" +
					"\r\n                      &lt;DisableDeleteRecord&gt;false&lt;/DisableDeleteRecord&gt;" +
					"\r\n                      &lt;DisableDoubleClickRecord&gt;false&lt;/DisableDoubleClickRecord&gt;" +
					"\r\n                      &lt;DisableEditRecord&gt;false&lt;/DisableEditRecord&gt;" +
					"\r\n                    &lt;/GridConfiguration&gt;\" GridName=\"{20}:{21}\"/>" +
					"\r\n                </ParameterEx>" +
					"\r\n              </Component>" +
					"\r\n            </Component>" +
					"\r\n          </Component>" +
					"\r\n        </Component>" +
					"\r\n      </Component>" +
					"\r\n    </Component>", ts, Caption2, ts, Position, dataSourceGuid, Position, Faktura,
					Faktura, Faktura, PositionLinkField.LogicalName, PositionLinkField.LogicalName, PositionLinkField.LogicalName, Position,
					Caption1, PositionLinkField.LogicalName, PositionLinkField.ID, dataSourceGuid, Faktura, FakturaGuid, Caption2, Position, PositionGuid);

			
			// CreateDocumentFragment ties the fragment to xml, so the returned node can be
			// appended to that same document directly.
			XmlDocumentFragment docFragment = xml.CreateDocumentFragment();
			// InnerXml parses code and viewXml as one piece, since only their concatenation is
			// well formed. The escaped markup inside GridLayout, GridFilterLayout and the
			// GridConfiguration attribute is read back as text or attribute values, not as child
			// elements.
			docFragment.InnerXml = code+ viewXml;
			// The caller receives a fragment whose only child is the finished TabItem component.
			return docFragment;
		}

		/// <summary>
		/// This builds the three-part tab used by CreateCobraView. The invoice part fills one pane
		/// of an outer splitter, and the other pane holds a second splitter with Orientation
		/// Horizontal that contains the line part followed by the charge part. All grid markup
		/// comes from the ViewTable builders; this method supplies only the containers. The line
		/// and charge builders both receive Caption1, Rechnung and RechnungGuid, the invoice table
		/// and Guid that CreateCobraView also wrote into the line and charge DataSource entries.
		/// </summary>
		private static XmlNode RechnungPositionCharge(XmlDocument xml, string Caption1, string Rechnung, FieldInfo RechnungLinkField, Guid RechnungGuid, string Caption2, string Position, FieldInfo PositionLinkField, Guid PositionGuid, string Caption3, string Charge, FieldInfo ChargeLinkField, Guid ChargeGuid)
		{

			// code holds the outer containers and the invoice frame, and code1 holds the pane with
			// the line and charge parts. They are parsed together below, because neither is well
			// formed alone.
			string ts, code;
			// Both splitters in this tab use the same timestamp in their SettingsKey; the inner one
			// adds "_2", so the keys stay unique.
			ts = DateTime.Now.ToString("yyyyMMddHHmmssff");
			// This opens the TabItem, captioned with the invoice display name, and the outer
			// Splitter, and leaves both open. The Frame around the invoice part is closed at the
			// end of this string. Caption1 is placed in an attribute without escaping, so a double
			// quote, & or < in it makes the parse below fail.
			code = "<Component Type=\"TabItem\" Caption=\"" + Caption1 + "\">" +
					"\r\n            <Component Type=\"Splitter\" Position=\"0\" SplitterPadding=\"0\" SettingsKey=\"Split" + ts + "\">" +
					"\r\n            <Component Type=\"Frame\">" +
					ViewTable.RechnungSuperid(Caption1, Rechnung, RechnungLinkField, RechnungGuid) +
					"</Component>";

			// This opens the second Frame and the inner Splitter. The four closing tags at the end
			// close, in order, the inner Splitter, this Frame, and the outer Splitter and TabItem
			// from code, so code + code1 leaves nothing open. Adding a nested element to either
			// string means changing this count to match.
			string code1 = "<Component Type=\"Frame\">" +
						   "\r\n            <Component Type=\"Splitter\" Orientation=\"Horizontal\" Position=\"0\" SplitterPadding=\"0\" SettingsKey=\"Split" + ts + "_2\">" +
						   ViewTable.PositionSuperid(Caption2, Position, PositionLinkField, PositionGuid, Caption1, Rechnung, RechnungGuid) +
						   ViewTable.ChargeSuperid(Caption3, Charge, ChargeLinkField, ChargeGuid, Caption1, Rechnung, RechnungGuid) +
						   "</Component>" +
						   "\r\n            </Component>" +
						   "\r\n            </Component>" +
						   "\r\n            </Component>";
			// The fragment is owned by xml, so CreateCobraView can append it to the same document.
			XmlDocumentFragment docFragment = xml.CreateDocumentFragment();
			// The markup is parsed only here, so an unbalanced string or malformed output from a
			// ViewTable builder throws an XmlException before the view document is touched.
			docFragment.InnerXml = code + code1;
			// The caller receives a fragment whose single child is the TabItem; appending it moves
			// that child into place.
			return docFragment;
		}

		/// <summary>
		/// Returns the element that holds the tabs, found as the parent of the first Component with
		/// Type TabItem in document order, or null when there is none. Document order lists an
		/// element before its descendants, so the first match is never nested inside another
		/// TabItem.
		/// </summary>
		internal static XmlNode GetFirstTab(XmlDocument xml)
		{
			// The XPath matches at any depth, and both the attribute name and the value are
			// compared case-sensitively, so Type="tabitem" does not match.
			XmlNodeList tabNodes = xml.SelectNodes("//Component[@Type='TabItem']");

			// Only the first element of the list is read: the loop returns on its first pass, and
			// an empty list skips straight to the null return.
			foreach (XmlNode node in tabNodes)
			{
				// The parent is returned instead of the TabItem itself, so the caller appends the
				// new tab beside the existing ones rather than inside one.
				return node.ParentNode;
			}
			// null tells CreateCobraView that the view has no place for the new tab.
			return null;
		}

		/// <summary>
		/// Returns the MasterTableControl value of the first ParentGrid under a ParameterEx element
		/// whose value contains ADDRESSES, or an empty string. The test is a case-sensitive
		/// substring search: ADDRESSES:xyz matches, and so would a longer name that merely contains
		/// ADDRESSES, while addresses:xyz does not.
		/// </summary>
		internal static string GetMasterTable(XmlDocument xml)
		{
			// The [@MasterTableControl] predicate keeps only elements that carry the attribute, so
			// the attribute lookup in the loop always finds it.
			XmlNodeList parentGrids = xml.SelectNodes("//ParameterEx/ParentGrid[@MasterTableControl]");

			// Nodes are visited in document order and the first match wins. With ParentGrids
			// INVOICE:a and then ADDRESSES:b, the result is ADDRESSES:b.
			foreach (XmlNode node in parentGrids)
			{
				// MasterTableControl-Attribut auslesen
				string masterTable = node.Attributes["MasterTableControl"].Value;

				if (masterTable.Contains("ADDRESSES"))
				{
					// The value is returned whole, including the table prefix and everything after
					// the colon, and goes unchanged into the invoice DataSource entry.
					return masterTable;
				}
			}
			// An empty string rather than null lets DataSources write MasterTableControl="" as an
			// ordinary attribute value.
			return "";
		}

		/// <summary>
		/// Appends one new DataSource element to the DataSources child of the view's Root element,
		/// with TableName set to the table name behind a leading comma and MasterTableControl set
		/// as given. For table INVOICES and master INVOICES:g, the new element is DataSource
		/// TableName=",INVOICES" MasterTableControl="INVOICES:g". No existing entry for the same
		/// table is looked for, so repeated calls add more entries.
		/// </summary>
		internal static void DataSources(XmlDocument xml, string table, string masterTable)
		{
			// SelectSingleNode returns the first DataSources element whose parent is an element
			// named Root, at any depth. The view is expected to contain one.
			XmlNode parentNode = xml.SelectSingleNode("//Root/DataSources");

			// The new element has no namespace and is owned by xml, so it can be appended without
			// importing.
			XmlElement newDataSource = xml.CreateElement("DataSource");
			// The leading comma matches the form the Table components in this class use for
			// TableName, such as ",{12}" in RechnungPosition.
			newDataSource.SetAttribute("TableName", "," + table);
			// The value is used verbatim, and an empty string gives an empty attribute, not a
			// missing one.
			newDataSource.SetAttribute("MasterTableControl", masterTable);

			// Each entry goes after the existing ones, so the entries follow the order of the
			// calls in CreateCobraView: invoice, then line, then charge.
			parentNode.AppendChild(newDataSource);
		}
	}
}
