/*
 * Turns one template placeholder text into a Placeholder that records its source type and either a
 * resolved value or a field name. "{TABLE.Field}" looks up the table in the database schema. By
 * that table's logical name, the value is then read from the buyer's address, read from the
 * invoice record, or, for the position table, left as a field name only. "{TABLE.a.b}" follows the
 * reference field a and reads b from the referenced record, and "IMAGE#" fields take stored image
 * data. Texts without a dot give date and time values. Any case that matches nothing returns a
 * placeholder with only Text set.
 */
using System;
using System.Linq;
using Cobra.Common;
using Cobra.Common.Database.Data;
using Cobra.Common.Database.Interfaces;
using Cobra.Common.Database.Schema;
using EvroTra.XRechnung.Common.Model;
using DevExpress.Xpo;
using Type = EvroTra.XRechnung.Common.Model.Type;

namespace EvroTra.XRechnung.Common.Handler
{
    public class PlaceholderConverter
    {
        /// <summary>
        /// data is the invoice record; invoiceTable and subtable are compared with the table's
        /// logical name. buyer names the data member that holds the address, or is "SUPERID" to use
        /// the ADDRESSES member, and it must not be null on the address paths.
        /// </summary>
        public static Placeholder GetPlaceholder(string text, DynamicClass data, string invoiceTable, string buyer, string subtable)
        {
            Placeholder pl = new Placeholder { Text = text };
            // Every brace is removed, not just the outer pair. With a limit of 2 the rest stays
            // whole, so "{KUNDE.length.name2}" gives "KUNDE" and "length.name2".
            string plString = text.Replace("{", "").Replace("}", "");
            string[] parts = plString.Split(new[] { '.' }, 2); // Begrenze auf zwei Teile

            if (parts.Length == 2)
            {
                string key = parts[0]; // z. B. "KUNDE"
                string userField = parts[1]; // z. B. "Name2" oder "length.name2"
                IDatabaseSchema schema = CobraMain.Container.ResolveType<IDatabaseSchema>();
                // When no table has this name, table is null and none of the dotted branches sets
                // a type or value.
                TableInfo table = schema.GetTableByName(key);
                if (userField.Contains(".")) // Unterstützung für "length.name2"
                {

                    string[] subParts = userField.Split(new[] { '.' }, 2);
                    if (subParts.Length == 2 && table != null)
                    {
                        if (table.LogicalName == "ADDRESSES")
                        {
                            pl.Type = Type.Adresses;
                            DynamicClass address;
                            if (buyer.ToUpper() == "SUPERID")
                            {
                                address = data.GetMemberValue("ADDRESSES") as DynamicClass;
                            }
                            else
                            {
                                address = data.GetMemberValue(buyer) as DynamicClass;
                            }
                            // Fields are matched by their display name, and the logical name is
                            // then used to read the value.
                            FieldInfo unterField = table.FieldCollection.FirstOrDefault(f => f.DisplayName == subParts[0]);
                            object value = Helper.GetCobraValue(address, unterField?.LogicalName);
                            var unterData = value as DynamicClass;
                            // If the first field does not lead to another record, Value stays
                            // unset.
                            if (unterData != null)
                            {
                                // The second part is looked up in the table reached through the
                                // first field's ParentField.
                                unterField = unterField.ParentField.Table.FieldCollection.FirstOrDefault(f => f.DisplayName == subParts[1]);
                                value = Helper.GetCobraValue(unterData, unterField?.LogicalName);
                                pl.Value = Helper.ConvertFormat(unterField, value);
                            }
                        }
                        else if (table.LogicalName == invoiceTable)
                        {
                            pl.Type = Type.XRechnung;
                            FieldInfo unterField = table.FieldCollection.FirstOrDefault(f => f.DisplayName == subParts[0]);
                            object value = Helper.GetCobraValue(data, unterField?.LogicalName);
                            var unterData = value as DynamicClass;
                            if (unterData != null)
                            {
                                unterField = unterField.ParentField.Table.FieldCollection.FirstOrDefault(f => f.DisplayName == subParts[1]);
                                value = Helper.GetCobraValue(unterData, unterField?.LogicalName);
                                pl.Value = Helper.ConvertFormat(unterField, value);
                            }
                        }
                        else if (table.LogicalName == subtable)
                        {
                            // For positions only the first sub-part is used, and only its logical
                            // name is stored; Value stays unset.
                            pl.Type = Type.XPosition;
                            FieldInfo unterField = table.FieldCollection.FirstOrDefault(f => f.DisplayName == subParts[0]);
                            pl.Feld = unterField?.LogicalName;
                        }
                    }
                }
                else if (userField.StartsWith("IMAGE#") && table != null)  // Supporte für Bilder.
                {
                    // Feld keeps the whole "IMAGE#..." text, not a logical field name.
                    pl.Feld = userField;
                    if (table.LogicalName == "ADDRESSES")
                    {
                        DynamicClass address;
                        if (buyer.ToUpper() == "SUPERID")
                        {
                            address = data.GetMemberValue("ADDRESSES") as DynamicClass;
                        }
                        else
                        {
                            address = data.GetMemberValue(buyer) as DynamicClass;
                        }
                        pl.Type = Type.Adresses;
                        // address is null when the buyer member is missing or is not a
                        // DynamicClass; the placeholder then has no image.
                        var img = address?.GetImage(null);
                        if (img != null)
                        {
                            pl.Value = img.IMAGEDATA;
                        }
                    }
                    else if (table.LogicalName == invoiceTable)
                    {
                        pl.Type = Type.XRechnung;
                        var img = data.GetImage(null);
                        if (img != null)
                        {
                            pl.Value = img.IMAGEDATA;
                        }
                    }
                    else if (table.LogicalName == subtable)
                    {
                        // For position images only Type and Feld are set.
                        pl.Type = Type.XPosition;
                    }
                }

                else if (table != null)
                {
                    if (table.LogicalName == "ADDRESSES")
                    {
                        DynamicClass address;
                        if (buyer.ToUpper() == "SUPERID")
                        {
                            address = data.GetMemberValue("ADDRESSES") as DynamicClass;
                        }
                        else
                        {
                            address = data.GetMemberValue(buyer) as DynamicClass;
                        }
                        pl.Type = Type.Adresses;
                        // An unknown display name gives a null field, which is passed on to
                        // GetCobraValue and ConvertFormat as is.
                        FieldInfo feld = table.FieldCollection.FirstOrDefault(f => f.DisplayName == userField);
                        object value = Helper.GetCobraValue(address, feld?.LogicalName);
                        pl.Value = Helper.ConvertFormat(feld, value);
                    }
                    else if (table.LogicalName == invoiceTable)
                    {
                        pl.Type = Type.XRechnung;
                        FieldInfo feld = table.FieldCollection.FirstOrDefault(f => f.DisplayName == userField);
                        object value = Helper.GetCobraValue(data, feld?.LogicalName);
                        pl.Value = Helper.ConvertFormat(feld, value);
                    }
                    else if (table.LogicalName == subtable)
                    {
                        FieldInfo feld = table.FieldCollection.FirstOrDefault(f => f.DisplayName == userField);
                        pl.Feld = feld?.LogicalName;
                        pl.Type = Type.XPosition;
                    }
                }


            }
            else
            {
                // "{+7}" gives today plus 7 days, and "{-3}" gives today minus 3 days, as a
                // DateTime at midnight. An offset too large for int leaves days at 0, which gives
                // today.
                string pattern = @"\{[+-]\d+\}";
                // The match is not anchored, so any "{+n}" or "{-n}" inside the text counts, and
                // only the first signed number found is used.
                if (System.Text.RegularExpressions.Regex.IsMatch(text, pattern))
                {
                    pattern = @"[+-]\d+";
                    System.Text.RegularExpressions.Match match = System.Text.RegularExpressions.Regex.Match(text, pattern);
                    if (match.Success)
                    {
                        int days;
                        int.TryParse(match.Value, out days);
                        pl.Value = DateTime.Today.AddDays(days);
                    }
                }
                else if (text == "{CurDate}")
                {
                    // Unlike the day offset, which yields a DateTime, these three placeholders
                    // yield formatted strings.
                    pl.Value = DateTime.Now.ToString("dd.MM.yyyy");
                }
                else if (text == "{CurTime}")
                {
                    pl.Value = DateTime.Now.ToString("HH:mm:ss");
                }
                else if (text == "{CurDateTime}")
                {
                    pl.Value = DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss");
                }
            }
            return pl;
        }
    }
}
