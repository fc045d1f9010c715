// Stand-in for the host program's users, formatting and selection lists (Cobra CRM SDK: IUserManagement, IPrincipal,
// IColumnFormatter, ISelectionListManager); not the real library: the current user, groups, user attributes (table
// UserAttrib), contact types (table ContactTypes) and the selection lists of the setup.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using Cobra.Common.Database.BusinessObjects.Schema;
using Cobra.Common.Database.Schema;
using Cobra.Common.SelectionListManager.BusinessObjects;
using Cobra.Common.SelectionListManager.Classes;
using Cobra.Common.SelectionListManager.Interfaces;
using Cobra.Common.UserManagement;
using Cobra.Common.Utilities.Interfaces;

namespace Cobra.Common.UserManagement
{
    public interface IPrincipal
    {
        string Shortname { get; }
        string Longname { get; }
    }

    public class CobraUser : IPrincipal
    {
        public CobraUser(string shortname, string longname)
        {
            Shortname = shortname;
            Longname = longname;
        }

        public string Shortname { get; }
        public string Longname { get; }
    }

    public class UserGroup
    {
        public string Shortname { get; }
        public string Longname { get; }
    }

    public class UserAttribute
    {
        public string Caption { get; set; }
        public string Value { get; set; }
    }

    public interface IUserManagement
    {
        IEnumerable<UserGroup> Groups { get; }

        /// <summary>The attribute definitions (table UserAttrib), without values.</summary>
        IEnumerable<UserAttribute> UserAttributes { get; }

        /// <summary>The attributes with the user's values.</summary>
        IEnumerable<UserAttribute> GetUserAttributes(string userShortName);
    }
}

namespace Cobra.Common.Utilities.Interfaces
{
    public interface IColumnFormatter
    {
        /// <summary>The .NET format string for a field's format mask, or null without a mask.</summary>
        string GetDotNetFormat(string formatMask);
    }
}

namespace Cobra.Common.Utilities
{
    public static class FormatUtility
    {
        /// <summary>The value as text in the field's format (mask, else date or date and time).</summary>
        public static object FormatValueByFieldFormat(IColumnFormatter formatter, FieldInfo field, object value)
        {
            var format = formatter.GetDotNetFormat(field.FormatMask);
            if (string.IsNullOrEmpty(format))
            {
                format = field.Type == FieldType.Date ? "d" : field.Type == FieldType.DataTime ? "g" : null;
            }
            return value is IFormattable formattable && format != null ? formattable.ToString(format, CultureInfo.CurrentCulture) : value?.ToString();
        }
    }
}

namespace Cobra.Common.SelectionListManager.Enums
{
    public enum DisplayAsType
    {
        TextBox,
        DropDown,
        ComboBox
    }
}

namespace Cobra.Common.SelectionListManager.BusinessObjects
{
    public class SelectionListEntry
    {
        public string LongText { get; set; }
    }
}

namespace Cobra.Common.SelectionListManager.Classes
{
    /// <summary>A contact type: icon, name and value (its short name).</summary>
    public class SymbolDefinition
    {
        public Image Symbol { get; set; }
        public string DisplayText { get; set; }
        public object Value { get; set; }
    }
}

namespace Cobra.Common.SelectionListManager.Interfaces
{
    public interface ISelectionListManager
    {
        IEnumerable<SelectionListEntry> GetSelectionListEntries(string selectionList, object filter, int first, int count, bool includeInactive);

        /// <summary>The enabled entries of table ContactTypes.</summary>
        IEnumerable<SymbolDefinition> GetContactTypes();
    }
}

namespace Cobra.Common
{
    internal class ColumnFormatter : IColumnFormatter
    {
        public string GetDotNetFormat(string formatMask) => string.IsNullOrEmpty(formatMask) ? null : formatMask;
    }

    internal partial class HostStore : IUserManagement, ISelectionListManager
    {
        IEnumerable<UserGroup> IUserManagement.Groups => Groups;

        public Dictionary<(string User, string Caption), string> UserValues { get; } = new Dictionary<(string User, string Caption), string>();

        public IEnumerable<UserAttribute> UserAttributes
        {
            get
            {
                var list = new List<UserAttribute>();
                using var reader = Sql.ExecuteReader("SELECT [Userlevel] FROM [UserAttrib]");
                while (reader.Read())
                {
                    list.Add(new UserAttribute { Caption = reader[0] as string });
                }
                return list;
            }
        }

        public IEnumerable<UserAttribute> GetUserAttributes(string userShortName) =>
            UserAttributes.Select(a => new UserAttribute { Caption = a.Caption, Value = UserValues.TryGetValue((userShortName, a.Caption), out var v) ? v : null }).ToList();

        public IEnumerable<SelectionListEntry> GetSelectionListEntries(string selectionList, object filter, int first, int count, bool includeInactive) =>
            SelectionLists.TryGetValue(selectionList, out var entries) ? entries.Select(e => new SelectionListEntry { LongText = e }) : Enumerable.Empty<SelectionListEntry>();

        public IEnumerable<SymbolDefinition> GetContactTypes()
        {
            var list = new List<SymbolDefinition>();
            using var reader = Sql.ExecuteReader("SELECT [DisplayName], [ShortName], [IconImage] FROM [ContactTypes] WHERE [IsEnable] = 1");
            while (reader.Read())
            {
                list.Add(new SymbolDefinition { DisplayText = reader[0] as string, Value = reader[1], Symbol = Icon(reader[2] as byte[]) });
            }
            return list;
        }

        /// <summary>The stored icon is a device-independent bitmap (header and pixels); a file header makes it a .bmp.</summary>
        private static Image Icon(byte[] dib)
        {
            if (dib == null || dib.Length < 40) return new Bitmap(16, 16);
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            writer.Write((byte)'B');
            writer.Write((byte)'M');
            writer.Write(14 + dib.Length);
            writer.Write(0);
            writer.Write(14 + BitConverter.ToInt32(dib, 0));
            writer.Write(dib);
            stream.Position = 0;
            return new Bitmap(stream);
        }
    }
}
