/*
 * Renders an electronic invoice read from an XML file into a PDF/A-3a document using the
 * DevExpress rich-text engine. The constructor loads the invoice once into a descriptor. Write
 * then builds a new document section by section. Each Append method adds a heading and a table at
 * the end of the document, so the order of calls in Write is the order on the page. GetParty
 * flattens a party, its contact and its tax registrations into label-value pairs that
 * AppendPartyBox prints. The source XML and every binary attachment in the invoice are embedded in
 * the PDF; the attachments go through temporary files that Write deletes after export.
 */
using System.Collections.Generic;
using System.Drawing;
using System;
using System.IO;
using System.Linq;
using System.Text;
using s2industries.ZUGFeRD;
using DevExpress.Office.Utils;
using DevExpress.XtraPrinting;
using DevExpress.XtraRichEdit;
using DevExpress.XtraRichEdit.API.Native;
using EvroTra.XRechnung.Common.Handler;
using EvroTra.XRechnung.Viewer.Properties;

namespace EvroTra.XRechnung.Viewer.Entities.Invoice
{
    /// <summary>
    /// Holds one loaded invoice and its source path. Each Write call creates its own document
    /// server and attachment list from the same descriptor, so one instance can export several
    /// PDFs.
    /// </summary>
    public class InvoiceWriter
    {
        /// <summary>
        /// Parsed invoice, set in the constructor and afterwards only read by Write and the Append
        /// methods.
        /// </summary>
        private readonly InvoiceDescriptor descriptor;
        /// <summary>
        /// Path of the source XML. Write embeds this file in the PDF and compares attachment paths
        /// against it so that only temp files are deleted afterwards.
        /// </summary>
        private readonly string fileName;

        /// <summary>
        /// The file is parsed once, here; any error from InvoiceDescriptor.Load surfaces from the
        /// constructor rather than from Write.
        /// </summary>
        public InvoiceWriter(string fileName)
        {
            this.fileName = fileName;
            descriptor = InvoiceDescriptor.Load(fileName);
        }

        /// <summary>
        /// Sums referenced documents over all line items, counting those without binary content
        /// too; documents referenced at invoice level are not included. Example: two lines with one
        /// and two references give 3.
        /// </summary>
        public int CountAttachments()
            => descriptor.TradeLineItems.Sum(x => x.GetAdditionalReferencedDocuments().Count);

        /// <summary>
        /// Builds the whole PDF and writes it to outputFileName, replacing an existing file because
        /// the stream uses FileMode.Create. Body sections, attachment list, header and footer are
        /// added first; export runs next, then temp cleanup.
        /// </summary>
        public void Write(string outputFileName)
        {
            using (RichEditDocumentServer srv = new RichEditDocumentServer())
            {
                Document doc = srv.Document;

                // InvoiceDate is read through .Value, so an invoice without a date throws
                // InvalidOperationException here. The date uses the current culture's short date
                // pattern.
                DocumentRange title = doc.AppendText($"{Resources.invoice} Nr. {descriptor.InvoiceNo} vom {descriptor.InvoiceDate.Value:d}");
                doc.AppendText(Environment.NewLine);

                // StyleBold also sets the font size to 16, so StyleSize must run after it to give
                // the title 20 points; swapping the two calls leaves the title at 16.
                StyleBold(doc, title);
                StyleSize(doc, title, 20);
                StyleCenter(doc, title);

                AppendGlobal(doc, descriptor);
                AppendRefDocs(doc, descriptor.GetInvoiceReferencedDocuments());

                // Seller and buyer pass contact and tax registrations; ship-to, invoicee and payee
                // pass null for both, which GetParty replaces with empty objects. A box is drawn
                // only when at least one field produced an entry.
                Dictionary<string, string> seller = GetParty(descriptor.Seller, descriptor.SellerContact, descriptor.SellerTaxRegistration);
                if (seller.Any())
                {
                    AppendPartyBox(doc, Resources.seller, seller);
                }

                Dictionary<string, string> buyer = GetParty(descriptor.Buyer, descriptor.BuyerContact, descriptor.BuyerTaxRegistration);
                if (buyer.Any())
                {
                    AppendPartyBox(doc, Resources.buyer, buyer);
                }

                Dictionary<string, string> shipto = GetParty(descriptor.ShipTo, null, null);
                if (shipto.Any())
                {
                    AppendPartyBox(doc, Resources.shipTo, shipto);
                }

                Dictionary<string, string> invoicee = GetParty(descriptor.Invoicee, null, null);
                if (invoicee.Any())
                {
                    AppendPartyBox(doc, Resources.invoicee, invoicee);
                }

                Dictionary<string, string> payee = GetParty(descriptor.Payee, null, null);
                if (payee.Any())
                {
                    AppendPartyBox(doc, Resources.payee, payee);
                }

                // The remarks table is always drawn, whereas charges, payment terms and payment
                // type appear only when they have data.
                AppendNotes(doc, descriptor.Notes);
                AppendPositionen(doc, descriptor.TradeLineItems);
                AppendTradeCharges(doc, descriptor.GetTradeAllowances(), descriptor.ServiceCharges);
                // AppendTax gets the same allowance and service-charge lists as AppendTradeCharges
                // so it can split each tax base into goods value and allowance/charge share.
                AppendTax(doc, descriptor.Taxes, descriptor.GetTradeAllowances(), descriptor.ServiceCharges);
                AppendSum(doc, descriptor);
                AppendPaymentTerms(doc, descriptor.GetTradePaymentTerms());
                // An invoice without payment means has no payment type, as in AppendGlobal.
                AppendZahlungsart(doc, descriptor.CreditorBankAccounts, descriptor.DebitorBankAccounts, descriptor.PaymentMeans?.TypeCode);

                // PDF/A-3 permits embedded files, which both the invoice XML and the extracted
                // attachments depend on.
                PdfExportOptions options = new PdfExportOptions
                {
                    PdfACompatibility = DevExpress.XtraPrinting.PdfACompatibility.PdfA3a,
                };
                // The source XML is added first, so it is also the first data row of the
                // attachment table that AppendAttachment builds.
                options.Attachments.Add(new PdfAttachment
                {
                    FilePath = fileName,
                    Type = "text/xml",
                    Description = Helper.Description,
                    FileName = Helper.FileName
                });
                // Must run after the XML attachment is added and before export, because it both
                // extends options.Attachments and lists every entry in a table.
                AppendAttachment(doc, options, descriptor.TradeLineItems, descriptor.AdditionalReferencedDocuments);

                // Header and footer are set after the body, on the first section of the finished
                // document.
                CreateHeader(doc);
                CreateFooter(doc);

                // The export reads the attachment files from disk, which is why the temp files are
                // only deleted after this block.
                using (FileStream stream = new FileStream(outputFileName, FileMode.Create))
                {
                    srv.ExportToPdf(stream, options);
                }

                // The temp files of the extracted attachments are no longer needed; the invoice file stays.
                foreach (PdfAttachment attachment in options.Attachments.Where(w => w.FilePath != fileName))
                {
                    File.Delete(attachment.FilePath);
                }
            }
        }

        /// <summary>
        /// Adds a preceding-invoices table only when the list has entries. The header text goes
        /// into the first cell. Each referenced document adds up to two rows: one for a non-empty
        /// ID and one for an issue date. An entry with neither adds nothing, and null entries are
        /// skipped through the null-conditional checks.
        /// </summary>
        private void AppendRefDocs(Document doc, List<InvoiceReferencedDocument> invoiceReferencedDocuments)
        {
            if (invoiceReferencedDocuments.Any())
            {
                doc.AppendText(Environment.NewLine);
                // Tables.Create at doc.Range.End places the table after the newline just appended.
                // All cell edits fall between BeginUpdate and EndUpdate.
                Table table = doc.Tables.Create(doc.Range.End, 1, 2, AutoFitBehaviorType.AutoFitToWindow);
                table.BeginUpdate();
                doc.InsertText(table.FirstRow.FirstCell.Range.Start, "Vorausgegangene Rechnungen");
                foreach (var item in invoiceReferencedDocuments)
                {
                    if (!string.IsNullOrEmpty(item?.ID))
                    {
                        var row = table.Rows.Append();
                        doc.InsertSingleLineText(row.Cells[0].Range.Start, "Rechnungsnummer");
                        doc.InsertText(row.Cells[1].Range.Start, item.ID ?? "");
                    }
                    if (item?.IssueDateTime.HasValue ?? false)
                    {
                        var row = table.Rows.Append();
                        doc.InsertSingleLineText(row.Cells[0].Range.Start, "Rechnungsdatum");
                        doc.InsertText(row.Cells[1].Range.Start, $"{item.IssueDateTime:d}");
                    }
                }

                // Shades the header row, the same as in most other tables of the document.
                foreach (TableCell cell in table.FirstRow.Cells)
                {
                    cell.BackgroundColor = Color.LightGray;
                }
                table.EndUpdate();
            }
        }

        /// <summary>
        /// Copies every referenced document that has binary content into options.Attachments,
        /// line-item documents first and then invoice-level ones. It then appends a table listing
        /// every attachment, including the source XML added by Write. Documents without binary
        /// content are neither embedded nor listed. The heading and table are appended even when
        /// the XML is the only attachment.
        /// </summary>
        private void AppendAttachment(Document doc, PdfExportOptions options, List<TradeLineItem> tradeLineItems, List<AdditionalReferencedDocument> additionalReferencedDocuments)
        {
            foreach (var tradeLineItem in tradeLineItems)
            {
                if (tradeLineItem.GetAdditionalReferencedDocuments().Count > 0)
                {
                    foreach (AdditionalReferencedDocument referencedDocument in tradeLineItem.GetAdditionalReferencedDocuments())
                    {
                        if (referencedDocument.AttachmentBinaryObject != null)
                        {
                            // Each binary attachment is written to its own temp file because
                            // PdfAttachment is given a file path. Write deletes these files
                            // after the export.
                            string tempFile = System.IO.Path.GetTempFileName();
                            File.WriteAllBytes(tempFile, referencedDocument.AttachmentBinaryObject);
                            options.Attachments.Add(new PdfAttachment
                            {
                                FilePath = tempFile,
                                Type = referencedDocument.MimeType,
                                Description = referencedDocument.ID,
                                FileName = referencedDocument.Filename
                            });
                        }
                    }
                }
            }

            // Invoice-level documents take the same temp-file path as the line-item ones, and
            // Write deletes their temp files as well.
            foreach (AdditionalReferencedDocument referencedDocument in additionalReferencedDocuments)
            {
                if (referencedDocument.AttachmentBinaryObject != null)
                {
                    string tempFile = System.IO.Path.GetTempFileName();
                    File.WriteAllBytes(tempFile, referencedDocument.AttachmentBinaryObject);
                    options.Attachments.Add(new PdfAttachment
                    {
                        FilePath = tempFile,
                        Type = referencedDocument.MimeType,
                        Description = referencedDocument.ID,
                        FileName = referencedDocument.Filename
                    });
                }
            }

            // add attachments
            doc.AppendText(Environment.NewLine);
            // StyleBold on the heading also sets 16 points, like every other section heading.
            DocumentRange attachment = doc.AppendText("Rechnungsbegleitende Unterlagen");
            StyleBold(doc, attachment);
            Table attachmentTable = doc.Tables.Create(doc.Range.End, 1, 2, AutoFitBehaviorType.AutoFitToWindow);
            attachmentTable.BeginUpdate();
            doc.InsertText(attachmentTable.FirstRow.Cells[0].Range.Start, "Name");
            doc.InsertText(attachmentTable.FirstRow.Cells[1].Range.Start, "Dateiname");

            // Each row shows the Description and FileName set on the attachment: the XML row shows
            // Helper.Description and Helper.FileName, and the others show the document ID and its
            // filename.
            foreach (var attach in options.Attachments)
            {
                var row = attachmentTable.Rows.Append();
                doc.InsertSingleLineText(row.Cells[0].Range.Start, $"{attach.Description}");
                doc.InsertSingleLineText(row.Cells[1].Range.Start, $"{attach.FileName}");
            }

            foreach (TableCell cell in attachmentTable.FirstRow.Cells)
            {
                cell.BackgroundColor = Color.LightGray;
            }
            attachmentTable.EndUpdate();
        }

        /// <summary>
        /// Draws the document-level allowances and charges table only when either list has entries.
        /// Allowance rows fill percentage, basis amount, tax and amount. Service-charge rows fill
        /// only description, tax and amount. The base-quantity column stays empty in both kinds of
        /// row.
        /// </summary>
        private void AppendTradeCharges(Document doc, IList<TradeAllowance> tradeAllowanceCharges, List<ServiceCharge> serviceCharges)
        {
            if (tradeAllowanceCharges.Any() || serviceCharges.Any())
            {
                doc.AppendText(Environment.NewLine);

                DocumentRange title = doc.AppendText("Zu- und Abschläge");
                StyleBold(doc, title);
                Table table = doc.Tables.Create(doc.Range.End, 1, 6, AutoFitBehaviorType.AutoFitToWindow);
                table.BeginUpdate();
                doc.InsertSingleLineText(table.FirstRow.Cells[0].Range.Start, "Art");
                doc.InsertSingleLineText(table.FirstRow.Cells[1].Range.Start, "Prozent");
                doc.InsertSingleLineText(table.FirstRow.Cells[2].Range.Start, "Basisbetrag");
                doc.InsertSingleLineText(table.FirstRow.Cells[3].Range.Start, "Basismenge");
                doc.InsertSingleLineText(table.FirstRow.Cells[4].Range.Start, "Steuer");
                doc.InsertSingleLineText(table.FirstRow.Cells[5].Range.Start, "Betrag");

                table.FirstRow.Cells[0].PreferredWidthType = WidthType.Auto;
                table.FirstRow.Cells[1].PreferredWidth = 1F;
                table.FirstRow.Cells[2].PreferredWidth = 1F;
                table.FirstRow.Cells[3].PreferredWidth = 1F;
                table.FirstRow.Cells[4].PreferredWidthType = WidthType.Auto;
                table.FirstRow.Cells[5].PreferredWidth = 1F;

                // Numeric columns are right-aligned in the header row only; data cells keep the
                // default alignment.
                SetCellRight(doc, table.FirstRow.Cells[1].Range);
                SetCellRight(doc, table.FirstRow.Cells[2].Range);
                SetCellRight(doc, table.FirstRow.Cells[3].Range);
                SetCellRight(doc, table.FirstRow.Cells[4].Range);
                SetCellRight(doc, table.FirstRow.Cells[5].Range);

                foreach (var tradeCharge in tradeAllowanceCharges)
                {
                    var row = table.Rows.Append();

                    // The sign factor shows allowances as negative amounts. Example: an allowance
                    // of 12.50 prints as -12.50, while a charge of 12.50 prints as 12.50.
                    string charge = tradeCharge.ChargeIndicator ? "Zuschlag" : "Abschlag";
                    int factor = tradeCharge.ChargeIndicator ? 1 : -1;
                    doc.InsertSingleLineText(row.Cells[0].Range.Start, $"{charge} {tradeCharge.Reason}");
                    // Percentage and basis amount are nullable, and a missing value leaves the
                    // cell empty through the null-conditional ToString.
                    doc.InsertSingleLineText(row.Cells[1].Range.Start, $"{tradeCharge.ChargePercentage?.ToString("0.##")}");
                    doc.InsertSingleLineText(row.Cells[2].Range.Start, $"{tradeCharge.BasisAmount?.ToString("#,0.00")}");
                    doc.InsertSingleLineText(row.Cells[3].Range.Start, "");
                    // The tax cell combines the rate with the ToUnit forms of type and category
                    // code. The 0.## format drops trailing zeros, so 19.00 prints as 19 and 7.5 as
                    // 7.5.
                    doc.InsertSingleLineText(row.Cells[4].Range.Start, $"{tradeCharge.Tax.Percent:0.##} % {tradeCharge.Tax.TypeCode?.ToUnit()} ({tradeCharge.Tax.CategoryCode?.ToUnit()})");
                    doc.InsertSingleLineText(row.Cells[5].Range.Start, $"{(tradeCharge.Amount * factor):#,0.00}");
                }

                foreach (var service in serviceCharges)
                {
                    var row = table.Rows.Append();
                    doc.InsertSingleLineText(row.Cells[0].Range.Start, $"{service.Description}");
                    doc.InsertSingleLineText(row.Cells[1].Range.Start, "");
                    doc.InsertSingleLineText(row.Cells[2].Range.Start, "");
                    doc.InsertSingleLineText(row.Cells[3].Range.Start, "");
                    doc.InsertSingleLineText(row.Cells[4].Range.Start, $"{service.Tax.Percent:0.##} % {service.Tax.TypeCode?.ToUnit()} ({service.Tax.CategoryCode?.ToUnit()})");
                    doc.InsertSingleLineText(row.Cells[5].Range.Start, $"{service.Amount:#,0.00}");
                }

                foreach (TableCell cell in table.FirstRow.Cells)
                {
                    cell.BackgroundColor = Color.LightGray;
                }
                table.EndUpdate();
            }
        }

        /// <summary>
        /// Draws the payment table when there is a payment type or any creditor or debtor bank
        /// account. Each account adds one row per non-empty field, labelled with a seller prefix
        /// for creditor accounts and a buyer prefix for debtor accounts. The type code prints as
        /// its enum name.
        /// </summary>
        private void AppendZahlungsart(Document doc, List<BankAccount> creditorBankAccounts, List<BankAccount> debitorBankAccounts, PaymentMeansTypeCodes? typeCode)
        {
            if (typeCode.HasValue || creditorBankAccounts.Any() || debitorBankAccounts.Any())
            {
                doc.AppendText(Environment.NewLine);

                DocumentRange title = doc.AppendText("Zahlungsart");
                StyleBold(doc, title);
                Table table = doc.Tables.Create(doc.Range.End, 1, 2, AutoFitBehaviorType.AutoFitToWindow);
                table.BeginUpdate();

                // Write passes null for the type code when the invoice has no payment means, so
                // this row is omitted then.
                if (typeCode.HasValue)
                {
                    var row = table.Rows.Append();
                    doc.InsertSingleLineText(row.Cells[0].Range.Start, "Zahlungstyp");
                    doc.InsertSingleLineText(row.Cells[1].Range.Start, $"{typeCode}");
                }

                foreach (var bankAccount in creditorBankAccounts)
                {
                    string note = "Verkäufer-";
                    if (!string.IsNullOrEmpty(bankAccount.ID))
                    {
                        var row = table.Rows.Append();
                        doc.InsertSingleLineText(row.Cells[0].Range.Start, note + "??");
                        doc.InsertSingleLineText(row.Cells[1].Range.Start, bankAccount.ID ?? "");
                    }
                    if (!string.IsNullOrEmpty(bankAccount.Name))
                    {
                        var row = table.Rows.Append();
                        doc.InsertSingleLineText(row.Cells[0].Range.Start, note + "Kontoname");
                        doc.InsertSingleLineText(row.Cells[1].Range.Start, bankAccount.Name ?? "");
                    }
                    if (!string.IsNullOrEmpty(bankAccount.IBAN))
                    {
                        var row = table.Rows.Append();
                        doc.InsertSingleLineText(row.Cells[0].Range.Start, note + "IBAN");
                        doc.InsertSingleLineText(row.Cells[1].Range.Start, bankAccount.IBAN ?? "");
                    }
                    if (!string.IsNullOrEmpty(bankAccount.BIC))
                    {
                        var row = table.Rows.Append();
                        doc.InsertSingleLineText(row.Cells[0].Range.Start, note + "BIC");
                        doc.InsertSingleLineText(row.Cells[1].Range.Start, bankAccount.BIC ?? "");
                    }
                    if (!string.IsNullOrEmpty(bankAccount.Bankleitzahl))
                    {
                        var row = table.Rows.Append();
                        doc.InsertSingleLineText(row.Cells[0].Range.Start, note + "BLZ");
                        doc.InsertSingleLineText(row.Cells[1].Range.Start, bankAccount.Bankleitzahl ?? "");
                    }
                }

                foreach (var bankAccount in debitorBankAccounts)
                {
                    string note = "Käufer-";
                    if (!string.IsNullOrEmpty(bankAccount.ID))
                    {
                        var row = table.Rows.Append();
                        doc.InsertSingleLineText(row.Cells[0].Range.Start, note + "??");
                        doc.InsertSingleLineText(row.Cells[1].Range.Start, bankAccount.ID ?? "");
                    }
                    if (!string.IsNullOrEmpty(bankAccount.Name))
                    {
                        var row = table.Rows.Append();
                        doc.InsertSingleLineText(row.Cells[0].Range.Start, note + "Kontoname");
                        doc.InsertSingleLineText(row.Cells[1].Range.Start, bankAccount.Name ?? "");
                    }
                    if (!string.IsNullOrEmpty(bankAccount.IBAN))
                    {
                        var row = table.Rows.Append();
                        doc.InsertSingleLineText(row.Cells[0].Range.Start, note + "IBAN");
                        doc.InsertSingleLineText(row.Cells[1].Range.Start, bankAccount.IBAN ?? "");
                    }
                    if (!string.IsNullOrEmpty(bankAccount.BIC))
                    {
                        var row = table.Rows.Append();
                        doc.InsertSingleLineText(row.Cells[0].Range.Start, note + "BIC");
                        doc.InsertSingleLineText(row.Cells[1].Range.Start, bankAccount.BIC ?? "");
                    }
                    if (!string.IsNullOrEmpty(bankAccount.Bankleitzahl))
                    {
                        var row = table.Rows.Append();
                        doc.InsertSingleLineText(row.Cells[0].Range.Start, note + "BLZ");
                        doc.InsertSingleLineText(row.Cells[1].Range.Start, bankAccount.Bankleitzahl ?? "");
                    }
                }

                foreach (TableCell cell in table.FirstRow.Cells)
                {
                    cell.BackgroundColor = Color.LightGray;
                }
                // The row created by Tables.Create receives no text in this method, so it is
                // removed and the table starts with the first data row.
                table.FirstRow.Delete();
                table.EndUpdate();
            }
        }

        /// <summary>
        /// Rows are added only for terms with a description or a due date. A term with only a
        /// description leaves the due-date cell empty, because a null DateTime? formats as an empty
        /// string.
        /// </summary>
        private void AppendPaymentTerms(Document doc, IList<PaymentTerms> paymentTermsList)
        {
            if (paymentTermsList.Any())
            {
                doc.AppendText(Environment.NewLine);

                DocumentRange title = doc.AppendText("Zahlungsbedingungen");
                StyleBold(doc, title);
                Table table = doc.Tables.Create(doc.Range.End, 1, 2, AutoFitBehaviorType.AutoFitToWindow);
                table.BeginUpdate();

                table.FirstRow.Cells[1].PreferredWidth = 1F;
                doc.InsertSingleLineText(table.FirstRow.Cells[0].Range.Start, "Beschreibung");
                // Header labels are description and due date; the header row is shaded after the
                // loop.
                doc.InsertSingleLineText(table.FirstRow.Cells[1].Range.Start, "Fälligkeit");

                foreach (var paymentTerms in paymentTermsList)
                {
                    if (!string.IsNullOrEmpty(paymentTerms.Description) || paymentTerms.DueDate.HasValue)
                    {
                        var row = table.Rows.Append();
                        doc.InsertSingleLineText(row.Cells[0].Range.Start, paymentTerms.Description ?? "");
                        doc.InsertSingleLineText(row.Cells[1].Range.Start, $"{paymentTerms.DueDate:d}");
                    }
                }

                foreach (TableCell cell in table.FirstRow.Cells)
                {
                    cell.BackgroundColor = Color.LightGray;
                }
                table.EndUpdate();
            }
        }

        /// <summary>
        /// Flattens a party into label-value pairs for AppendPartyBox; an empty result means the
        /// caller skips the box. Null arguments are replaced with empty objects so the field checks
        /// below need no null tests. Dictionary.Add throws on a repeated key, which is why the
        /// address lines and tax registrations use distinct keys.
        /// </summary>
        private Dictionary<string, string> GetParty(Party party, Contact contact, List<TaxRegistration> taxRegistrations)
        {
            // Initialize dictionary
            Dictionary<string, string> dic = new Dictionary<string, string>();

            // The substitute party gets empty GlobalIDs because the ID checks below dereference
            // party.ID and party.GlobalID directly.
            party = party ?? new Party() { ID = new GlobalID(), GlobalID = new GlobalID() };
            contact = contact ?? new Contact();
            taxRegistrations = taxRegistrations ?? new List<TaxRegistration>();

            // Handle party
            if (party.ID.SchemeID.HasValue || !string.IsNullOrEmpty(party.ID.ID))
            {
                // The scheme goes in parentheses and the result is trimmed. Example: ID 123 with
                // scheme X gives "123 (X)", ID alone gives "123", and a scheme alone gives "(X)".
                var schemeId = (party.ID.SchemeID.HasValue) ? $"({party.ID.SchemeID})" : null;
                dic.Add($"Nummer", $"{party.ID.ID} {schemeId}".Trim());
            }

            if (party.GlobalID.SchemeID.HasValue || !string.IsNullOrEmpty(party.GlobalID.ID))
            {
                var schemeId = (party.GlobalID.SchemeID.HasValue) ? $"({party.GlobalID.SchemeID})" : null;
                dic.Add($"Globale Nummer", $"{party.GlobalID.ID} {schemeId}".Trim());
            }

            if (!string.IsNullOrWhiteSpace(party.Name)) { dic.Add($"Name", $"{party.Name}"); }

            // Handle contact
            if (!string.IsNullOrWhiteSpace(contact.Name))
            {
                dic.Add($"Ansprechpartner", $"{contact.Name}");
            }
            if (!string.IsNullOrWhiteSpace(contact.OrgUnit))
            {
                dic.Add($"Abteilung", $"{contact.OrgUnit}");
            }

            string address = "Anschrift";
            if (!string.IsNullOrWhiteSpace(party.ContactName)) { dic.Add($"{address}", $"{party.ContactName}"); address = ""; }
            if (!string.IsNullOrWhiteSpace(party.Street)) { dic.Add($"{address}", $"{party.Street}"); address = " "; }
            if (!string.IsNullOrWhiteSpace(party.AddressLine3)) { dic.Add($"{address}", $"{party.AddressLine3}"); address = "  "; }
            // The last line is country, postcode and city joined by spaces and trimmed, so a
            // missing country leaves no leading space. Example: postcode 12345 and city Town
            // without a country give "12345 Town".
            if (!string.IsNullOrWhiteSpace(party.Postcode) || !string.IsNullOrWhiteSpace(party.City) || party.Country.HasValue) { dic.Add($"{address}", $"{((party.Country.HasValue) ? party.Country.ToString() : null)} {party.Postcode} {party.City}".Trim()); }

            if (!string.IsNullOrWhiteSpace(contact.PhoneNo)) { dic.Add($"{Resources.phone}", $"{contact.PhoneNo}"); }
            if (!string.IsNullOrWhiteSpace(contact.FaxNo)) { dic.Add($"{Resources.fax}", $"{contact.FaxNo}"); }
            if (!string.IsNullOrWhiteSpace(contact.EmailAddress)) { dic.Add($"E-Mail", $"{contact.EmailAddress}"); }

            // Handle tax registration
            foreach (TaxRegistration item in taxRegistrations)
            {
                string note;
                // FC and VA get German labels. Unknown maps to an empty label, and any other
                // scheme maps to the text Unknown.
                switch (item.SchemeID)
                {
                    case TaxRegistrationSchemeID.FC: note = "Steuernummer"; break;
                    case TaxRegistrationSchemeID.VA: note = "USt-IdNr."; break;
                    case TaxRegistrationSchemeID.Unknown: note = ""; break;
                    default: note = "Unknown"; break;
                }
                // A key already taken (a second registration of the same scheme, or the empty key
                // of an address line) gets trailing spaces, like the address lines, to stay distinct.
                while (dic.ContainsKey(note)) note += " ";
                // The registration number is trimmed, and a null number prints as empty.
                dic.Add($"{note}", $"{item.No?.Trim()}");
            }


            // Handle legal organization
            if (party.SpecifiedLegalOrganization != null)
            {
                if (!string.IsNullOrWhiteSpace(party.SpecifiedLegalOrganization.TradingBusinessName))
                {
                    dic.Add($"Handelsname", $"{party.SpecifiedLegalOrganization.TradingBusinessName}");
                }

                if (party.SpecifiedLegalOrganization.ID != null && !string.IsNullOrEmpty(party.SpecifiedLegalOrganization.ID.ID))
                {
                    var schemeId = (party.SpecifiedLegalOrganization.ID.SchemeID.HasValue) ? $"({party.SpecifiedLegalOrganization.ID.SchemeID})" : null;
                    dic.Add($"Handelsregisternummer", $"{party.SpecifiedLegalOrganization.ID.ID} {schemeId}".Trim());
                }
            }

            return dic;
        }

        /// <summary>
        /// Writes a gray, centered line into the primary header of the first section. The edit must
        /// sit between BeginUpdateHeader and EndUpdateHeader to be stored in the header.
        /// </summary>
        private void CreateHeader(Document doc)
        {
            Section section = doc.Sections[0];
            SubDocument subDoc = section.BeginUpdateHeader(HeaderFooterType.Primary);
            var range = subDoc.AppendText($"Alle Angaben ohne Gewähr");
            StyleColor(subDoc, range, System.Drawing.Color.Gray);
            StyleCenter(subDoc, range);
            section.EndUpdateHeader(subDoc);
        }

        /// <summary>
        /// Writes a gray, centered line into the primary footer of the first section, bracketed the
        /// same way as the header.
        /// </summary>
        private void CreateFooter(Document doc)
        {
            Section section = doc.Sections[0];
            SubDocument subDoc = section.BeginUpdateFooter(HeaderFooterType.Primary);
            var range = subDoc.AppendText($"generiert mit Fabrikam XViewer");
            StyleColor(subDoc, range, System.Drawing.Color.Gray);
            StyleCenter(subDoc, range);
            section.EndUpdateFooter(subDoc);
        }

        /// <summary>
        /// Takes a SubDocument so the same helper serves both the header and footer sub-documents
        /// and the main Document, which derives from SubDocument.
        /// </summary>
        private void StyleColor(SubDocument doc, DocumentRange range, System.Drawing.Color color)
        {
            CharacterProperties charProp = doc.BeginUpdateCharacters(range);
            charProp.ForeColor = color;
            doc.EndUpdateCharacters(charProp);
            doc.EndUpdate();
        }

        /// <summary>
        /// Alignment is a paragraph property, so every paragraph the range touches is centered.
        /// </summary>
        private void StyleCenter(SubDocument doc, DocumentRange range)
        {
            ParagraphProperties paragraphProp = doc.BeginUpdateParagraphs(range);
            paragraphProp.Alignment = DevExpress.XtraRichEdit.API.Native.ParagraphAlignment.Center;
            doc.EndUpdateParagraphs(paragraphProp);
            doc.EndUpdate();
        }

        /// <summary>
        /// Sets the font size of the range in points; Write uses it after StyleBold to override the
        /// 16 points set there.
        /// </summary>
        private void StyleSize(Document doc, DocumentRange title, int size)
        {
            CharacterProperties charProp = doc.BeginUpdateCharacters(title);
            charProp.FontSize = size;
            doc.EndUpdateCharacters(charProp);
            doc.EndUpdate();
        }

        /// <summary>
        /// Besides bold, sets the size to 16 points, so every section heading styled here is
        /// 16-point bold.
        /// </summary>
        private void StyleBold(Document doc, DocumentRange title)
        {
            CharacterProperties charProp = doc.BeginUpdateCharacters(title);
            charProp.Bold = true;
            charProp.FontSize = 16;
            doc.EndUpdateCharacters(charProp);
            doc.EndUpdate();
        }

        /// <summary>
        /// Always draws the remarks table; with no notes only the header row appears. For each
        /// note, subject code and content code get their own rows, followed by a row for the
        /// trimmed text if it is not empty.
        /// </summary>
        private void AppendNotes(Document doc, List<Note> Notes)
        {
            doc.AppendText(Environment.NewLine);
            Table table = doc.Tables.Create(doc.Range.End, 1, 2, AutoFitBehaviorType.AutoFitToWindow);
            table.BeginUpdate();

            doc.InsertText(table.FirstRow.FirstCell.Range.Start, Resources.remarks);
            // Only the label column gets a preferred width; the note text column is left to the
            // autofit of the table.
            table.FirstRow.Cells[0].PreferredWidth = 1F;
            foreach (var note in Notes)
            {                
                if ((note.SubjectCode.HasValue || note.ContentCode.HasValue))
                {
                         if (note.SubjectCode.HasValue)
                    {
                        var row = table.Rows.Append();
                        doc.InsertText(row.Cells[0].Range.Start, "Betreff");
                        doc.InsertText(row.Cells[1].Range.Start, $"{note.SubjectCode}");
                    }
                    if (note.ContentCode.HasValue)
                    {
                        var row = table.Rows.Append();
                        doc.InsertText(row.Cells[0].Range.Start, "Schlüssel");
                        doc.InsertText(row.Cells[1].Range.Start, $"{note.ContentCode}");
                    }
                }

                if (!string.IsNullOrEmpty(note.Content))
                {
                    var row = table.Rows.Append();
                    // Nested conditional: the label is Bemerkung only when both codes are missing,
                    // otherwise Inhalt. Example: a note with a subject code and text yields the
                    // rows Betreff and Inhalt.
                    string title = !note.SubjectCode.HasValue
                            ? !note.ContentCode.HasValue
                                ? "Bemerkung"
                                : "Inhalt"
                            : "Inhalt";

                    doc.InsertText(row.Cells[0].Range.Start, $"{title}");
                    doc.InsertText(row.Cells[1].Range.Start, note.Content.Trim());

                }
            }

            foreach (TableCell cell in table.FirstRow.Cells)
            {
                cell.BackgroundColor = Color.LightGray;
            }
            table.EndUpdate();
        }

        /// <summary>
        /// Places the currency in the first row of the table, then adds one row for each optional
        /// header field that has a value. This table gets no header shading, unlike the other
        /// tables.
        /// </summary>
        private void AppendGlobal(Document doc, InvoiceDescriptor descriptor)
        {
            doc.AppendText(Environment.NewLine);
            Table table = doc.Tables.Create(doc.Range.End, 1, 2, AutoFitBehaviorType.AutoFitToWindow);
            table.BeginUpdate();

            doc.InsertText(table.FirstRow.Cells[0].Range.Start, "Währung");
            doc.InsertText(table.FirstRow.Cells[1].Range.Start, descriptor.Currency.ToString());

            // The billing period appears only when both start and end are set; a period with one
            // end missing is omitted.
            if (descriptor.BillingPeriodStart.HasValue && descriptor.BillingPeriodEnd.HasValue)
            {
                var row = table.Rows.Append();
                doc.InsertSingleLineText(row.Cells[0].Range.Start, "Abrechnungszeitraum");
                doc.InsertText(row.Cells[1].Range.Start, $"{descriptor.BillingPeriodStart:d} bis {descriptor.BillingPeriodEnd:d}");
            }
            // A delivery date equal to default(DateTime) is treated as absent, the same as null.
            if (descriptor.ActualDeliveryDate.HasValue && descriptor.ActualDeliveryDate != default(DateTime))
            {
                var row = table.Rows.Append();
                doc.InsertSingleLineText(row.Cells[0].Range.Start, "Liefer- und Leistungsdatum");
                doc.InsertText(row.Cells[1].Range.Start, $"{descriptor.ActualDeliveryDate:d}");
            }

            if (!string.IsNullOrEmpty(descriptor.PaymentReference))
            {
                var row = table.Rows.Append();
                doc.InsertSingleLineText(row.Cells[0].Range.Start, "Zahlungsreferenz");
                doc.InsertText(row.Cells[1].Range.Start, descriptor.PaymentReference ?? "");
            }

            if (!string.IsNullOrEmpty(descriptor.OrderNo))
            {
                var row = table.Rows.Append();
                doc.InsertSingleLineText(row.Cells[0].Range.Start, "Bestellung");
                doc.InsertText(row.Cells[1].Range.Start, descriptor.OrderNo ?? "");
            }

            // The despatch advice row appears whenever the reference object exists, even if its ID
            // is null, in which case the value cell stays empty.
            if (descriptor.DespatchAdviceReferencedDocument != null)
            {
                var row = table.Rows.Append();
                doc.InsertSingleLineText(row.Cells[0].Range.Start, "Lieferavis");
                doc.InsertText(row.Cells[1].Range.Start, descriptor.DespatchAdviceReferencedDocument.ID ?? "");
            }

            if (!string.IsNullOrEmpty(descriptor.ReferenceOrderNo))
            {
                var row = table.Rows.Append();
                doc.InsertSingleLineText(row.Cells[0].Range.Start, "Leitwege-ID");
                doc.InsertText(row.Cells[1].Range.Start, descriptor.ReferenceOrderNo ?? "");
            }

            if (!string.IsNullOrEmpty(descriptor.ContractReferencedDocument?.ID))
            {
                var row = table.Rows.Append();
                doc.InsertSingleLineText(row.Cells[0].Range.Start, "Vertragsnummer");
                doc.InsertText(row.Cells[1].Range.Start, descriptor.ContractReferencedDocument.ID ?? "");
            }

            if (!string.IsNullOrEmpty(descriptor.SpecifiedProcuringProject?.Name))
            {
                var row = table.Rows.Append();
                doc.InsertSingleLineText(row.Cells[0].Range.Start, "Projekt");
                doc.InsertText(row.Cells[1].Range.Start, descriptor.SpecifiedProcuringProject.Name ?? "");
            }

            if (!string.IsNullOrEmpty(descriptor?.SpecifiedProcuringProject?.ID))
            {
                var row = table.Rows.Append();
                doc.InsertSingleLineText(row.Cells[0].Range.Start, "Projektnummer");
                doc.InsertText(row.Cells[1].Range.Start, descriptor.SpecifiedProcuringProject.ID ?? "");
            }

            // SEPA creditor ID and mandate reference appear only when the invoice has payment
            // means; Write reads the same object for the payment type.
            if (descriptor.PaymentMeans != null)
            {
                if (!string.IsNullOrEmpty(descriptor.PaymentMeans.SEPACreditorIdentifier))
                {
                    var row = table.Rows.Append();
                    doc.InsertSingleLineText(row.Cells[0].Range.Start, "Gläubiger ID bei Lastschrift");
                    doc.InsertText(row.Cells[1].Range.Start, descriptor.PaymentMeans.SEPACreditorIdentifier ?? "");
                }
                if (!string.IsNullOrEmpty(descriptor.PaymentMeans.SEPAMandateReference))
                {
                    var row = table.Rows.Append();
                    doc.InsertSingleLineText(row.Cells[0].Range.Start, "Mandatsreferenz d. Lastschrift");
                    doc.InsertText(row.Cells[1].Range.Start, descriptor.PaymentMeans.SEPAMandateReference ?? "");
                }
            }

            table.EndUpdate();
        }

        /// <summary>
        /// Callers pass only non-empty dictionaries. The trimmed title goes into the first header
        /// cell, and each entry becomes one row with its key as label. Space-only keys from
        /// GetParty print as blank labels.
        /// </summary>
        private void AppendPartyBox(Document doc, string title, Dictionary<string, string> party)
        {
            doc.AppendText(Environment.NewLine);
            Table table = doc.Tables.Create(doc.Range.End, 1, 2, AutoFitBehaviorType.AutoFitToWindow);

            table.BeginUpdate();
            doc.InsertText(table.FirstRow.FirstCell.Range.Start, $"{title.Trim()}");
            foreach (KeyValuePair<string, string> item in party)
            {
                var row = table.Rows.Append();
                doc.InsertSingleLineText(row.Cells[0].Range.Start, item.Key);
                doc.InsertText(row.Cells[1].Range.Start, item.Value);
            }
            foreach (TableCell cell in table.FirstRow.Cells)
            {
                cell.BackgroundColor = Color.LightGray;
            }
            table.EndUpdate();
        }

        /// <summary>
        /// Prints the document totals as eight fixed rows, from line total to amount due, with
        /// every value cell right-aligned. Allowance total and prepaid amount are multiplied by
        /// prepaidFactor (-1) so they read as deductions. Example: an allowance total of 5.00
        /// prints as -5.00 and a prepayment of 100.00 as -100.00. A null from Fmt.ToString becomes
        /// an empty cell.
        /// </summary>
        private void AppendSum(Document doc, InvoiceDescriptor descriptor)
        {
            int prepaidFactor = -1;
            doc.AppendText(Environment.NewLine);
            DocumentRange range = doc.AppendText("Belegsummen");
            StyleBold(doc, range);
            Table table = doc.Tables.Create(doc.Range.End, 1, 2, AutoFitBehaviorType.AutoFitToWindow);
            table.BeginUpdate();

            doc.InsertSingleLineText(table.Rows[0].Cells[0].Range.Start, "Positionssumme");
            doc.InsertSingleLineText(table.Rows[0].Cells[1].Range.Start, Fmt.ToString(descriptor.LineTotalAmount, "#,0.00") ?? "");


            var row = table.Rows.Append();
            doc.InsertText(row.Cells[0].Range.Start, "Gesamtbetrag der Zuschläge");
            doc.InsertText(row.Cells[1].Range.Start, Fmt.ToString(descriptor.ChargeTotalAmount, "#,0.00") ?? "");

            row = table.Rows.Append();
            doc.InsertText(row.Cells[0].Range.Start, "Gesamtbetrag der Abschläge");
            doc.InsertText(row.Cells[1].Range.Start, Fmt.ToString(descriptor.AllowanceTotalAmount * prepaidFactor, "#,0.00") ?? "");


            row = table.Rows.Append();
            doc.InsertText(row.Cells[0].Range.Start, "Rechnungssumme ohne USt.");
            doc.InsertText(row.Cells[1].Range.Start, Fmt.ToString(descriptor.TaxBasisAmount, "#,0.00") ?? "");

            row = table.Rows.Append();
            doc.InsertText(row.Cells[0].Range.Start, Resources.taxAmount);
            doc.InsertText(row.Cells[1].Range.Start, Fmt.ToString(descriptor.TaxTotalAmount, "#,0.00") ?? "");

            row = table.Rows.Append();
            doc.InsertText(row.Cells[0].Range.Start, "Bruttosumme");
            doc.InsertText(row.Cells[1].Range.Start, Fmt.ToString(descriptor.GrandTotalAmount, "#,0.00") ?? "");

            row = table.Rows.Append();
            doc.InsertText(row.Cells[0].Range.Start, "Erhaltene Anzahlungen");
            doc.InsertText(row.Cells[1].Range.Start, Fmt.ToString(descriptor.TotalPrepaidAmount * prepaidFactor, "#,0.00") ?? "");

            row = table.Rows.Append();
            doc.InsertText(row.Cells[0].Range.Start, "Zahlbetrag");
            doc.InsertText(row.Cells[1].Range.Start, Fmt.ToString(descriptor.DuePayableAmount, "#,0.00") ?? "");

            // Rows.Count is read after all eight rows were appended, so the loop right-aligns the
            // first row too.
            for (int i = 0; i < table.Rows.Count(); i++)
            {
                ParagraphProperties paragraphProp = doc.BeginUpdateParagraphs(table.Rows[i].Cells[1].Range);
                paragraphProp.Alignment = DevExpress.XtraRichEdit.API.Native.ParagraphAlignment.Right;
                doc.EndUpdateParagraphs(paragraphProp);
            }
            table.EndUpdate();
        }

        /// <summary>
        /// Adds one row per tax entry: category, goods value, allowance/charge share, taxable base,
        /// rate and tax amount. The share is recomputed from the document-level allowances and
        /// service charges, and the goods value is the base minus that share. The table is drawn
        /// even when the invoice has no tax entries.
        /// </summary>
        private void AppendTax(Document doc, List<Tax> taxes, IList<TradeAllowance> tradeAllowanceCharges, List<ServiceCharge> serviceCharges)
        {
            doc.AppendText(Environment.NewLine);
            DocumentRange range = doc.AppendText("Umsatzsteueraufschlüsselung");
            StyleBold(doc, range);
            Table table = doc.Tables.Create(doc.Range.End, 1, 6, AutoFitBehaviorType.AutoFitToWindow);
            table.BeginUpdate();

            doc.InsertSingleLineText(table.FirstRow.Cells[0].Range.Start, $"{Resources.taxCategory}");
            doc.InsertSingleLineText(table.FirstRow.Cells[1].Range.Start, $"Warenwert");
            doc.InsertSingleLineText(table.FirstRow.Cells[2].Range.Start, $"Zu-/Abschlag");
            doc.InsertSingleLineText(table.FirstRow.Cells[3].Range.Start, $"Basisbetrag");
            doc.InsertSingleLineText(table.FirstRow.Cells[4].Range.Start, $"{Resources.tax}");
            doc.InsertSingleLineText(table.FirstRow.Cells[5].Range.Start, $"{Resources.taxAmount}");

            SetCellRight(doc, table.FirstRow.Cells[1].Range);
            SetCellRight(doc, table.FirstRow.Cells[2].Range);
            SetCellRight(doc, table.FirstRow.Cells[3].Range);
            SetCellRight(doc, table.FirstRow.Cells[4].Range);
            SetCellRight(doc, table.FirstRow.Cells[5].Range);

            foreach (var item in taxes)
            {
                var row = table.Rows.Append();
                doc.InsertSingleLineText(row.Cells[0].Range.Start, $"{item.TypeCode?.ToUnit()} " + $"({item.CategoryCode?.ToUnit()})");

                // Allowances and charges are matched to a tax row by percentage and category, so
                // two tax categories with the same rate each receive only their own sum. Allowances
                // count negative and charges count positive. Example: a 10.00 charge and a 3.00
                // allowance at 19 % give 7.00.
                var Allowance = tradeAllowanceCharges.Where(w => w.Tax.Percent.Equals(item.Percent) && w.Tax.CategoryCode == item.CategoryCode).Sum(s => s.Amount * (s.ChargeIndicator ? 1 : -1));
                // Service charges are added without a sign factor, so they always raise the share.
                var Service = serviceCharges.Where(w => w.Tax.Percent.Equals(item.Percent) && w.Tax.CategoryCode == item.CategoryCode).Sum(s => s.Amount);
                var acAmount = Allowance + Service;
                // Example: a base of 107.00 with a share of 7.00 prints 100.00 as goods value and
                // 7.00 as share. A share of 0 leaves both cells empty, so such rows show only the
                // base.
                if(acAmount != 0)
                {
                    doc.InsertSingleLineText(row.Cells[1].Range.Start, $"{(item.BasisAmount - acAmount):#,0.00}");
                    doc.InsertSingleLineText(row.Cells[2].Range.Start, $"{acAmount:#,0.00}");
                }

                doc.InsertSingleLineText(row.Cells[3].Range.Start, $"{item.BasisAmount:#,0.00}");
                doc.InsertSingleLineText(row.Cells[4].Range.Start, $"{item.Percent:0.##} %");
                doc.InsertSingleLineText(row.Cells[5].Range.Start, $"{item.TaxAmount:#,0.00}");

                SetCellRight(doc, row.Cells[1].Range);
                SetCellRight(doc, row.Cells[2].Range);
                SetCellRight(doc, row.Cells[3].Range);
                SetCellRight(doc, row.Cells[4].Range);
                SetCellRight(doc, row.Cells[5].Range);
            }

            foreach (TableCell cell in table.FirstRow.Cells)
            {
                cell.BackgroundColor = Color.LightGray;
            }
            table.EndUpdate();
        }

        /// <summary>
        /// Adds one row per line item. The description cell gathers name, description, dates,
        /// product characteristics, notes, allowances, charges, referenced documents, article
        /// numbers, accounting accounts and global ID as separate lines. Numeric columns are
        /// right-aligned in the header and in every data row.
        /// </summary>
        private void AppendPositionen(Document doc, List<TradeLineItem> tradeLineItems)
        {
            doc.AppendText(Environment.NewLine);
            DocumentRange range = doc.AppendText("Positionsdaten");
            StyleBold(doc, range);
            Table table = doc.Tables.Create(doc.Range.End, 1, 6, AutoFitBehaviorType.AutoFitToWindow);
            table.BeginUpdate();

            doc.InsertSingleLineText(table.Rows[0].Cells[0].Range.Start, $"{Resources.pos}");
            doc.InsertSingleLineText(table.Rows[0].Cells[1].Range.Start, $"{Resources.description}");
            doc.InsertSingleLineText(table.Rows[0].Cells[2].Range.Start, $"Nettopreis");
            doc.InsertSingleLineText(table.Rows[0].Cells[3].Range.Start, $"{Resources.amount}");
            doc.InsertSingleLineText(table.Rows[0].Cells[4].Range.Start, $"{Resources.tax}");
            doc.InsertSingleLineText(table.Rows[0].Cells[5].Range.Start, $"Nettobetrag");


            table.FirstRow.Cells[0].PreferredWidth = 1F;
            table.FirstRow.Cells[1].PreferredWidthType = WidthType.Auto;
            table.FirstRow.Cells[2].PreferredWidth = 1F;
            table.FirstRow.Cells[3].PreferredWidthType = WidthType.Auto;
            table.FirstRow.Cells[4].PreferredWidth = 1F;
            table.FirstRow.Cells[5].PreferredWidth = 1F;

            SetCellRight(doc, table.FirstRow.Cells[2].Range);
            SetCellRight(doc, table.FirstRow.Cells[3].Range);
            SetCellRight(doc, table.FirstRow.Cells[4].Range);
            SetCellRight(doc, table.FirstRow.Cells[5].Range);

            foreach (TradeLineItem item in tradeLineItems)
            {
                var row = table.Rows.Append();
                // AssociatedDocument is dereferenced without a check here and again for the notes,
                // so each line item needs one.
                doc.InsertSingleLineText(row.Cells[0].Range.Start, item.AssociatedDocument.LineID);
                StringBuilder sb = new StringBuilder();
                sb.AppendLine($"{item.Name}");
                if (!string.IsNullOrEmpty(item.Description))
                {
                    sb.AppendLine($"{item.Description}");
                }
                if (item.ActualDeliveryDate.HasValue) sb.AppendLine($"{Resources.deliveryDate}: {item.ActualDeliveryDate:d}");
                if (item.BillingPeriodStart.HasValue && item.BillingPeriodEnd.HasValue) sb.AppendLine($"Berechnungszeitraum: {item.BillingPeriodStart:d} bis {item.BillingPeriodEnd:d}");
                foreach (ApplicableProductCharacteristic characteristic in item.ApplicableProductCharacteristics)
                {
                    sb.AppendLine($"{characteristic.Description}: {characteristic.Value}");
                }

                foreach (Note note in item.AssociatedDocument.Notes)
                {
                    // Subject code, content code and text are joined with spaces, every occurrence
                    // of Unknown is removed, and the result is trimmed. A note whose parts are all
                    // empty or Unknown adds no line.
                    var v = $"{note.SubjectCode} {note.ContentCode} {note.Content}".Replace("Unknown", "").Trim();
                    if (!string.IsNullOrEmpty(v))
                    {
                        sb.AppendLine($"{v}");
                    }
                }

                foreach (TradeAllowance allow in item.GetSpecifiedTradeAllowances())
                {
                    string charge = allow.ChargeIndicator ? "Zuschlag:" : "Abschlag:";
                    int factor = allow.ChargeIndicator ? 1 : -1;
                    // Allowances print negated. Example: a 2.00 allowance appears as Abschlag, its
                    // reason and -2.00.
                    sb.AppendLine($"{charge} {allow.Reason}: {allow.ActualAmount * factor:#,0.00}");
                }

                // The allowances are already listed above, so only the charges follow here.
                foreach (AbstractTradeAllowanceCharge allow in item.GetTradeAllowanceCharges().Where(w => w.ChargeIndicator))
                {
                    string charge = allow.ChargeIndicator ? "Zuschlag:" : "Abschlag:";
                    int factor = allow.ChargeIndicator ? 1 : -1;
                    sb.AppendLine($"{charge} {allow.Reason}: {allow.ActualAmount * factor:#,0.00}");
                }

                // Each referenced document shows its ID followed by the short-date issue date; a
                // missing date adds nothing after the ID.
                if (item.BuyerOrderReferencedDocument != null) sb.AppendLine($"Bestellung-Nr.: " + item.BuyerOrderReferencedDocument.ID + " " + item.BuyerOrderReferencedDocument.IssueDateTime?.ToString("d"));
                if (item.ContractReferencedDocument != null) sb.AppendLine(Resources.refContractdocument + ": " + item.ContractReferencedDocument.ID + " " + item.ContractReferencedDocument.IssueDateTime?.ToString("d"));
                if (item.DeliveryNoteReferencedDocument != null) sb.AppendLine(Resources.refDeliveryNote + ": " + item.DeliveryNoteReferencedDocument.ID + " " + item.DeliveryNoteReferencedDocument.IssueDateTime?.ToString("d"));
                if (!string.IsNullOrWhiteSpace(item.BuyerAssignedID)) sb.AppendLine("Art-Nr-Kunde: " + item.BuyerAssignedID);
                if (!string.IsNullOrWhiteSpace(item.SellerAssignedID)) sb.AppendLine("Art-Nr.: " + item.SellerAssignedID);

                foreach (ReceivableSpecifiedTradeAccountingAccount account in item.ReceivableSpecifiedTradeAccountingAccounts)
                {
                    sb.AppendLine($"{Resources.account}: {account.TradeAccountID} {account.TradeAccountTypeCode}");
                }

                if (item.GlobalID != null)
                {
                    // The global ID uses the same "ID (scheme)" form as in GetParty; when neither
                    // part is set, no line is added.
                    var gid = (item.GlobalID.ID + " " + (!item.GlobalID.SchemeID.HasValue ? "" : $"({item.GlobalID.SchemeID})")).Trim();
                    if (!string.IsNullOrEmpty(gid))
                    {
                        sb.AppendLine(gid);
                    }
                }
                // Trim removes the newline that AppendLine leaves after the last line, so no empty
                // line is left at the bottom of the cell.
                doc.InsertText(row.Cells[1].Range.Start, sb.ToString().Trim());




                doc.InsertSingleLineText(row.Cells[2].Range.Start, Fmt.ToString(item.NetUnitPrice, "#,0.00##") ?? "");

                // Quantity shows up to four decimals with trailing zeros dropped: 2.50 prints as
                // 2.5 and 3 as 3, followed by the ToUnit form of the unit code.
                doc.InsertSingleLineText(row.Cells[3].Range.Start, $"{item.BilledQuantity:0.####} {item.UnitCode?.ToUnit()}");

                // The 0.## format turns a rate of 19.00 into 19 % and 7.50 into 7.5 %.
                doc.InsertSingleLineText(row.Cells[4].Range.Start, $"{item.TaxPercent:0.##} %");
                doc.InsertSingleLineText(row.Cells[5].Range.Start, Fmt.ToString(item.LineTotalAmount, "#,0.00") ?? "");

                SetCellRight(doc, row.Cells[2].Range);
                SetCellRight(doc, row.Cells[3].Range);
                SetCellRight(doc, row.Cells[4].Range);
                SetCellRight(doc, row.Cells[5].Range);
            }

            // Header cells are shaded and vertically centered.
            foreach (TableCell cell in table.FirstRow.Cells)
            {
                cell.BackgroundColor = Color.LightGray;
                cell.VerticalAlignment = DevExpress.XtraRichEdit.API.Native.TableCellVerticalAlignment.Center;
            }
            table.EndUpdate();
        }

        /// <summary>
        /// Right-aligns the paragraphs of a cell range. Callers use it for numeric columns,
        /// applying it to header and data cells one by one.
        /// </summary>
        private void SetCellRight(Document doc, DocumentRange range)
        {
            ParagraphProperties paragraphProp = doc.BeginUpdateParagraphs(range);
            paragraphProp.Alignment = DevExpress.XtraRichEdit.API.Native.ParagraphAlignment.Right;
            doc.EndUpdateParagraphs(paragraphProp);
        }
    }
}
