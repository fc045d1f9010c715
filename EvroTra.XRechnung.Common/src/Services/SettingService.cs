/*
 * Fills the selection lists of an invoice-settings editor from the database schema. Each public
 * Set... method takes the editor's combo boxes and assigns ItemsSource lists built by private
 * helpers. Those helpers resolve IDatabaseSchema from the container on every call and filter a
 * table's fields by FieldType. Most field lists start with a blank entry, and fields whose logical
 * name ends in "}1" are labelled "Virtuell" and left out unless asked for. The class also reads
 * and writes the last chosen setting id in a per-user INI file, compares two settings objects
 * property by property, and builds the placeholder tree and filter fields. Besides SystemPath it
 * keeps no state, so the Set... calls can run in any order once the caller knows the invoice and
 * line table names.
 */
using Cobra.Common;
using Cobra.Common.Database.Schema;
using Cobra.Common.Database.Interfaces;
using Cobra.Common.SelectionListManager.Classes;
using Cobra.Common.SelectionListManager.Interfaces;
using Cobra.Common.UnitOfWorkManagement;
using Cobra.Common.UserManagement;
using EvroTra.XRechnung.Common.Editor.XRechnung;
using EvroTra.XRechnung.Common.Handler;
using EvroTra.XRechnung.Common.Model;
using DevExpress.Xpf.Core.FilteringUI;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;
using s2industries.ZUGFeRD;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Media.Imaging;
using DataType = Cobra.Common.Database.BusinessObjects.Schema.FieldType;
using Image = System.Windows.Controls.Image;

namespace EvroTra.XRechnung.Common.Services
{
  /// <summary>
  /// Every list is built fresh from the schema on each call, so two boxes never share one list
  /// instance.
  /// </summary>
  public class SettingService
  {
    /// <summary>
    /// Holds every FieldType value. It serves as the type filter for the order-by boxes, where a
    /// field of any type may be chosen.
    /// </summary>
    public static readonly DataType[] AllFieldType = Enum.GetValues(typeof(DataType)).Cast<DataType>().ToArray();

    /// <summary>
    /// Read from CobraMain.SystemPath when the instance is created, so a later change there is not
    /// seen by this instance.
    /// </summary>
    public string SystemPath { get; private set; } = CobraMain.SystemPath;
   
    /// <summary>
    /// Chooses which tables GetTableItemSource lists. Adresse has no branch there, so it yields
    /// only the blank entry.
    /// </summary>
    public enum Table
    {
      Rechnung,
      Position,
      Adresse
    }

    /// <summary>
    /// For Rechnung it lists all business-object and other independent tables. For Position it
    /// lists the child tables of the table named by `table`, leaving out logical tables; `table` is
    /// read only in that case. Each item shows "DisplayName [LogicalName]" and stores the logical
    /// name; for example, a table shown as "Rechnungen" with logical name INVOICES appears as
    /// "Rechnungen [INVOICES]".
    /// </summary>
    public List<ComboBoxItem> GetTableItemSource(Table type, string table)
    {
      // The blank first item gives the box an empty choice. It is present even when the schema
      // lookup fails.
      List<ComboBoxItem> source = new List<ComboBoxItem>{new ComboBoxItem()};
      try
      {
        List<TableInfo> tables = new List<TableInfo>();
        IDatabaseSchema db = CobraMain.Container.ResolveType<IDatabaseSchema>();
        if (type == Table.Rechnung)
          tables = db.GetTables().Where(x=> x.GetTableType == Cobra.Common.Database.BusinessObjects.Schema.TableType.BusinessObject || x.GetTableType == Cobra.Common.Database.BusinessObjects.Schema.TableType.OtherIndependentTable).OrderBy(x=> x.DisplayName).ToList();
        else if (type == Table.Position)
        {
          TableInfo parent = db.GetTableByLogicalName(table);
          // If the parent name is unknown, the call here may throw. The catch below then leaves
          // just the blank entry.
          tables = db.GetAllChildTables(parent).Where(x=> x.GetTableType != Cobra.Common.Database.BusinessObjects.Schema.TableType.LogicalTable).OrderBy(x=> x.DisplayName).ToList();
        }
        foreach (var tableInfo in tables)
        {
          source.Add(new ComboBoxItem() {Display = tableInfo.DisplayName + " [" + tableInfo.LogicalName + "]", Value = tableInfo.LogicalName});
        }
      }
      catch (Exception exception)
      {
        // On any failure the error is only logged, and the caller gets the blank entry plus
        // whatever items were already added.
        LoggerHandler.Exception(nameof(GetTableItemSource), exception);
      }
      return source;
    }

    /// <summary>
    /// Returns the fields of `table` whose type is in fieldTypes, sorted by display name. With a
    /// filter, it appends the fields whose display name contains the filter text after those. When
    /// virtuell is false, fields whose logical name ends in "}1" are dropped. An empty or unknown
    /// table name gives only the blank entry.
    /// </summary>
    private List<ComboBoxItem> GetFieldSource(string table, DataType[] fieldTypes, Boolean virtuell, string filter = null)
    {
      List<ComboBoxItem> source = new List<ComboBoxItem> {new ComboBoxItem()};
      try
      {
        if (!string.IsNullOrEmpty(table))
        {
          IDatabaseSchema db = CobraMain.Container.ResolveType<IDatabaseSchema>();
          TableInfo tableInfo = db.GetTableByLogicalName(table);
          if (tableInfo != null)
          {
            List<FieldInfo> fields = tableInfo.FieldCollection.Where(w => fieldTypes.Any(a => a == w.Type)).OrderBy(x => x.DisplayName).ToList();
            if (!string.IsNullOrEmpty(filter))
            {
              // string.Contains compares ordinally, so the filter is case-sensitive. Name matches
              // are taken from all fields, whatever their type.
              List<FieldInfo> byName = tableInfo.FieldCollection.Where(w => w.DisplayName.Contains(filter)).OrderBy(x=> x.DisplayName).ToList();
              // Except removes the fields already picked by type, and it also returns each
              // remaining field once. The result is the type matches in name order, followed by
              // the extra name matches in name order.
              fields.AddRange(byName?.Except(fields));
            }

            foreach (FieldInfo x in fields)
            {
              // Example: the field "Datum" with logical name DATE in table INVOICES shows as
              // "Datum [INVOICES.DATE]". A logical name ending in "}1" shows "Virtuell" in its
              // place, while Value still carries the full logical name.
              ComboBoxItem temp = new ComboBoxItem() {Display = x.DisplayName + " [" + x.Table.LogicalName + "." + (!x.LogicalName.EndsWith("}1") ? x.LogicalName : "Virtuell") + "]", Value = x.LogicalName};
              Boolean notVirtuell = !x.LogicalName.EndsWith("}1");
              // The non-short-circuit | gives the same result as || here. A virtual field is added
              // only when virtuell is true.
              if (virtuell | notVirtuell)
              {
                source.Add(temp);
              }
            }
          }
        }
      }
      catch (Exception exception)
      {
        LoggerHandler.Exception("GetFieldSource", exception);
      }
      return source;
    }

    /// <summary>
    /// Works like GetFieldSource but keeps only relation fields of `table` whose target lies in
    /// parentTable, for example the link from a line table to its invoice table. Both names must be
    /// non-empty, or only the blank entry is returned.
    /// </summary>
    private List<ComboBoxItem> GetPositionFieldSource(string table, string parentTable, DataType[] fieldTypes, Boolean virtuell, string filter = null)
    {
      List<ComboBoxItem> source = new List<ComboBoxItem> { new ComboBoxItem() };
      try
      {
        if (!string.IsNullOrEmpty(table) && !string.IsNullOrEmpty(parentTable))
        {
          IDatabaseSchema db = CobraMain.Container.ResolveType<IDatabaseSchema>();
          TableInfo tableInfo = db.GetTableByLogicalName(table);
          if (tableInfo != null)
          {
            // The type filter runs first, so the callers here pass Lookup and Connection to get
            // relation fields only.
            List<FieldInfo> fields = tableInfo.FieldCollection.Where(w => fieldTypes.Any(a => a == w.Type)).OrderBy(x => x.DisplayName).ToList();
            if (!string.IsNullOrEmpty(filter))
            {
              List<FieldInfo> byName = tableInfo.FieldCollection.Where(w => w.DisplayName.Contains(filter)).OrderBy(x => x.DisplayName).ToList();
              fields.AddRange(byName?.Except(fields));
            }

            foreach (FieldInfo x in fields)
            {
              // Keeps only fields whose parent field belongs to parentTable, the table the positions
              // hang off.
              if (x.ParentField?.Table.LogicalName == parentTable)
              {
                ComboBoxItem temp = new ComboBoxItem() { Display = x.DisplayName + " [" + x.Table.LogicalName + "." + (!x.LogicalName.EndsWith("}1") ? x.LogicalName : "Virtuell") + "]", Value = x.LogicalName };
                Boolean notVirtuell = !x.LogicalName.EndsWith("}1");
                if (virtuell | notVirtuell)
                {
                  source.Add(temp);
                }
              }
            }
          }
        }
      }
      catch (Exception exception)
      {
        LoggerHandler.Exception("GetFieldSource", exception);
      }
      return source;
    }

    /// <summary>
    /// Two fixed entries whose stored values are ASC and DESC. Unlike the field lists, there is no
    /// blank entry.
    /// </summary>
    private Object GetSorting()
    {
      return new List<ComboBoxItem>{new ComboBoxItem {Display = "Aufsteigend", Value = "ASC" }, new ComboBoxItem {Display = "Absteigend", Value = "DESC" } };
    }

    /// <summary>
    /// Builds one item per member of the library's CurrencyCodes enum. Both the shown text and the
    /// stored value are the member name, so stored settings depend on those names.
    /// </summary>
    private void SetCurrency(ComboBoxEdit währung)
    {
      CurrencyCodes[] currencies = (CurrencyCodes[])Enum.GetValues(typeof(CurrencyCodes));
      währung.ItemsSource = currencies.Select(currency => new ComboBoxItem { Display = currency.ToString(), Value = currency.ToString() }).ToList();
    }

    /// <summary>
    /// Same pattern as SetCurrency, using the CountryCodes enum.
    /// </summary>
    public void SetCountry(ComboBoxEdit land1)
    {
      CountryCodes[] countries = (CountryCodes[])Enum.GetValues(typeof(CountryCodes));
      land1.ItemsSource = countries.Select(country => new ComboBoxItem { Display = country.ToString(), Value = country.ToString()}).ToList();
    }

    /// <summary>
    /// Reads key "Setting" in section "XRechnung" from the INI file under the user's folder, named
    /// by the current user's short name. Returns null for an empty value and also on any error, so
    /// callers test only for null.
    /// </summary>
    public String GetLastUserFormat()
    {
      String format = "";
      try
      {
        // The user's short name is a folder below UserPath. If that folder is missing, the call
        // below throws, and the result is null.
        string file = Path.Combine(CobraMain.UserPath, CobraMain.UnitOfWorkProvider.DefaultUnitOfWork.UserShortName, INIHandler.file);
        if (!File.Exists(file))
        {
          // Creates an empty file so INIHandler always has a file to open. Dispose is called at
          // once to release the handle the creation holds.
          File.Create(file).Dispose();
        }
        INIHandler iniHandler = new INIHandler(file);
        format = iniHandler.ReadValue("XRechnung", "Setting");
      }
      catch (Exception exception)
      {
        LoggerHandler.Exception(nameof(GetLastUserFormat), exception);
      }
      return (!string.IsNullOrEmpty(format)) ? format : null;
    }

    /// <summary>
    /// Counterpart of GetLastUserFormat, using the same file, section and key. Errors are only
    /// logged, so the caller is not told when the value was not stored.
    /// </summary>
    public void SetLastUserFormat(String id)
    {
      try
      {
        string file = Path.Combine(CobraMain.UserPath, CobraMain.UnitOfWorkProvider.DefaultUnitOfWork.UserShortName, INIHandler.file);
        if (!File.Exists(file))
        {
          File.Create(file).Dispose();
        }

        INIHandler iniHandler = new INIHandler(file);
        // The id is written as given. GetLastUserFormat returns it unchanged on the next read.
        iniHandler.WriteValue("XRechnung", "Setting", id);
      }
      catch (Exception exception)
      {
        LoggerHandler.Exception(nameof(SetLastUserFormat), exception);
      }
    }

    private void SetZahlungsart(ComboBoxEdit zahlungsart)
    {
      // The German text is shown, and the English value is what the setting stores.
      zahlungsart.ItemsSource = new List<ComboBoxItem> { new ComboBoxItem { Display = "SEPA Überweisung", Value = "SEPACreditTransfer" }, new ComboBoxItem { Display = "SEPA Lastschirft", Value = "SEPADirectDebit" } };
    }

    /// <summary>
    /// The target is dynamic, so any control with an ItemsSource property fits. A control without
    /// one fails only at run time. The list offers string, memo and double fields, virtual ones
    /// included, plus the fields reached through the relation named by fk.
    /// </summary>
    public void SetAnsprechpartner2(String table, String fk, dynamic ansprechpartner2)
    {
      ansprechpartner2.ItemsSource = GetRelationFieldSource2(table, fk, new[] {DataType.String,DataType.Memo, DataType.Double}, true);
    }

    /// <summary>
    /// Same as SetAnsprechpartner2 but limited to string fields, with virtual fields left out.
    /// </summary>
    public void SetMandateReference(String table, String fk, dynamic mandateReference)
    {
      mandateReference.ItemsSource = GetRelationFieldSource2(table, fk, new[] {DataType.String}, false);
    }

    /// <summary>
    /// Builds a flat list of tree items. ID is the item's position in the list; a root item carries
    /// its own ID as ParentID, and a child carries its group's ID. Trace: the blank item sits at
    /// position 0. A matching field found while the list holds three items gets ID 3 and ParentID
    /// 3. If the link field comes next, its group gets ID 4, and its children get IDs 5, 6 and so
    /// on, each with ParentID 4. Unlike the other builders, this one has no catch, so schema errors
    /// reach the caller.
    /// </summary>
    private dynamic GetRelationFieldSource2(string table, string linkField, DataType[] fieldTypes, Boolean virtuell)
    {
      // The blank item keeps ComboTreeItem's default ID and ParentID.
      List<ComboTreeItem> source = new List<ComboTreeItem>{new ComboTreeItem()};
      if (!string.IsNullOrEmpty(table))
      {
        IDatabaseSchema db = CobraMain.Container.ResolveType<IDatabaseSchema>();
        TableInfo tableInfo = db.GetTableByLogicalName(table);
        if (tableInfo != null)
        {
          // All fields are walked in display-name order. Type matches become plain entries. Lookup
          // and Connection fields are expanded only when their name equals linkField.
          List<FieldInfo> fields = tableInfo.FieldCollection.OrderBy(x => x.DisplayName).ToList();
          foreach (FieldInfo field in fields)
          {
            if (fieldTypes.Any(a => a == field.Type))
            {
              // ID is taken before the Add. If a virtual field is then skipped, the next item
              // reuses the same ID, so IDs stay equal to list positions.
              ComboTreeItem temp = new ComboTreeItem
              {
                ID = source.Count,
                ParentID = source.Count,
                Value = field.LogicalName ?? "",
                Name = field.DisplayName + " [" + field.Table.LogicalName + "." + (!field.LogicalName.EndsWith("}1") ? field.LogicalName : "Virtuell") + "]"
              };
              Boolean notVirtuell = !field.LogicalName.EndsWith("}1");
              if (virtuell | notVirtuell)
              {
                source.Add(temp);
              }
            }
            else if (field.Type == DataType.Lookup)
            {
              // Only the relation named by linkField is expanded, and only one level deep. Other
              // Lookup and Connection fields are left out entirely.
              if (field.LogicalName == linkField)
              {
                // The group header takes its ID before its children. Each child points to it
                // through ParentID = group.ID.
                ComboTreeItem group = new ComboTreeItem
                {
                  ID = source.Count,
                  ParentID = source.Count,
                  Value = "",
                  Name = field.ParentField.Table.DisplayName + " [" + field.LogicalName + "]"
                };
                // The target table's fields are filtered by the same types as the top level. A
                // relation field without a ParentField makes this line throw.
                List<FieldInfo> parentFields = field.ParentField.Table.FieldCollection.Where(w => fieldTypes.Any(a => a == w.Type)).OrderBy(x => x.DisplayName).ToList();
                if (parentFields.Count > 0)
                {
                  // The group is added only if it has candidate children. If every child is
                  // virtual and virtuell is false, the group still appears, with no children.
                  source.Add(group);
                }
                foreach (FieldInfo x in parentFields)
                {
                  ComboTreeItem child = new ComboTreeItem
                  {
                    ID = source.Count,
                    ParentID = group.ID,
                    Value = field.LogicalName + "." + x.LogicalName,
                    Name = x.DisplayName + " [" + field.LogicalName + "." + (!x.LogicalName.EndsWith("}1") ? x.LogicalName : "Virtuell") + "]"
                  };
                  Boolean notVirtuell = !x.LogicalName.EndsWith("}1");
                  if (virtuell | notVirtuell)
                  {
                    source.Add(child);
                  }
                }
              }
            }
            else if (field.Type == DataType.Connection)
            {
              if (field.LogicalName == linkField)
              {
                ComboTreeItem group = new ComboTreeItem
                {
                  ID = source.Count,
                  ParentID = source.Count,
                  Value = "",
                  Name = field.DisplayName + " [" + field.LogicalName + "]"
                };
                List<FieldInfo> parentFields = field.ParentField.Table.FieldCollection.Where(w => fieldTypes.Any(a => a == w.Type)).OrderBy(x => x.DisplayName).ToList();
                if (parentFields.Count > 0)
                {
                  source.Add(group);
                }

                foreach (FieldInfo x in parentFields)
                {
                  ComboTreeItem child = new ComboTreeItem
                  {
                    ID = source.Count,
                    ParentID = group.ID,
                    Value = field.LogicalName + "." + x.LogicalName,
                    Name = x.DisplayName + " [" + field.LogicalName + "." + (!x.LogicalName.EndsWith("}1") ? x.LogicalName : "Virtuell") + "]"
                  };
                  Boolean notVirtuell = !x.LogicalName.EndsWith("}1");
                  if (virtuell | notVirtuell)
                  {
                    source.Add(child);
                  }
                }
              }
            }
          }
        }
      }
      return source;
    }

    /// <summary>
    /// Compares every public property of item's runtime type except the bookkeeping names below.
    /// Values are compared as trimmed strings, so null, "" and "  " count as equal, and "ABC "
    /// equals "ABC". It returns false at the first difference and true if none is found.
    /// </summary>
    public Boolean IsSame(XRechnung_Setting old, XRechnung_Setting item)
    {
      System.Type type = item.GetType();
      // "Item" is the name C# gives an indexer. Calling GetValue without index arguments would
      // throw for such a property.
      List<string> ignored = new List<string> { "MODIFIEDBY", "DATEMODIFIED", "Version", "OptimisticLockField", "Error", "Item" };
      IEnumerable<System.Reflection.PropertyInfo> props = type.GetProperties().Where(w => !ignored.Contains(w.Name));
      foreach (var p in props)
      {
        // The property is looked up on item's type, so old must be of that type or a subtype for
        // GetValue to succeed.
        string oldValue = type.GetProperty(p.Name).GetValue(old) != null ? type.GetProperty(p.Name).GetValue(old).ToString().Trim() : string.Empty;
        string newValue = type.GetProperty(p.Name).GetValue(item) != null ? type.GetProperty(p.Name).GetValue(item).ToString().Trim() : string.Empty;
        if (oldValue != newValue)
          return false;
      }
      return true;
    }

    /// <summary>
    /// All six boxes read fields of the invoice table, with virtual fields left out. The reference
    /// and attachment boxes take DocumentReference fields, and the date boxes take date and
    /// date-time fields.
    /// </summary>
    public void SetDokument(String table, ComboBoxEdit docRef, ComboBoxEdit dokumentdatum, ComboBoxEdit issuerAssignedID, ComboBoxEdit formattedIssueDateTime, ComboBoxEdit attachment, ComboBoxEdit attachmentDescription )
    {
      docRef.ItemsSource = GetFieldSource(table, new DataType[] { DataType.DocumentReference }, false);
      dokumentdatum.ItemsSource = GetFieldSource(table, new DataType[] { DataType.DataTime, DataType.Date }, false);
      issuerAssignedID.ItemsSource = GetFieldSource(table, new DataType[] { DataType.String }, false);
      formattedIssueDateTime.ItemsSource = GetFieldSource(table, new DataType[] { DataType.Date, DataType.DataTime }, false);
      attachment.ItemsSource = GetFieldSource(table, new DataType[] { DataType.DocumentReference }, false);
      attachmentDescription.ItemsSource = GetFieldSource(table, new DataType[] {DataType.String}, false);
    }

    public void SetKontakteintrag(ComboBoxEdit art, ComboBoxEdit gruppe)
    {
      art.ItemsSource = GetContactArt();
      gruppe.ItemsSource = GetContactGroup();
    }

    /// <summary>
    /// User groups are shown by long name and stored by short name. "Öffentlich" is placed first
    /// and serves as both text and value; there is no blank entry.
    /// </summary>
    private dynamic GetContactGroup()
    {
      CobraUnitOfWork uow = CobraMain.UnitOfWorkProvider.DefaultUnitOfWork;
      IUserManagement userManagement = CobraMain.Container.ResolveType<IUserManagement>();
      var source = userManagement.Groups.Select(x => new ComboBoxItem
      {
        Display = x.Longname, 
        Value = x.Shortname
      }).ToList();
      source.Insert(0, new ComboBoxItem() { Display = "Öffentlich", Value = "Öffentlich" });
      return source;
    }

    /// <summary>
    /// One item per contact type, with its symbol converted for display and its value stored as
    /// text. Symbol must be a Bitmap, or the cast throws.
    /// </summary>
    private dynamic GetContactArt()
    {
      ISelectionListManager selectionListManager = CobraMain.Container.ResolveType<ISelectionListManager>();
      IEnumerable<SymbolDefinition> contactTypes = selectionListManager.GetContactTypes();
      List<ComboBoxItem> source = new List<ComboBoxItem>();
      foreach (SymbolDefinition definition in contactTypes)
      {
        source.Add(new ComboBoxItem
        {
          Image = ConvertToImageSource((Bitmap)definition.Symbol),
          Display = definition.DisplayText,
          Value = definition.Value.ToString()
        });
      }
      return source;
    }

    /// <summary>
    /// Locks the pixels as 32-bit ARGB, which lies in memory as B, G, R, A bytes and so matches
    /// WPF's Bgra32 format. A BitmapSource is then created from the locked buffer. The finally
    /// block unlocks the bitmap even when Create throws.
    /// </summary>
    private System.Windows.Media.ImageSource ConvertToImageSource(Bitmap bitmap)
    {
      System.Drawing.Rectangle rect = new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height);
      System.Drawing.Imaging.BitmapData bitmapData = bitmap.LockBits(rect, System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);

      try
      {
        // With 4 bytes per pixel and no row padding, the buffer size is width × height × 4; for
        // example, a 16×16 symbol gives 1024 bytes.
        int bytes = rect.Width * rect.Height * 4;

        return BitmapSource.Create(
          bitmap.Width,
          bitmap.Height,
          bitmap.HorizontalResolution,
          bitmap.VerticalResolution,
          System.Windows.Media.PixelFormats.Bgra32,
          null,
          bitmapData.Scan0,
          bytes,
          bitmapData.Stride);
      }
      finally
      {
        bitmap.UnlockBits(bitmapData);
      }
    }

    /// <summary>
    /// PbdService decides, for the target and reason boxes, whether each is free text, a fixed
    /// list, or a list that also accepts typed text. Buttons[1] is shown only when a list is set,
    /// so each box needs at least two buttons. A display type not listed leaves that box unchanged,
    /// and the country list is always set.
    /// </summary>
    public void SetPbd(ComboBoxEdit reason, ComboBoxEdit target, ComboBoxEdit country)
    {
      var service = new PbdService();
      country.ItemsSource = service.PbdCountryList();
      switch (service.PbdExportTargetDisplayType())
      {
        case PbdService.DisplayType.Edit:
          target.Buttons[1].Visibility = System.Windows.Visibility.Collapsed;
          target.IsTextEditable = true;
          break;
        case PbdService.DisplayType.DropList:
          target.ItemsSource = service.PbdExportTargetSelectionList();
          target.Buttons[1].Visibility = System.Windows.Visibility.Visible;
          target.IsTextEditable = false;
          break;
        case PbdService.DisplayType.EditDropList:
          target.ItemsSource = service.PbdExportTargetSelectionList();
          target.Buttons[1].Visibility = System.Windows.Visibility.Visible;
          target.IsTextEditable = true;
          break;
      }
      switch (service.PbdExportReasonDisplayType())
      {
        case PbdService.DisplayType.Edit:
          reason.Buttons[1].Visibility = System.Windows.Visibility.Collapsed;
          reason.IsTextEditable = true;
          break;
        case PbdService.DisplayType.DropList:
          reason.ItemsSource = service.PbdExportReasonSelectionList();
          reason.Buttons[1].Visibility = System.Windows.Visibility.Visible;
          reason.IsTextEditable = false;
          break;
        case PbdService.DisplayType.EditDropList:
          reason.ItemsSource = service.PbdExportReasonSelectionList();
          reason.Buttons[1].Visibility = System.Windows.Visibility.Visible;
          reason.IsTextEditable = true;
          break;
      }
    }

    /// <summary>
    /// Builds the tree for a placeholder picker. It holds a "System" node with the template's main
    /// placeholders, a "Benutzerattribute" node with the attribute values, the ADDRESSES table, and
    /// then `table` if it is given and found. Each field inserts "{TableDisplay.FieldDisplay}",
    /// such as "{Kunden.Ort}". Because display names are used, the placeholder text changes when a
    /// display name is renamed.
    /// </summary>
    public dynamic ContactsEntrySource(string table)
    {
      IDatabaseSchema db = CobraMain.Container.ResolveType<IDatabaseSchema>();
      List<ProjectObject> list = new List<ProjectObject>();
      ObservableCollection<ProjectObject> sys = new ObservableCollection<ProjectObject>();
      // "{QR}" is kept out of the System node.
      List<string> placeholders = TemplateHandler.MainPlaceHolder.Where(w => w != "{QR}").ToList();
     
      foreach (string x in placeholders)
      {
        sys.Add(new ProjectObject {Name = x, Value = x});
      }

      ObservableCollection<ProjectObject> sub3 =new ObservableCollection<ProjectObject>();
      list.Add(new ProjectObject {Name = "System", Tasks = sys});
      ObservableCollection<ProjectObject> att = new ObservableCollection<ProjectObject>();
      foreach (var w in TemplateHandler.GetAttributList())
      {
        att.Add(new ProjectObject { Name = w.Value, Value = w.Value });
      }
      ObservableCollection<ProjectObject> sub4 = new ObservableCollection<ProjectObject>();
      list.Add(new ProjectObject { Name = "Benutzerattribute", Tasks = att });


      bool addRelations = true;

      TableInfo addresses = db.GetTableByLogicalName("ADDRESSES");
      if (addresses != null)
      {
        ObservableCollection<ProjectObject> subTable = new ObservableCollection<ProjectObject>();
        foreach (var field in addresses.FieldCollection.OrderBy(x => x.DisplayName))
        {
          ObservableCollection<ProjectObject> subField = new ObservableCollection<ProjectObject>();
          // Relation fields other than SUPERID get one extra level holding the target table's
          // fields, such as "{Kunden.Firma.Ort}". Deeper relations are not expanded.
          if (field.ParentField != null && field.LogicalName != "SUPERID")
          {
            foreach (var parentField in field.ParentField.Table.FieldCollection.OrderBy(x => x.DisplayName))
            {
              subField.Add(new ProjectObject {Name = parentField.DisplayName,Value = "{" + addresses.DisplayName + "." + field.DisplayName + "." + parentField.DisplayName + "}"});
            }
          }
         
          subTable.Add(new ProjectObject { Name = field.DisplayName, Value = "{" + addresses.DisplayName + "." + field.DisplayName + "}", Tasks = subField });
        }
        list.Add(new ProjectObject { Name = addresses.DisplayName, Tasks = subTable });
      }

      // When `table` is ADDRESSES itself, that table appears twice in the tree.
      if (!string.IsNullOrEmpty(table))
      {
        TableInfo mainTable = db.GetTableByLogicalName(table);
        if (mainTable != null)
        {
          ObservableCollection<ProjectObject> subTable = new ObservableCollection<ProjectObject>();
          foreach (var field in mainTable.FieldCollection.OrderBy(x => x.DisplayName))
          {
            ObservableCollection<ProjectObject> subField = new ObservableCollection<ProjectObject>();
            if (field.ParentField != null && field.LogicalName != "SUPERID")
            {
              foreach (var parentField in field.ParentField.Table.FieldCollection.OrderBy(x => x.DisplayName))
              {
                subField.Add(new ProjectObject { Name = parentField.DisplayName, Value = "{" + mainTable.DisplayName + "." + field.DisplayName + "." + parentField.DisplayName + "}" });
              }
            }

            subTable.Add(new ProjectObject { Name = field.DisplayName, Value = "{" + mainTable.DisplayName + "." + field.DisplayName + "}", Tasks = subField });
          }
          list.Add(new ProjectObject { Name = mainTable.DisplayName, Tasks = subTable });
        }
      }
      return list;
    }

    /// <summary>
    /// Adds one tree node under `node` for each field of obj.TableInfo whose type matches. Each new
    /// object copies obj's pattern and appends its own logical name; Value is the dot-joined path,
    /// so pattern [CUSTOMER] plus NAME gives "CUSTOMER.NAME". Relation fields also get their target
    /// table and an empty Tasks collection, so that they can be expanded the same way later.
    /// </summary>
    private List<ProjectObject> AddFieldList(TreeListNode node,ProjectObject obj, DataType[] fieldTypes, Boolean virtuell)
    {
      List<ProjectObject> list = new List<ProjectObject>();
      List<FieldInfo> fields = obj.TableInfo.FieldCollection.Where(w => fieldTypes.Any(a => a == w.Type)).OrderBy(x => x.DisplayName).ToList();
      foreach (var tableInfo in fields)
      {
        Boolean notVirtuell = !tableInfo.LogicalName.EndsWith("}1");
        if (virtuell | notVirtuell)
        {
          ProjectObject temp = new ProjectObject();
          temp.ParentId = obj.Id;
          temp.pattern.AddRange(obj.pattern);
          temp.pattern.Add(tableInfo.LogicalName);
          temp.Value = string.Join(".", temp.pattern) ?? "";
          temp.Name = tableInfo.DisplayName + " [" + temp.Value + "]";
          if (tableInfo.ParentField != null)
          {
            temp.TableInfo = tableInfo.ParentField.Table;
            temp.Tasks = new ObservableCollection<ProjectObject>();
          }
          // Whether the expand button shows follows temp.HasChildNodes.
          node.Nodes.Add(new TreeListNode{Content = temp, IsExpandButtonVisible = temp.HasChildNodes? DevExpress.Utils.DefaultBoolean.True:DevExpress.Utils.DefaultBoolean.False});
        }
      }
      return list;
    }

    /// <summary>
    /// The filter fields are appended to Fields as it stands, so calling this twice adds each field
    /// twice.
    /// </summary>
    public void SetFilterRechnung(String table, FilterBehavior filterBehavior)
    {
      filterBehavior.Fields.AddRange(GetFilterSource(table));
    }

    /// <summary>
    /// Reads all non-virtual fields of `table` in ID order, AllFieldsCollection included. A field
    /// is kept only when SqlService.GetDataTyp returns a non-empty expression for it. Lookup and
    /// Connection fields also add the target table's fields, grouped under the relation's display
    /// name. For a Lookup to ADDRESSES with a NAME field, the FieldName is "ADDRESSES.NAME"; for a
    /// Connection named PARTNER, it is "PARTNER.NAME". A blank or unknown table gives an empty
    /// list.
    /// </summary>
    public static List<FilterField> GetFilterSource(string table)
    {
      List<FilterField> filter = new List<FilterField>();
      if (!string.IsNullOrWhiteSpace(table))
      {
        IDatabaseSchema db = CobraMain.Container.ResolveType<IDatabaseSchema>();
        TableInfo tableInfo = db.GetTableByLogicalName(table);
        if (tableInfo != null)
        {
          List<FieldInfo> fields = tableInfo.AllFieldsCollection.Where(w=>!w.LogicalName.EndsWith("}1")).OrderBy(o=>o.ID).ToList();
          foreach (var field in fields)
          {
            FilterField filterField = new FilterField
            {
              Caption = field.DisplayName,
              FieldName = field.LogicalName,
              FilterMode = ColumnFilterMode.DisplayText,
              ShowAllFilterValues = false,
              UnboundExpression = SqlService.GetDataTyp(table, field.LogicalName)
            };
            if (!string.IsNullOrEmpty(filterField.UnboundExpression))
            {
              filter.Add(filterField);
            }


            // The relation field is added above on its own when it has a data type. Its
            // ParentField is read here without a check, so Lookup and Connection fields must have
            // one.
            if (field.Type == Cobra.Common.Database.BusinessObjects.Schema.FieldType.Lookup)
            {

              List<FieldInfo> parentFields = field.ParentField.Table.FieldCollection.Where(w=>!w.LogicalName.EndsWith("}1")).OrderBy(o=>o.ID).ToList();
              foreach (var parentField in parentFields)
              {

                FilterField parentFilterField = new FilterField
                {
                  Caption = parentField.DisplayName,
                  FieldName = parentField.Table.LogicalName + "." + parentField.LogicalName,
                  FilterMode = ColumnFilterMode.DisplayText,
                  ShowAllFilterValues = false,
                  GroupFields = field.DisplayName,
                  UnboundExpression = SqlService.GetDataTyp(parentField.Table.LogicalName, parentField.LogicalName)
                };
                if (!string.IsNullOrEmpty(parentFilterField.UnboundExpression))
                {
                  filter.Add(parentFilterField);
                }
              }
            }
            else if (field.Type == Cobra.Common.Database.BusinessObjects.Schema.FieldType.Connection)
            {

              // A Connection names the FieldName after the relation field rather than the target
              // table, so two Connections to the same table stay apart.
              List<FieldInfo> parentFields = field.ParentField.Table.FieldCollection.Where(w=>!w.LogicalName.EndsWith("}1")).OrderBy(o=>o.ID).ToList();
              foreach (var parentField in parentFields)
              {


                FilterField parentFilterField = new FilterField
                {
                  Caption = parentField.DisplayName,
                  FieldName = field.LogicalName + "." + parentField.LogicalName,
                  FilterMode = ColumnFilterMode.DisplayText,
                  ShowAllFilterValues = false,
                  GroupFields = field.DisplayName,
                  UnboundExpression = SqlService.GetDataTyp(parentField.Table.LogicalName, parentField.LogicalName)
                };
                if (!string.IsNullOrEmpty(parentFilterField.UnboundExpression))
                {
                  filter.Add(parentFilterField);
                }
              }
            }
          }
        }
      }
     
      return filter;
    }

    /// <summary>
    /// The IBAN box takes bank-account fields of ADDRESSES, whatever invoice table is in use.
    /// </summary>
    public void SetZahlungsdaten(ComboBoxEdit zahlungsart, ComboBoxEdit währung, ComboBoxEdit iban)
    {
      SetZahlungsart(zahlungsart);
      SetCurrency(währung);
      iban.ItemsSource = GetFieldSource("ADDRESSES", new DataType[] { DataType.BankAccountIdentifier }, false);
    }

    /// <summary>
    /// The buyer's fields are fields of ADDRESSES, whatever invoice table is configured.
    /// </summary>
    public void SetEmpfänger(ComboBoxEdit name2, ComboBoxEdit straße2, ComboBoxEdit plz2, ComboBoxEdit ort2, ComboBoxEdit land2, ComboBoxEdit e_Mail2, ComboBoxEdit telefonnummer2, ComboBoxEdit xRechnung, ComboBoxEdit leitweg_ID, ComboBoxEdit ustIdNr2, ComboBoxEdit handelsregisternummer, ComboBoxEdit debitorennummer)
    {
      // Each box gets its own list of string fields from ADDRESSES, with virtual fields left out.
      foreach (ComboBoxEdit text in new[] { name2, straße2, plz2, ort2, land2, e_Mail2, telefonnummer2, leitweg_ID, ustIdNr2, handelsregisternummer })
      {
        text.ItemsSource = GetFieldSource("ADDRESSES", new DataType[] { DataType.String }, false);
      }
      // The flag for an XML-only invoice is a yes/no field.
      xRechnung.ItemsSource = GetFieldSource("ADDRESSES", new DataType[] { DataType.Boolean }, false);
      // A debtor number may be stored as text or as an integer.
      debitorennummer.ItemsSource = GetFieldSource("ADDRESSES", new DataType[] { DataType.String, DataType.Integer }, false);
    }

    /// <summary>
    /// Buyer and invoicee are the relations of the invoice table to ADDRESSES; the other boxes
    /// take fields of the invoice table by the type the invoice needs.
    /// </summary>
    public void SetAllgemein(String table, ComboBoxEdit buyer, ComboBoxEdit rechnungsnummer, ComboBoxEdit rechnungsdatum, ComboBoxEdit fälligkeitsdatum, ComboBoxEdit lieferdatum, ComboBoxEdit projektkennung, ComboBoxEdit vertragsnummer, ComboBoxEdit bestellnummer, ComboBoxEdit bemerkung, ComboBoxEdit invoicee, ComboBoxEdit von, ComboBoxEdit bis, ComboBoxEdit e_Mail)
    {
      // Both boxes receive identical but separate lists of the invoice table's relations to
      // ADDRESSES.
      buyer.ItemsSource = GetPositionFieldSource(table, "ADDRESSES", new DataType[] { DataType.Lookup, DataType.Connection }, false);
      invoicee.ItemsSource = GetPositionFieldSource(table, "ADDRESSES", new DataType[] { DataType.Lookup, DataType.Connection }, false);
      rechnungsnummer.ItemsSource = GetFieldSource(table, new DataType[] { DataType.String, DataType.Integer }, false);
      // All five date boxes accept date and date-time fields.
      foreach (ComboBoxEdit date in new[] { rechnungsdatum, fälligkeitsdatum, lieferdatum, von, bis })
      {
        date.ItemsSource = GetFieldSource(table, new DataType[] { DataType.Date, DataType.DataTime }, false);
      }
      foreach (ComboBoxEdit text in new[] { projektkennung, vertragsnummer, bestellnummer, e_Mail })
      {
        text.ItemsSource = GetFieldSource(table, new DataType[] { DataType.String }, false);
      }
      // The remark box also accepts memo fields.
      bemerkung.ItemsSource = GetFieldSource(table, new DataType[] { DataType.String, DataType.Memo }, false);
    }

    /// <summary>
    /// Purpose and payment terms take text fields of the invoice table.
    /// </summary>
    public void SetZahlungsdaten2(String table, ComboBoxEdit verwendungszweck, ComboBoxEdit zahlungsbedingungen, ComboBoxEdit vorauszahlung)
    {
      verwendungszweck.ItemsSource = GetFieldSource(table, new DataType[] { DataType.String }, false);
      zahlungsbedingungen.ItemsSource = GetFieldSource(table, new DataType[] { DataType.String, DataType.Memo }, false);
      // The prepaid amount is read as a number.
      vorauszahlung.ItemsSource = GetFieldSource(table, new DataType[] { DataType.Integer, DataType.Decimal, DataType.Double }, false);
    }

    /// <summary>
    /// The link box offers only the fields of the line table that point to the invoice table.
    /// </summary>
    public void SetPosition(String table, String invoiceTable, ComboBoxEdit fk, ComboBoxEdit artikel_Nr, ComboBoxEdit bezeichnung, ComboBoxEdit detailbeschreibung, ComboBoxEdit menge, ComboBoxEdit einzelpreis, ComboBoxEdit ust, ComboBoxEdit betrag, ComboBoxEdit nachlassgrund, ComboBoxEdit nachlassprozent, ComboBoxEdit orderBy, ComboBoxEdit sorting, ComboBoxEdit lineRC, ComboBoxEdit lineBuchungsreferenz)
    {
      // Only relations from the line table back to invoiceTable are offered, so invoiceTable must
      // already be known.
      fk.ItemsSource = GetPositionFieldSource(table, invoiceTable, new DataType[] { DataType.Lookup, DataType.Connection }, false);
      artikel_Nr.ItemsSource = GetFieldSource(table, new DataType[] { DataType.String, DataType.Integer }, false);
      bezeichnung.ItemsSource = GetFieldSource(table, new DataType[] { DataType.String }, false);
      detailbeschreibung.ItemsSource = GetFieldSource(table, new DataType[] { DataType.String, DataType.Memo }, false);
      foreach (ComboBoxEdit number in new[] { menge, einzelpreis, ust, betrag, nachlassprozent })
      {
        // Quantity, price, tax, amount and discount percentage accept any numeric field type.
        number.ItemsSource = GetFieldSource(table, new DataType[] { DataType.Integer, DataType.Decimal, DataType.Double }, false);
      }
      nachlassgrund.ItemsSource = GetFieldSource(table, new DataType[] { DataType.String, DataType.Memo }, false);
      // Sorting may use a field of any type through AllFieldType.
      orderBy.ItemsSource = GetFieldSource(table, AllFieldType, false);
      sorting.ItemsSource = GetSorting();
      // The line-level boolean flag takes Boolean fields of the line table.
      lineRC.ItemsSource = GetFieldSource(table, new DataType[] { DataType.Boolean }, false);
      lineBuchungsreferenz.ItemsSource = GetFieldSource(table, new DataType[] { DataType.String }, false);
    }

    /// <summary>
    /// Same pattern as SetPosition, for the table of charges and allowances.
    /// </summary>
    public void SetAbschlag(String table, String invoiceTable, ComboBoxEdit orderBy, ComboBoxEdit sorting, ComboBoxEdit fk, ComboBoxEdit grund, ComboBoxEdit prozent, ComboBoxEdit basisbetrag, ComboBoxEdit ust, ComboBoxEdit betrag, ComboBoxEdit chargeIsDiscount, ComboBoxEdit rc)
    {
      // As in SetPosition, the order box allows any field type and is paired with the fixed
      // ASC/DESC list.
      orderBy.ItemsSource = GetFieldSource(table, AllFieldType, false);
      sorting.ItemsSource = GetSorting();
      fk.ItemsSource = GetPositionFieldSource(table, invoiceTable, new DataType[] { DataType.Lookup, DataType.Connection }, false);
      grund.ItemsSource = GetFieldSource(table, new DataType[] { DataType.String, DataType.Memo }, false);
      foreach (ComboBoxEdit number in new[] { prozent, basisbetrag, ust, betrag })
      {
        number.ItemsSource = GetFieldSource(table, new DataType[] { DataType.Integer, DataType.Decimal, DataType.Double }, false);
      }
      // Both flags take Boolean fields of the charge table.
      chargeIsDiscount.ItemsSource = GetFieldSource(table, new DataType[] { DataType.Boolean }, false);
      rc.ItemsSource = GetFieldSource(table, new DataType[] { DataType.Boolean }, false);
    }


    /// <summary>
    /// Resolves the schema on each call and returns the table for a logical name. Callers elsewhere
    /// in this class check that result for null before using it.
    /// </summary>
    public TableInfo GetTableInfo(string table)
    {
      IDatabaseSchema db = CobraMain.Container.ResolveType<IDatabaseSchema>();
      return db.GetTableByLogicalName(table);
    }

    /// <summary>
    /// Looks up a field within the given table by its logical name, resolving the schema again on
    /// each call.
    /// </summary>
    public FieldInfo GetFieldInfo(TableInfo table, string field)
    {
      IDatabaseSchema db = CobraMain.Container.ResolveType<IDatabaseSchema>();
      return db.GetFieldByLogicalName(table, field);
    }
  }
}
