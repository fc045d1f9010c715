/*
 * Defines the placeholder tokens that invoice templates may contain and supplies values for the
 * default ones. AddDefault builds Placeholder entries from the XRechnung settings, the current
 * user and the totals of a ZUGFeRD InvoiceDescriptor. It then adds one entry for each user
 * attribute read from the system database. GetPlaceHolder opens a rich-text document and collects
 * the tokens it actually contains by matching Helper.Regex, while GetAllPlaceHolder lists every
 * known token. GetAttributList feeds both AddDefault and GetAllPlaceHolder, so each of those calls
 * runs a database query.
 */
using EvroTra.XRechnung.Common.Model;
using DevExpress.XtraRichEdit;
using DevExpress.XtraRichEdit.API.Native;
using s2industries.ZUGFeRD;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;

namespace EvroTra.XRechnung.Common.Handler
{
    internal class TemplateHandler
    {
        /// <summary>
        /// Enumartion for differing between maindocument and subdocument
        /// </summary>
        internal enum Part
        {
            MainDocument,
            SubDocument
        }

        /// <summary>
        /// Tokens for a single invoice line; AddDefault gives none of them a value, and they appear
        /// only in GetAllPlaceHolder.
        /// </summary>
        internal static string[] SubPlaceHolder { get; private set; } = new string[]
        {
            "{Pos}",
            "{Menge}",
            "{Mengeneinheit}",
            "{Artikel-Nr}",
            "{Bezeichnung}",
            "{Detailbeschreibung}",
            "{Einzelpreis}",
            "{Gesamtpreis}",
            "{USt%}",
            "{Rabatt%}",
            "{Rabatt}"
        };

        /// <summary>
        /// {USt%} also appears in SubPlaceHolder and UStPlaceHolder, and {Basisbetrag} appears in
        /// UStPlaceHolder, so GetAllPlaceHolder returns {USt%} three times and {Basisbetrag} twice.
        /// </summary>
        internal static string[] ChargePlaceHolder { get; private set; } = new string[]
        {
            "{Grund}", "{Prozentsatz}", "{Basisbetrag}", "{Betrag}", "{USt%}"
        };

        internal static string[] MainPlaceHolder { get; private set; } = new string[]
        {
            "{CurUserName}",
            "{CurUserShortName}",
            "{Unternehmen}",
            "{Ansprechpartner}",
            "{Adresse}",
            "{PLZ}",
            "{Ort}",
            "{Telefonnummer}",
            "{E-Mail}",
            "{Kontoinhaber}",
            "{IBAN}",
            "{BIC}",
            "{Währung}",
            "{Ust-IdNr}",
            "{Steuernummer}",
            "{Warenwert}",
            "{Zuschlagwert}",
            "{Abschlagwert}",
            "{Zu- und Abschlagwert}",
            "{Netto}",
            "{USt}",
            "{Brutto}",
            "{QR}"
        };
        /// <summary>
        /// Tax tokens that AddDefault appends after MainPlaceHolder and tags with Type.USt.
        /// </summary>
        internal static string[] UStPlaceHolder { get; private set; } = new string[]
                                                                {
                                                                "{USt%}",
                                                                "{Basisbetrag}",
                                                                "{Steuerbetrag}",
                                                                };

        /// <summary>
        /// Adds the default Placeholders with values
        /// </summary>
        internal static void AddDefault(List<Placeholder> list, XRechnung_Setting setting, InvoiceDescriptor desc)
        {
            // Makes the allowance total negative. Example: allowances of 10 and charges of 5 give
            // {Abschlagwert} as -10.00 and {Zu- und Abschlagwert} as -5.00, with separators from
            // the current culture. If either total is null, the lifted arithmetic yields null and
            // the Value stays null.
            int sign = -1;

            // ToList copies the static array, so AddRange extends only this local list and never
            // the shared MainPlaceHolder.
            var placeholders = MainPlaceHolder.ToList();
            placeholders.AddRange(UStPlaceHolder);

            foreach (var text in placeholders)
            {
                Placeholder placeholder = new Placeholder()
                {
                    Type = Model.Type.Default,
                    Text = text
                };

                // Every token in MainPlaceHolder and UStPlaceHolder has its own case, so the
                // default branch is reached only if a token is added to those arrays without a
                // matching case here.
                switch (text)
                {
                    case "{CurUserName}":
                        placeholder.Value = Helper.CurrentUser;
                        break;
                    case "{CurUserShortName}":
                        placeholder.Value = Helper.UserShortName;
                        break;
                    case "{Unternehmen}":
                        placeholder.Value = setting.Name1;
                        break;
                    case "{Ansprechpartner}":
                        placeholder.Value = Helper.ConvertAnsprechpartner1(setting.Ansprechpartner1);
                        break;
                    case "{Adresse}":
                        placeholder.Value = setting.Straße1;
                        break;
                    case "{PLZ}":
                        placeholder.Value = setting.PLZ1;
                        break;
                    case "{Ort}":
                        placeholder.Value = setting.Ort1;
                        break;
                    case "{Telefonnummer}":
                        placeholder.Value = setting.Telefonnummer1;
                        break;
                    case "{E-Mail}":
                        placeholder.Value = setting.E_Mail1;
                        break;
                    case "{Kontoinhaber}":
                        placeholder.Value = setting.AccountHolder;
                        break;
                    case "{IBAN}":
                        placeholder.Value = setting.IBAN;
                        break;
                    case "{BIC}":
                        placeholder.Value = setting.BIC;
                        break;
                    case "{Ust-IdNr}":
                        placeholder.Value = setting.UstIdNr;
                        break;
                    case "{Steuernummer}":
                        placeholder.Value = setting.Steuernummer;
                        break;
                    case "{Währung}":
                        placeholder.Value = Helper.GetCurrency(setting.Currency).ToString();
                        break;
                    case "{Warenwert}":
                        placeholder.Value = desc.LineTotalAmount?.ToString("N2");
                        break;
                    case "{Zuschlagwert}":
                        placeholder.Value = desc.ChargeTotalAmount?.ToString("N2");
                        break;
                    case "{Abschlagwert}":
                        placeholder.Value = (desc.AllowanceTotalAmount * sign)?.ToString("N2");
                        break;
                    case "{Zu- und Abschlagwert}":
                        placeholder.Value = (desc.ChargeTotalAmount + (desc.AllowanceTotalAmount * sign))?.ToString("N2");
                        break;
                    case "{Netto}":
                        placeholder.Value = desc.TaxBasisAmount?.ToString("N2");
                        break;
                    case "{USt}":
                        placeholder.Value = desc.TaxTotalAmount?.ToString("N2");
                        break;
                    case "{Brutto}":
                        placeholder.Value = desc.GrandTotalAmount?.ToString("N2");
                        break;
                    // The three tax tokens leave the Default type and are tagged Type.USt.
                    case "{USt%}":
                        placeholder.Type = Model.Type.USt;
                        placeholder.Value = desc.GrandTotalAmount?.ToString("N2");
                        break;
                    case "{Basisbetrag}":
                        placeholder.Type = Model.Type.USt;
                        placeholder.Value = desc.GrandTotalAmount?.ToString("N2");
                        break;
                    case "{Steuerbetrag}":
                        placeholder.Type = Model.Type.USt;
                        placeholder.Value = desc.GrandTotalAmount?.ToString("N2");
                        break;
                    // No value is set, so the {QR} entry keeps the Value that a new Placeholder
                    // starts with.
                    case "{QR}":
                        break;
                    default:
                        placeholder.Value = "Unknown placeholder";
                        break;
                }

                list.Add(placeholder);
            }

            // After the fixed tokens, one Default entry is added for each attribute name from
            // GetAttributList, filled from the current user's attributes.
            Cobra.Common.UserManagement.IUserManagement userManagement = Cobra.Common.CobraMain.Container.ResolveType<Cobra.Common.UserManagement.IUserManagement>();
            var attributes = userManagement.UserAttributes;
            var userValues = userManagement.GetUserAttributes(Helper.UserShortName);
            foreach (var attribute in GetAttributList())
            {
                // Matches on Caption equal to the trimmed attribute name; if the user has no such
                // attribute, the placeholder is still added with a null Value.
                var value = userValues.FirstOrDefault(x => x.Caption == attribute.Key)?.Value;

                Placeholder placeholder = new Placeholder
                {
                    Type = Model.Type.Default,
                    Text = attribute.Value,
                    Value = value
                };

                list.Add(placeholder);
            }
        }

        /// <summary>
        /// Gets all placeholders of the document.
        /// </summary>
        /// <returns>List of string</returns>
        internal static List<string> GetPlaceHolder(string path, Part part)
        {
            List<string> placeholders = new List<string>();

            // The server is disposed when the using block ends, after all matched ranges have been
            // read.
            using (RichEditDocumentServer server = new RichEditDocumentServer())
            {

                server.Document.LoadDocument(path);

                // Collects the text of every match in the body; for a SubDocument, the body is the
                // only part searched.
                DocumentRange[] ranges = server.Document.FindAll(Helper.Regex);
                foreach (DocumentRange range in ranges)
                {
                    string text = server.Document.GetText(range);
                    placeholders.Add(text);
                }

                if (part == Part.MainDocument)
                {
                    foreach (Section section in server.Document.Sections)
                    {
                        // Visits every HeaderFooterType of each section, and each
                        // BeginUpdateHeader is closed by EndUpdateHeader after reading; the footer
                        // loop below uses the same pairing.
                        foreach (var type in Enum.GetValues(typeof(HeaderFooterType)))
                        {
                            var header = section.BeginUpdateHeader((HeaderFooterType)type);

                            var headerranges = header.FindAll(Helper.Regex);

                            foreach (var range in headerranges)
                            {
                                string text = header.GetText(range);
                                placeholders.Add(text);
                            }

                            section.EndUpdateHeader(header);
                        }

                        foreach (var type in Enum.GetValues(typeof(HeaderFooterType)))
                        {
                            var footer = section.BeginUpdateFooter((HeaderFooterType)type);

                            var footerranges = footer.FindAll(Helper.Regex);

                            foreach (var range in footerranges)
                            {
                                string text = footer.GetText(range);
                                placeholders.Add(text);
                            }

                            section.EndUpdateFooter(footer);
                        }
                    }
                }
            }
            // A token found more than once, for example in the body and in a header, appears only
            // once in the returned list.
            return placeholders.Distinct().ToList();
        }

        internal static string[] GetAllPlaceHolder()
        {
            var values = GetAttributList().Select(s => s.Value);

            return MainPlaceHolder
                .Concat(UStPlaceHolder)
                .Concat(SubPlaceHolder)
                .Concat(ChargePlaceHolder)
                .Concat(values)
                .ToArray();
        }


        /// <summary>
        /// Gets the userattributes for the placeholder
        /// </summary>
        internal static Dictionary<string, string> GetAttributList()
        {
            Dictionary<string, string> att = new Dictionary<string, string>();

            // Reads the Userlevel column of every row in UserAttrib from the system database.
            string cmdtext = $"SELECT [Userlevel] FROM [UserAttrib]";
            var db = Cobra.Common.CobraMain.UnitOfWorkProvider.UnitOfWorkSystemDB;
            using var dr = db.ExecuteReader(cmdtext);

            while (dr.Read())
            {
                // The key is the trimmed name and the value is the token; for example, "Region "
                // gives the key "Region" and the token "{$Region}". Two rows with the same trimmed
                // name make Add throw, and that exception leaves the method.
                att.Add(dr[0].ToString().Trim(), "{$" + dr[0].ToString().Trim() + "}");
            }

            return att;
        }
    }
}
