/*
 * Turns selected invoice records into ZUGFeRD/XRechnung electronic invoices. CreateInvoices stores
 * the settings, may ask for export details and for how to treat back-dated invoices, and then runs
 * CreateInvoice for each id. CreateInvoice reads the record into a SettingModel through
 * GetRechnung and its buyer, seller and invoicee helpers, and lets IsValid collect every missing
 * or inconsistent field. Only a record with no findings is built into an InvoiceDescriptor, saved
 * as XML in a temp folder and handed to DocumentService. The settings object lives in a field, so
 * every private method depends on CreateInvoices having set it first.
 */
using Cobra.Common;
using Cobra.Common.Database.Data;
using EvroTra.XRechnung.Common.Handler;
using EvroTra.XRechnung.Common.Model;
using EvroTra.XRechnung.Common.Services;
using EvroTra.XRechnung.Library.Models;
using EvroTra.XRechnung.WPF.Views;
using DevExpress.Xpo;
using DevExpress.Xpo.DB;
using s2industries.ZUGFeRD;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;

namespace EvroTra.XRechnung.Library.Handler
{
    /// <summary>
    /// An instance holds one settings object per run and the ids created so far. Nothing in this
    /// class clears filter, so it keeps growing when the instance is reused for several runs.
    /// </summary>
    public class XRechnungsHandler
    {
        /// <summary>
        /// All generated XML files go into one subfolder of the user's temp directory. Each file
        /// gets a fresh GUID name, so the files of different records do not overwrite each other.
        /// </summary>
        private readonly string path = Path.Combine(Path.GetTempPath(), "E-Rechnung");
        /// <summary>
        /// CreateInvoices assigns this at its start, and every other private method reads it, so
        /// none of them may run before CreateInvoices.
        /// </summary>
        private XRechnung_Setting setting;
        /// <summary>
        /// Holds the ids of records that were created without findings, in processing order,
        /// accumulated over every call on this instance.
        /// </summary>
        public List<int> filter = new List<int>();
        /// <summary>
        /// Returns true only when every id produced an invoice. An aborted run, or any record with
        /// findings, gives false. An empty id list passes CheckBillDate with false, shows "Es
        /// wurden 0 von 0", and returns true because 0 equals 0.
        /// </summary>
        public bool CreateInvoices(XRechnung_Setting setting, List<int> ids)
        {
            GC.Collect();
            this.setting = setting;
            // The folder must exist before CreateInvoice opens a FileStream in it; otherwise
            // opening the stream would throw DirectoryNotFoundException.
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            // Without the export dialog the run starts at once. With the dialog, closing it
            // without confirming aborts the run before any record is read.
            bool start = true;

            PbdService pbdService = new PbdService();
            // When both PbdService conditions hold, the dialog writes type, reason, target and
            // country into the shared setting, so the later InsertDSG calls receive a setting that
            // carries these values.
            if (pbdService.PbdActive && pbdService.PbdExportAskForReasonAskForSingleLetter())
            {
                start = AskExportSource(setting);
            }


            if (start)
            {
                int created = 0;
                List<string> invalids = new List<string>();
                // There are three outcomes. True lets back-dated invoices through, false makes
                // IsValid reject them, and null (the prompt was answered with neither Yes nor No)
                // aborts the whole run before any record is built.
                bool? ignoreBillDate = CheckBillDate(ids);
                if (ignoreBillDate.HasValue)
                {
                    foreach (var id in ids)
                    {
                        // created counts successes only, so the progress text does not advance past
                        // records that failed validation.
                        MessageBoxHandler.ShowSplashScreen("", string.Format("{0} von {1}", created, ids.Count));
                        // An empty list means the invoice was built and DocumentService produced a
                        // document. Anything else is a list of field names or messages.
                        var invalid = CreateInvoice(id, ignoreBillDate);

                        if (!invalid.Any())
                        {
                            // InsertDSG, the filter entry and the counter are reached only for
                            // records without findings. A failed record leaves nothing behind
                            // except its line in the summary.
                            pbdService.InsertDSG(this.setting, id);
                            filter.Add(id);
                            created++;
                        }
                        else
                        {
                            // Each failing record becomes one summary line, for example "ID:5,
                            // Währung, Lieferdatum".
                            invalids.Add(string.Format("ID:{0}, ", id) + string.Join(", ", invalid));
                        }
                    }

                    // The short confirmation appears only when a single selected record succeeded.
                    // Every other case, including a single failed record, shows the summary.
                    if (created == 1 && ids.Count == 1)
                    {
                        MessageBoxHandler.Info("E-Rechnung wurde erstellt.", "E-Rechnung");
                    }
                    else
                    {
                        string msg = string.Format("Es wurden {0} von {1} E-Rechnungen erstellt.", created, ids.Count);
                        if (invalids.Any())
                        {
                            msg += Environment.NewLine + Environment.NewLine +
                            "Die folgenden Datensätze sind unvollständig oder fehlerhaft:" + Environment.NewLine + Environment.NewLine +
                            string.Join(Environment.NewLine, invalids);
                        }

                        // InfoHtml is used because some findings, such as the country-code entries
                        // from IsValid, carry anchor markup.
                        MessageBoxHandler.InfoHtml(msg, "E-Rechnung");
                    }
                    // Refreshes the invoice table and CONTACTS once after the whole batch,
                    // whatever the results of the individual records were.
                    Helper.RefreshTable(new[] { setting.InvoiceTable, "CONTACTS" });

                    return created == ids.Count;
                }
                else
                {
                    // Reached when the back-date prompt was dismissed, before any record was
                    // built.
                    MessageBoxHandler.Show("Der Vorgang wurde abgebrochen.", "E-Rechnung");
                }
            }
            else
            {
                MessageBoxHandler.Show("Der Vorgang wurde abgebrochen.", "E-Rechnung");
            }
            return false;
        }

        /// <summary>
        /// The WPF dialog has a method of its own, so that a run which does not ask needs no WPF.
        /// </summary>
        private bool AskExportSource(XRechnung_Setting setting)
        {
            // Result is read by position: index 0 is the type, 1 the reason, 2 the target and 3
            // the country, copied into the shared setting in that order.
            var view = new ExportSource(setting, "Angaben zum Grund für Export und Weitergabe");
            // ShowDialog returns a nullable bool. Only an explicit true counts, so closing the
            // window also cancels the run.
            if (view.ShowDialog() == true)
            {
                setting.PbdType = view.Result[0];
                setting.PbdExportReason = view.Result[1];
                setting.PbdExportTarget = view.Result[2];
                setting.PbdCountry = view.Result[3];
                return true;
            }
            return false;
        }

        /// <summary>
        /// Reads every record once, before the batch, and counts invoice dates earlier than today.
        /// Records with no configured date field, or with an empty date (MinValue, which
        /// Convert.ToDateTime gives for null), are not counted. The user is asked only when at
        /// least one date lies in the past. Otherwise the method returns false, which rejects
        /// nothing because no date is in the past.
        /// </summary>
        private bool? CheckBillDate(List<int> ids)
        {
            var backDatedCount = 0;
            foreach (var id in ids)
            {
                var data = Helper.GetRecord(setting.InvoiceTable, id);
                DateTime? rechnungsDatum = (setting.InvoiceDate != null ? Convert.ToDateTime(data.GetMemberValue(setting.InvoiceDate)) : null);
                if (rechnungsDatum != null && rechnungsDatum != DateTime.MinValue &&
                    rechnungsDatum < DateTime.Today)
                {
                    backDatedCount++;
                }
            }

            if (backDatedCount > 0)
            {
                //Are you sure you want to continue?
                var answer = MessageBoxHandler.InfoYesNo($"Das Rechnungsdatum von {backDatedCount} E-Rechnungen liegt nicht in der Zukunft." +
                                Environment.NewLine + "Möchten Sie diese rückdatieren und erstellen?", "E-Rechnung");

                // Yes maps to true and No to false. Any other answer maps to null, which
                // CreateInvoices treats as an abort.
                if (answer == System.Windows.Forms.DialogResult.Yes)
                {
                    return true;
                }
                else if (answer == System.Windows.Forms.DialogResult.No)
                {
                    return false;
                }
                else
                {
                    return null;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the findings for one record; an empty list means the XML was written and the PDF
        /// step succeeded. IsValid must run before the descriptor is built, because it turns an
        /// empty reference date into null and renames attachments, and the build step reads both.
        /// The .Value accesses on Rechnungsdatum, Währung and the buyer's country rely on IsValid
        /// having rejected records where these are missing.
        /// </summary>
        private List<string> CreateInvoice(int id, bool? ignoreBillDate)
        {
            var data = Helper.GetRecord(setting.InvoiceTable, id);
            var rechnung = GetRechnung(data);

            var invalids = IsValid(rechnung, ignoreBillDate);
            if (!invalids.Any())
            {
                //created
                InvoiceDescriptor einvoice = InvoiceDescriptor.CreateInvoice(rechnung.Rechnungsnummer, rechnung.Rechnungsdatum.Value, rechnung.Währung.Value, "");

                // The Leitweg_ID goes into ReferenceOrderNo only when it is present; an empty one
                // leaves that property untouched.
                einvoice.OrderNo = rechnung.Bestellnummer;
                if (!String.IsNullOrEmpty(rechnung.Buyer.Leitweg_ID))
                {
                    einvoice.ReferenceOrderNo = rechnung.Buyer.Leitweg_ID;
                }
                einvoice.InvoiceNo = rechnung.Rechnungsnummer;

                if (!string.IsNullOrEmpty(rechnung.Bemerkung))
                {
                    einvoice.AddNote(rechnung.Bemerkung);
                }

                // The preceding-invoice reference is written only as an id-and-date pair. IsValid
                // has already rejected records that carry just one half of it.
                if (!string.IsNullOrEmpty(rechnung.IssuerAssignedID) &&
                    rechnung.FormattedIssueDateTime != null)
                {
                    einvoice.AddInvoiceReferencedDocument(rechnung.IssuerAssignedID, formattedIssueDateTime: rechnung.FormattedIssueDateTime);
                }

                // Attachments arrive here under the names IsValid gave them, for example "Anhang
                // 7.pdf", with the original extension kept.
                foreach (var attachment in rechnung.Attachments)
                {
                    einvoice.AddAdditionalReferencedDocument(attachment.Description, AdditionalReferencedDocumentTypeCode.ReferenceDocument, attachmentBinaryObject: attachment.FileBytes, filename: attachment.FileName);
                }

                if (!string.IsNullOrEmpty(rechnung.Projektkennung))
                {
                    einvoice.SetSpecifiedProcuringProject(null, rechnung.Projektkennung);
                }
                einvoice.SetContractReferencedDocument(rechnung.Vertragsnummer);

                // The buyer's debtor number is passed as its id, and the trade register number as
                // the id of its legal organisation.
                einvoice.SetBuyer(rechnung.Buyer.Name, rechnung.Buyer.ZipCode, rechnung.Buyer.City, rechnung.Buyer.Street, rechnung.Buyer.Country.Value, rechnung.Buyer.Id, legalOrganisation: new LegalOrganization { ID = new GlobalID { ID = rechnung.Buyer.Handelsregisternummer } });
                // With a separate invoicee, its name and address go into the Invoicee party, and
                // its VAT id and contact replace the buyer's. The buyer's own VAT id and contact
                // are then not written.
                if (rechnung.Invoicee != null)
                {
                    einvoice.Invoicee = new Party
                    {
                        Name = rechnung.Invoicee.Name,
                        Street = rechnung.Invoicee.Street,
                        Postcode = rechnung.Invoicee.ZipCode,
                        City = rechnung.Invoicee.City,
                        Country = rechnung.Invoicee.Country,
                    };
                    einvoice.AddBuyerTaxRegistration(rechnung.Invoicee.UstIdNr, TaxRegistrationSchemeID.VA);
                    einvoice.SetBuyerContact(rechnung.Invoicee.Contact, email: rechnung.Invoicee.Email, phoneno: rechnung.Invoicee.Phone);
                }
                else
                {
                    einvoice.AddBuyerTaxRegistration(rechnung.Buyer.UstIdNr, TaxRegistrationSchemeID.VA);
                    einvoice.SetBuyerContact(rechnung.Buyer.Contact, email: rechnung.Buyer.Email, phoneno: rechnung.Buyer.Phone);
                }


                // The seller gets two registrations: the tax number under scheme FC and the VAT id
                // under scheme VA.
                einvoice.AddSellerTaxRegistration(rechnung.Seller.Steuernummer, TaxRegistrationSchemeID.FC);
                einvoice.AddSellerTaxRegistration(rechnung.Seller.UstIdNr, TaxRegistrationSchemeID.VA);

                einvoice.SetSeller(rechnung.Seller.Name, rechnung.Seller.ZipCode, rechnung.Seller.City, rechnung.Seller.Street, rechnung.Seller.Country.Value);
                einvoice.SetSellerContact(rechnung.Seller.Contact, email: rechnung.Seller.Email, phoneno: rechnung.Seller.Phone);

                // Direct debit takes the mandate, creditor id and debtor IBAN from the invoicee
                // when there is one, otherwise from the buyer, and IsValid checks exactly that
                // party. Every other payment means uses the seller account from the settings,
                // whose IBAN had its spaces removed in GetRechnung.
                if (rechnung.Zahlungsart == PaymentMeansTypeCodes.SEPADirectDebit)
                {
                    if (rechnung.Invoicee != null)
                    {
                        einvoice.SetPaymentMeansSepaDirectDebit(rechnung.Invoicee.CreditorIdentifier, rechnung.Invoicee.MandateReference);
                        einvoice.AddDebitorFinancialAccount(rechnung.Invoicee.IBAN);
                    }
                    else
                    {
                        einvoice.SetPaymentMeansSepaDirectDebit(rechnung.Buyer.CreditorIdentifier, rechnung.Buyer.MandateReference);
                        einvoice.AddDebitorFinancialAccount(rechnung.Buyer.IBAN);
                    }
                }
                else
                {
                    einvoice.SetPaymentMeans(rechnung.Zahlungsart);
                    einvoice.AddCreditorFinancialAccount(iban: rechnung.IBAN, bic: rechnung.BIC, accountName: rechnung.Kontoinhaber);
                }
                einvoice.PaymentReference = rechnung.Verwendungszweck;

                // Either a billing period or a delivery date is written, never both. This matches
                // the fields IsValid demanded for the same setting.
                if (setting.BillingPeriod)
                {
                    einvoice.BillingPeriodStart = rechnung.Von;
                    einvoice.BillingPeriodEnd = rechnung.Bis;
                }
                else
                {
                    einvoice.ActualDeliveryDate = rechnung.Lieferdatum;
                }

                // The line total and the surcharge and discount totals come from GetRechnung. The
                // remaining amounts are read from SettingModel as it supplies them.
                einvoice.SetTotals(rechnung.Gesamtbetrag_der_Positionen, rechnung.Gesamtbetrag_der_Zuschläge, rechnung.Gesamtbetrag_der_Abschläge, rechnung.taxBasisAmount, rechnung.taxTotalAmount, rechnung.grandTotalAmount, rechnung.Anzahlungsbetrag, rechnung.duePayableAmount);

                // Lines are grouped by rate and category code. Basis and tax are the sums of the
                // lines' NETTO and TaxAmount, e.g. two 19 % lines with nets 100 and 50 give a basis
                // of 150.
                var groupedTaxes = rechnung.Position
                    .GroupBy(p => new { p.TaxPercent, p.TaxCategoryCodes })
                    .Select(s => new TaxGroup()
                    {
                        Percent = s.Key.TaxPercent,
                        CategoryCodes = s.Key.TaxCategoryCodes,
                        BasisAmount = s.Sum(x => x.NETTO),
                        TaxAmount = s.Sum(x => x.TaxAmount)
                    })
                    .ToList();

                // A charge whose rate and category match no line still needs a tax entry. Such
                // charges get one empty group per rate and category, with basis 0 and tax 0, which
                // the loop below fills from the charges alone.
                var missingCharges = rechnung.Charges
                    .Where(charge => !groupedTaxes.Any(tax => tax.Percent == charge.TaxPercent && tax.CategoryCodes == charge.TaxCategoryCodes))
                    .GroupBy(charge => new { charge.TaxPercent, charge.TaxCategoryCodes }).Select(s => s.First())
                    .ToList();

                if (missingCharges.Any())
                {
                    foreach (var charge in missingCharges)
                    {
                        groupedTaxes.Add(new TaxGroup
                        {
                            Percent = charge.TaxPercent,
                            CategoryCodes = charge.TaxCategoryCodes
                        });
                    }
                }

                // For each group, the charges with the same rate and category are added with a
                // sign, discounts counting negative. Example: a 19 % group with basis 150 and tax
                // 28.50, plus a surcharge of 10 with tax 1.90 and a discount of 5 with tax 0.95,
                // gives basis 155 and tax 29.45. The last argument receives the signed charge sum
                // alone, which is 5.
                foreach (var taxGroup in groupedTaxes)
                {
                    einvoice.AddApplicableTradeTax(
                        taxGroup.BasisAmount
                        + rechnung.Charges.Where(s => s.TaxPercent == taxGroup.Percent && s.TaxCategoryCodes == taxGroup.CategoryCodes).Sum(x => x.Amount * (x.IsDiscount ? -1 : 1)),
                        taxGroup.Percent,
                        taxGroup.TaxAmount + rechnung.Charges.Where(s => s.TaxPercent == taxGroup.Percent && s.TaxCategoryCodes == taxGroup.CategoryCodes).Sum(x => x.TaxAmount * (x.IsDiscount ? -1 : 1)),
                        TaxTypes.VAT,
                        taxGroup.CategoryCodes,
                        rechnung.Charges.Where(s => (s.TaxPercent == taxGroup.Percent && s.TaxCategoryCodes == taxGroup.CategoryCodes)).Sum(x => x.Amount * (x.IsDiscount ? -1 : 1)));

                }

                // Adds one payment term that holds the configured text and the due date, which
                // IsValid required.
                einvoice.AddTradePaymentTerms(rechnung.Zahlungsbedingungen, rechnung.Fälligkeitsdatum);

                TradeLineItem item;
                // Lines are written in the order GetRechnung sorted them.
                foreach (var pos in rechnung.Position)
                {
                    // Net and gross unit price are both the net price, and the unit code is fixed
                    // to C62. Quantity, line total, rate and category come straight from the line.
                    item = einvoice.AddTradeLineItem(
                        name: pos.Bezeichnung,
                        netUnitPrice: pos.Einzelpreis_NETTO,
                        grossUnitPrice: pos.Einzelpreis_NETTO,
                        unitCode: QuantityCodes.C62,
                        billedQuantity: pos.Menge,
                        taxType: TaxTypes.VAT,
                        categoryCode: pos.TaxCategoryCodes,
                        lineTotalAmount: pos.NETTO,
                        taxPercent: pos.TaxPercent,
                        sellerAssignedID: pos.Artikel_Nr,
                        comment: pos.Detailbeschreibung
                        );

                    item.AddReceivableSpecifiedTradeAccountingAccount(pos.Buchungsreferenz);

                    // A non-zero line discount becomes an allowance on that line. Without a
                    // reason, the allowance is named after the line id, for example "Rabatt Pos.
                    // 2".
                    if (pos.Nachlassbetrag != decimal.Zero)
                    {
                        string allowanceReason = !string.IsNullOrEmpty(pos.Nachlassgrund) ? pos.Nachlassgrund : "Rabatt Pos. " + item.AssociatedDocument.LineID;
                        item.AddSpecifiedTradeAllowance(rechnung.Währung.Value, pos.Gesamt_NETTO, pos.Nachlassbetrag, pos.Nachlassprozent, allowanceReason);
                    }
                }

                // Document-level charges follow the lines. IsDiscount chooses between allowance
                // and surcharge; the arguments are otherwise the same.
                foreach (var charge in rechnung.Charges)
                {
                    if (charge.IsDiscount)
                    {
                        // A percentage-based charge with no basis is sent with basis 0. A charge
                        // with a basis keeps it, and a charge with neither passes its null basis
                        // through.
                        einvoice.AddTradeAllowance(
                            (charge.BasisAmount == null && charge.Percentage != null ? 0 : charge.BasisAmount),
                            rechnung.Währung.Value,
                            charge.Amount,
                            percent: charge.Percentage,
                            reason: charge.Reason,
                            taxType: TaxTypes.VAT,
                            categoryCode: charge.TaxCategoryCodes,
                            taxPercent: charge.TaxPercent
                            );
                    }
                    else
                    {
                        einvoice.AddTradeCharge(
                            (charge.BasisAmount == null && charge.Percentage != null ? 0 : charge.BasisAmount),
                            rechnung.Währung.Value,
                            charge.Amount,
                            percent: charge.Percentage,
                            reason: charge.Reason,
                            taxType: TaxTypes.VAT,
                            categoryCode: charge.TaxCategoryCodes,
                            taxPercent: charge.TaxPercent
                            );
                    }
                }

                // The note appears when either the sum of line discounts or the sum of discount
                // amounts is non-zero. Surcharges alone give no note.
                if (rechnung.Position.Sum(s => s.Nachlassbetrag) != decimal.Zero || rechnung.Charges.Where(w => w.IsDiscount).Sum(s => s.Amount) != decimal.Zero)
                {
                    einvoice.AddNote("Es bestehen Rabatt- oder Bonusvereinbarungen.", SubjectCodes.AAK, ContentCodes.REG);
                }

                // This note depends on the taxes the AddApplicableTradeTax loop added above, so it
                // has to come after that loop.
                if (einvoice.GetApplicableTradeTaxes().Any(a => a.CategoryCode == TaxCategoryCodes.AE))
                {
                    einvoice.AddNote("Steuerschuldnerschaft des Leistungsempfängers gemäß Reverse-Charge-Verfahren.", SubjectCodes.AAB);
                }

                // The using block closes the stream before DocumentService receives the path, so
                // the XML is complete on disk by then.
                var filename = Path.Combine(path, $"{Guid.NewGuid()}.xml");
                using (FileStream fs = new FileStream(filename, FileMode.Create, FileAccess.Write))
                {
                    // Invalid characters are stripped while saving instead of being reported as
                    // findings. Version and profile come from Helper.
                    var options = InvoiceOptionsBuilder.Create().AutomaticallyCleanInvalidCharacters().Build();
                    einvoice.Save(fs, Helper.ZUGFeRDVersion, Helper.Profile, options: options);
                    fs.Flush();
                }
                // When an invoicee exists, its XRechnung flag wins over the buyer's. When the
                // invoicee fell back to the buyer, both are the same object, so the flag is the
                // same.
                var isXRechnung = rechnung.Buyer.XRechnung;
                if (rechnung.Invoicee != null)
                {
                    isXRechnung = rechnung.Invoicee.XRechnung;
                }
                var documentService = new DocumentService(filename, this.setting, data, einvoice, isXRechnung);
                // DocumentService has shown why the PDF could not be written; the record is then
                // not counted as created.
                if (documentService.Type == null) invalids.Add("ZUGFeRD-PDF");
            }
            return invalids;
        }

        /// <summary>
        /// Collects readable findings for one model; an empty result lets CreateInvoice build the
        /// invoice. The method also changes the model: an empty reference date becomes null, and
        /// attachments that pass get new names and default descriptions.
        /// </summary>
        private List<string> IsValid(SettingModel rechnung, bool? ignoreBillDate)
        {
            // Percent values are whole numbers such as 19, so computed amounts are divided by 100.
            int percentBase = 100;

            List<string> invalids = new List<string>();

            // Reverse-charge lines and charges are counted together. A single one makes the VAT id
            // of the buyer or invoicee mandatory.
            var reverseChargeCount = rechnung.Position.Count(c => c.IsReverseCharge) + rechnung.Charges.Count(c => c.IsReverseCharge);
            if (!rechnung.Währung.HasValue)
            {
                invalids.Add(nameof(rechnung.Währung));
            }
            if (string.IsNullOrEmpty(rechnung.Rechnungsnummer))
            {
                invalids.Add(nameof(rechnung.Rechnungsnummer));
            }

            // MinValue stands for an empty date because Convert.ToDateTime returns it for null.
            // The past-date rule applies only when CheckBillDate returned false. With true it is
            // skipped, and null never reaches this point.
            if (rechnung.Rechnungsdatum == null || rechnung.Rechnungsdatum == DateTime.MinValue)
            {
                invalids.Add(nameof(rechnung.Rechnungsdatum));
            }
            else if (rechnung.Rechnungsdatum < DateTime.Today && ignoreBillDate == false)
            {
                invalids.Add($"{nameof(rechnung.Rechnungsdatum)} muss in der Zukunft liegen");
            }

            if (rechnung.Fälligkeitsdatum == null || rechnung.Fälligkeitsdatum == DateTime.MinValue)
            {
                invalids.Add(nameof(rechnung.Fälligkeitsdatum));
            }

            // Bis before Von is tested only when Bis is set. With Von empty, the lifted comparison
            // is false, so only the missing Von is reported.
            if (setting.BillingPeriod)
            {
                if (rechnung.Von == null || rechnung.Von == DateTime.MinValue)
                {
                    invalids.Add("Abrechnungszeitraum Von");
                }

                if (rechnung.Bis == null || rechnung.Bis == DateTime.MinValue)
                {
                    invalids.Add("Abrechnungszeitraum Bis");
                }
                else if (rechnung.Bis < rechnung.Von)
                {
                    invalids.Add("Abrechnungszeitraum Bis muss nach Abrechnungszeitraum Von liegen");
                }
            }
            else
            {
                if (rechnung.Lieferdatum == null || rechnung.Lieferdatum == DateTime.MinValue)
                {
                    invalids.Add("Lieferdatum");
                }
            }

            // Turns the empty reference date into null, so that the pair check below and
            // CreateInvoice both see a single kind of empty value.
            if (rechnung.FormattedIssueDateTime == DateTime.MinValue) rechnung.FormattedIssueDateTime = null;
            // Reference id and date must come together. An id without a date, or a date without an
            // id, each gives its own finding.
            if (!string.IsNullOrEmpty(rechnung.IssuerAssignedID))
            {
                if (rechnung.FormattedIssueDateTime == null)
                {
                    invalids.Add("Datum vorh. Rechnung");
                }
            }
            else
            {
                if (rechnung.FormattedIssueDateTime != null)
                {
                    invalids.Add("Ref. auf vorh. Rechnung");
                }
            }

            // The checks run in order: size, readability, then extension. The first failing check
            // records a finding and skips the renaming at the end of the loop.
            foreach (Attachment attachment in rechnung.Attachments)
            {
                const int MaxFileSize = 10 * 1024 * 1024; // 10 MB
                // The test is strictly greater than, so a file of exactly 10 MB passes.
                if (attachment.FileBytes.Length > MaxFileSize)
                {
                    invalids.Add("Anhangsdokument zu gross.");
                    continue;
                }
                var magicNumbers = attachment.FileBytes.Take(4).ToArray(); // Erste vier Bytes
                // Only a zero-length file yields no bytes here. The bytes read are not compared
                // against any file signature.
                if (magicNumbers.Length == 0)
                {
                    invalids.Add("Anhangsdokument konnte nicht gelesen werden.");
                    continue;
                }
                var allowedExtensions = new[] { ".pdf", ".png", ".jpeg", ".csv", ".ods", ".xlsx" };
                // Only the end of the file name is checked, ignoring case. A name ending in ".jpg"
                // does not match any entry in the list.
                var isValidFormat = allowedExtensions.Any(ext => attachment.FileName.EndsWith(ext, StringComparison.OrdinalIgnoreCase));
                if (!isValidFormat)
                {
                    invalids.Add("Anhangsdokument hat ein ungültiges Format. Erlaubt sind: " + string.Join(", ", allowedExtensions.Select(s => "*" + s)));
                    continue;
                }
                // A missing description becomes "Anhang" plus the id. The file name is replaced by
                // the same text plus the old extension, so "scan.PDF" with id 3 becomes "Anhang
                // 3.PDF".
                attachment.Description = attachment.Description ?? $"Anhang {attachment.Id}";
                attachment.FileName = $"Anhang {attachment.Id}" + Path.GetExtension(attachment.FileName);
            }

            // The buyer's name and address are required even when an invoicee exists, because
            // CreateInvoice always writes the buyer.
            if (String.IsNullOrEmpty(rechnung.Buyer.Name))
            {
                invalids.Add("Käufer Unternehmen");
            }
            if (string.IsNullOrEmpty(rechnung.Buyer.Street))
            {
                invalids.Add("Käufer Adresse");
            }
            if (string.IsNullOrEmpty(rechnung.Buyer.ZipCode))
            {
                invalids.Add("Käufer PLZ");
            }
            if (string.IsNullOrEmpty(rechnung.Buyer.City))
            {
                invalids.Add("Käufer Ort");
            }
            if (!rechnung.Buyer.Country.HasValue)
            {
                invalids.Add("Käufer Land <a href=\"https://e-rechnung.help.example/docs/ErsteHilfe#iso-3166-alpha-2-einstellen-und-reorganisieren\">(ISO 3166-1 alpha-2)</a>");
            }

            // The buyer's e-mail is required only when there is no invoicee. Otherwise the
            // invoicee's e-mail is checked below.
            if (String.IsNullOrEmpty(rechnung.Buyer.Email) && rechnung.Invoicee == null)
            {
                invalids.Add("Käufer E-Mail");
            }

            if (String.IsNullOrEmpty(rechnung.Buyer.UstIdNr) && reverseChargeCount > 0 && rechnung.Invoicee == null)
            {
                invalids.Add("Käufer UstIdNr");
            }

            // The same checks are applied to the invoicee, and its VAT id becomes mandatory under
            // reverse charge.
            if (rechnung.Invoicee != null)
            {
                if (String.IsNullOrEmpty(rechnung.Invoicee.Name))
                {
                    invalids.Add("Rechnungsempfänger Unternehmen");
                }
                if (string.IsNullOrEmpty(rechnung.Invoicee.Street))
                {
                    invalids.Add("Rechnungsempfänger Adresse");
                }
                if (string.IsNullOrEmpty(rechnung.Invoicee.ZipCode))
                {
                    invalids.Add("Rechnungsempfänger PLZ");
                }
                if (string.IsNullOrEmpty(rechnung.Invoicee.City))
                {
                    invalids.Add("Rechnungsempfänger Ort");
                }
                if (!rechnung.Invoicee.Country.HasValue)
                {
                    invalids.Add("Rechnungsempfänger Land <a href='https://e-rechnung.help.example/docs/ErsteHilfe#iso-3166-alpha-2-einstellen-und-reorganisieren'>(ISO 3166-1 alpha-2)</a>");
                }
                if (String.IsNullOrEmpty(rechnung.Invoicee.Email))
                {
                    invalids.Add("Rechnungsempfänger E-Mail");
                }
                if (String.IsNullOrEmpty(rechnung.Invoicee.UstIdNr) && reverseChargeCount > 0)
                {
                    invalids.Add("Rechnungsempfänger UstIdNr");
                }
            }

            // Direct-debit data is required from the same party that CreateInvoice will use.
            if (rechnung.Zahlungsart == PaymentMeansTypeCodes.SEPADirectDebit)
            {
                if (rechnung.Invoicee != null)
                {
                    if (String.IsNullOrEmpty(rechnung.Invoicee.MandateReference))
                    {
                        invalids.Add("Rechnungsempfänger Mandatsreferenz");
                    }
                    if (String.IsNullOrEmpty(rechnung.Invoicee.CreditorIdentifier))
                    {
                        invalids.Add("Rechnungsempfänger Gläubiger-ID");
                    }
                    if (String.IsNullOrEmpty(rechnung.Invoicee.IBAN))
                    {
                        invalids.Add("Rechnungsempfänger IBAN");
                    }
                }
                else
                {
                    if (String.IsNullOrEmpty(rechnung.Buyer.MandateReference))
                    {
                        invalids.Add("Käufer Mandatsreferenz");
                    }
                    if (String.IsNullOrEmpty(rechnung.Buyer.CreditorIdentifier))
                    {
                        invalids.Add("Käufer Gläubiger-ID");
                    }
                    if (String.IsNullOrEmpty(rechnung.Buyer.IBAN))
                    {
                        invalids.Add("Käufer IBAN");
                    }
                }
            }

            // A record without any line is rejected. Lines are numbered from 1 in the messages,
            // for example "Position 2, Bezeichnung".
            if (rechnung.Position.Any())
            {
                int i = 1;
                foreach (var pos in rechnung.Position)
                {
                    var posName = "Position";
                    if (string.IsNullOrEmpty(pos.Bezeichnung)) invalids.Add($"{posName} {i}, Bezeichnung");
                    // Convert.ToDecimal turns a null percentage into 0, which skips the check.
                    // Percentages are whole numbers: price 20, 10 %, quantity 3 gives 20 * 10 /
                    // 100 * 3 = 6. The stored amount must match to the cent: price 12.35 at 15 %
                    // gives 1.8525, so 1.85 is accepted.
                    if (Convert.ToDecimal(pos.Nachlassprozent) != decimal.Zero)
                    {
                        decimal einzelNachlass = pos.Einzelpreis_NETTO * (pos.Nachlassprozent ?? 0);
                        decimal einzelnachlassProPos = einzelNachlass / percentBase;
                        decimal gesamtNachlass = einzelnachlassProPos * pos.Menge;
                        if (Math.Round(gesamtNachlass, 2, MidpointRounding.AwayFromZero) != Math.Round(pos.Nachlassbetrag, 2, MidpointRounding.AwayFromZero))
                        {
                            invalids.Add($"{posName} {i}, Die Berechnung des Nachlassbetrag stimmt nicht mit dem Nachlassprozentsatz überein.");
                        }
                    }

                    // A reverse-charge line has to carry a 0 % rate.
                    if (pos.IsReverseCharge && pos.TaxPercent != decimal.Zero)
                    {
                        invalids.Add($"{posName} {i}, Der Steuersatz bei Reverse Charge muss 0 % betragen.");
                    }

                    i++;
                }
            }
            else
            {
                invalids.Add("Fehlende Rechnungsposition");
            }

            // An empty charge list is valid. Charges are numbered from 1 and named Abschlag or
            // Zuschlag by type.
            if (rechnung.Charges.Any())
            {
                int i = 1;
                foreach (var charge in rechnung.Charges)
                {
                    var chargeName = charge.IsDiscount ? "Abschlag" : "Zuschlag";
                    if (string.IsNullOrEmpty(charge.Reason)) invalids.Add($"{chargeName} {i}, Grund");
                    // A missing basis counts as 0, so a percentage without a basis only passes
                    // with an amount of 0. Example: basis 200 at 5 % must carry an amount of
                    // 10, compared to the cent.
                    if (Convert.ToDecimal(charge.Percentage) != decimal.Zero)
                    {
                        decimal? chargeAmountRaw = Convert.ToDecimal(charge.BasisAmount) * charge.Percentage;
                        var chargeAmountPerPos = chargeAmountRaw / percentBase;
                        if (Math.Round(chargeAmountPerPos.Value, 2, MidpointRounding.AwayFromZero) != Math.Round(charge.Amount, 2, MidpointRounding.AwayFromZero))
                        {
                            invalids.Add($"{chargeName} {i}, Die Berechnung des Betrags entspricht nicht dem Prozentsatz.");
                        }
                    }

                    if (charge.IsReverseCharge && charge.TaxPercent != decimal.Zero)
                    {
                        invalids.Add($"{chargeName} {i}, Der Steuersatz bei Reverse Charge muss 0 % betragen.");
                    }

                    i++;
                }
            }

            // Distinct drops repeated messages, for example when several attachments are too
            // large.
            return invalids.Distinct().ToList();
        }

        /// <summary>
        /// Builds the model from the invoice record and its child tables as the settings direct.
        /// Every optional field whose setting is null stays null. Dates read through
        /// Convert.ToDateTime turn empty values into MinValue, which IsValid treats as missing.
        /// </summary>
        private SettingModel GetRechnung(DynamicClass data)
        {
            var positions = new List<Position>();
            var rows = GetChildTable(data, setting.LineTable, setting.LineFK);

            // Only the exact text "ASC" sorts ascending; any other value, including null, sorts
            // descending.
            if (setting.LineSorting == "ASC")
            {
                rows.Sorting = new SortingCollection(new SortProperty(setting.LineOrderBy, SortingDirection.Ascending));
            }
            else
            {
                rows.Sorting = new SortingCollection(new SortProperty(setting.LineOrderBy, SortingDirection.Descending));
            }

            foreach (DynamicClass row in rows)
            {
                // Each row is reloaded before it is read, so its values come from the data store
                // rather than from the object already held in memory.
                row.Reload();
                // Empty numeric fields become 0 through Convert.ToDecimal, while the discount
                // percentage is kept nullable through ConvertDecimalNull.
                positions.Add(new Position(setting.CategoryCodes)
                {
                    Artikel_Nr = Helper.GetCobraValue(row, setting.LineItemNo)?.ToString(),
                    Bezeichnung = Helper.GetCobraValue(row, setting.LineName)?.ToString(),
                    Detailbeschreibung = Helper.GetCobraValue(row, setting.LineComment)?.ToString(),
                    Buchungsreferenz = Helper.GetCobraValue(row, setting.LineBuchungsreferenz)?.ToString(),

                    Menge = Convert.ToDecimal(Helper.GetCobraValue(row, setting.LineQuantity)),
                    Einzelpreis_NETTO = Convert.ToDecimal(Helper.GetCobraValue(row, setting.LineUnitPrice)),
                    TaxPercent = Convert.ToDecimal(Helper.GetCobraValue(row, setting.LineTaxPercent)),
                    Nachlassprozent = Helper.ConvertDecimalNull(Helper.GetCobraValue(row, setting.LineChargePercentage)?.ToString()),
                    Nachlassbetrag = Convert.ToDecimal(Helper.GetCobraValue(row, setting.LineChargeAmount)),
                    Nachlassgrund = Helper.GetCobraValue(row, setting.LineChargeReason)?.ToString(),
                    IsReverseCharge = Convert.ToBoolean(Helper.GetCobraValue(row, setting.LineRC)),
                });
            }

            // The buyer is read before the invoicee because GetInvoicee falls back to that same
            // object.
            var buyer = GetBuyer(data);
            var seller = GetSeller();
            var invoicee = GetInvoicee(data, buyer);

            // The settings IBAN loses its spaces here, so "AB12 3456" becomes "AB123456".
            var rechnung = new SettingModel()
            {
                Rechnungsnummer = setting.InvoiceNo == null ? null : data.GetMemberValue(setting.InvoiceNo)?.ToString(),
                Rechnungsdatum = setting.InvoiceDate != null ? Convert.ToDateTime(data.GetMemberValue(setting.InvoiceDate)) : null,
                Fälligkeitsdatum = setting.DueDate != null ? Convert.ToDateTime(data.GetMemberValue(setting.DueDate)) : null,
                Lieferdatum = setting.DeliveryDate != null ? Convert.ToDateTime(data.GetMemberValue(setting.DeliveryDate)) : null,
                Von = setting.Start != null ? Convert.ToDateTime(data.GetMemberValue(setting.Start)) : null,
                Bis = setting.End != null ? Convert.ToDateTime(data.GetMemberValue(setting.End)) : null,
                Projektkennung = setting.SpecifiedProcuringProject == null ? null : data.GetMemberValue(setting.SpecifiedProcuringProject)?.ToString(),
                Vertragsnummer = setting.ContractReferencedDocument == null ? null : data.GetMemberValue(setting.ContractReferencedDocument)?.ToString(),
                Bestellnummer = setting.OrderNo == null ? null : data.GetMemberValue(setting.OrderNo)?.ToString(),
                Bemerkung = setting.Note == null ? null : data.GetMemberValue(setting.Note)?.ToString(),

                Buyer = buyer,
                Seller = seller,
                Invoicee = invoicee,

                Währung = Helper.GetCurrency(setting.Currency),

                Zahlungsart = GetPaymentMeans(setting.PaymentMeans),
                Kontoinhaber = setting.AccountHolder,
                IBAN = setting.IBAN?.Replace(" ", ""),
                BIC = setting.BIC,
                Verwendungszweck = setting.PaymentReference == null ? null : data.GetMemberValue(setting.PaymentReference)?.ToString(),
                Zahlungsbedingungen = setting.PaymentTerms == null ? null : data.GetMemberValue(setting.PaymentTerms)?.ToString(),

                Position = positions,
                IssuerAssignedID = setting.IssuerAssignedID == null ? null : data.GetMemberValue(setting.IssuerAssignedID)?.ToString(),
                FormattedIssueDateTime = setting.FormattedIssueDateTime == null ? null : Convert.ToDateTime(data.GetMemberValue(setting.FormattedIssueDateTime))
            };


            // A record has at most one attachment. It is fetched by document id through the
            // resolved IDmsController and copied completely into memory.
            var attachmentId = setting.Attachment == null ? null : data.GetMemberValue(setting.Attachment)?.ToString();
            if (!string.IsNullOrEmpty(attachmentId))
            {
                var dms = CobraMain.Container.ResolveType<Cobra.Common.DocumentManagement.Interfaces.IDmsController>();
                using var s = dms.GetDocumentStream(attachmentId);
                using MemoryStream ms = new MemoryStream();
                s.CopyTo(ms);
                rechnung.Attachments.Add(new Attachment()
                {
                    Description = setting.AttachmentDescription == null ? null : data.GetMemberValue(setting.AttachmentDescription)?.ToString(),
                    FileName = dms.GetDocumentFileName(attachmentId),
                    FileBytes = ms.ToArray()
                });
            }

            var charges = new List<Charge>();

            // Charges are optional. Without both a table and a key, the list stays empty.
            if (!string.IsNullOrEmpty(setting.ChargeTable) && !string.IsNullOrEmpty(setting.ChargeFK))
            {
                rows = GetChildTable(data, setting.ChargeTable, setting.ChargeFK);

                if (setting.ChargeSorting == "ASC")
                {
                    rows.Sorting = new SortingCollection(new SortProperty(setting.ChargeOrderBy, SortingDirection.Ascending));
                }
                else
                {
                    rows.Sorting = new SortingCollection(new SortProperty(setting.ChargeOrderBy, SortingDirection.Descending));
                }
                foreach (DynamicClass row in rows)
                {
                    row.Reload();

                    charges.Add(new Charge(setting.CategoryCodes)
                    {
                        Reason = Helper.GetCobraValue(row, setting.ChargeReason)?.ToString(),
                        Percentage = Helper.ConvertDecimalNull(Helper.GetCobraValue(row, setting.ChargePercentage)?.ToString()),
                        BasisAmount = Helper.ConvertDecimalNull(Helper.GetCobraValue(row, setting.ChargeBasisAmount)?.ToString()),
                        TaxPercent = Convert.ToDecimal(Helper.GetCobraValue(row, setting.ChargeTaxPercent)),
                        Amount = Convert.ToDecimal(Helper.GetCobraValue(row, setting.ChargeAmount)),
                        IsDiscount = Convert.ToBoolean(Helper.GetCobraValue(row, setting.ChargeIsDiscount)),
                        IsReverseCharge = Convert.ToBoolean(Helper.GetCobraValue(row, setting.ChargeRC))
                    });
                }
            }

            // Charges are assigned after the initializer, so the totals below read this same list.
            rechnung.Charges = charges;
            
            // The totals are plain sums. Lines of 100 and 50 give 150; a surcharge of 10 and a
            // discount of 5 give totals of 10 and 5, both stored as positive values.
            rechnung.Gesamtbetrag_der_Positionen = positions.Sum(p => p.NETTO);
            rechnung.Gesamtbetrag_der_Zuschläge = charges.Where(w => !w.IsDiscount).Sum(s => s.Amount);
            rechnung.Gesamtbetrag_der_Abschläge = charges.Where(w => w.IsDiscount).Sum(s => s.Amount);

            // An empty prepaid field becomes 0.
            rechnung.Anzahlungsbetrag = Convert.ToDecimal(Helper.GetCobraValue(data, setting.PrepaidAmount));
            return rechnung;
        }

        /// <summary>
        /// Returns null when no invoicee is configured. If the configured link holds an address, it
        /// returns a separate Buyer built from that address; if the link is empty, it returns the
        /// buyer object itself. As with the buyer, contact and mandate reference are read from the
        /// invoice record. No trade register number or debtor id is set.
        /// </summary>
        private Buyer GetInvoicee(DynamicClass data, Buyer buyer)
        {
            if (!string.IsNullOrEmpty(setting.Invoicee))
            {
                DynamicClass adr;
                // The value "SUPERID", in any letter case, means the record's own ADDRESSES
                // member. Any other value names the member that holds the address.
                if (setting.Invoicee.ToUpper() == "SUPERID")
                {
                    adr = data.GetMemberValue("ADDRESSES") as DynamicClass;
                }
                else
                {
                    adr = data.GetMemberValue(setting.Invoicee) as DynamicClass;
                }

                if (adr != null)
                {
                    return new Buyer()
                    {
                        Name = adr.GetMemberValue(setting.Name2)?.ToString(),
                        ZipCode = adr.GetMemberValue(setting.PLZ2)?.ToString(),
                        City = adr.GetMemberValue(setting.Ort2)?.ToString(),
                        Street = adr.GetMemberValue(setting.Straße2)?.ToString(),
                        Country = GetCountry(adr.GetMemberValue(setting.Land2)?.ToString()),
                        Email = adr.GetMemberValue(setting.E_Mail2)?.ToString(),
                        Phone = setting.Telefonnummer2 == null ? null : adr.GetMemberValue(setting.Telefonnummer2)?.ToString(),
                        Contact = setting.Ansprechpartner2 == null ? null : Helper.GetCobraValue(data, setting.Ansprechpartner2)?.ToString(),
                        XRechnung = setting.XRechnung != null && Convert.ToBoolean(Helper.GetCobraValue(adr, setting.XRechnung)),
                        Leitweg_ID = setting.Leitweg_ID == null ? null : adr.GetMemberValue(setting.Leitweg_ID)?.ToString(),
                        MandateReference = setting.MandateReference == null ? null : Helper.GetCobraValue(data, setting.MandateReference)?.ToString(),
                        CreditorIdentifier = setting.CreditorIdentifier,
                        IBAN = setting.IBAN2 == null ? null : adr.GetMemberValue(setting.IBAN2)?.ToString(),
                        UstIdNr = setting.UstIdNr2 == null ? null : adr.GetMemberValue(setting.UstIdNr2)?.ToString(),
                    };
                }
                else
                {
                    return buyer;
                }


            }
            else return null;
        }

        /// <summary>
        /// Resolves a child collection. With the key "SUPERID", the member is named after the table
        /// alone; otherwise table and key are joined by an underscore, so table LINES with key INV
        /// gives the member LINES_INV.
        /// </summary>
        private XPCollection GetChildTable(DynamicClass data, string table, string fk)
        {
            XPCollection result;
            if (fk.ToUpper() == "SUPERID")
            {
                result = data.GetMemberValue(table) as XPCollection;
            }
            else
            {
                result = data.GetMemberValue(table + "_" + fk) as XPCollection;
            }
            // The collection is reloaded before GetRechnung sorts and reads it.
            result.Reload();

            return result;
        }

        /// <summary>
        /// The seller is built from the settings alone, so it is identical for every record of a
        /// run.
        /// </summary>
        private Seller GetSeller()
        {
            return new Seller
            {
                Name = setting.Name1,
                ZipCode = setting.PLZ1,
                City = setting.Ort1,
                Street = setting.Straße1,
                Country = GetCountry(setting.Land1),
                Steuernummer = setting.Steuernummer,
                UstIdNr = setting.UstIdNr,
                Contact = Helper.ConvertAnsprechpartner1(setting.Ansprechpartner1),
                Email = setting.E_Mail1,
                Phone = setting.Telefonnummer1,
                OrderReferenceDocument = "",
            };
        }

        /// <summary>
        /// ToUpper lets lower-case input such as "de" parse. TryParse also accepts numeric text,
        /// and IsDefined keeps only values that are named members. A failed parse leaves the
        /// default value, which is returned only if that value is itself a defined member.
        /// </summary>
        private CountryCodes? GetCountry(string land)
        {
            // Convert zu Enum im MS Code (anfällig für Updates)
            Enum.TryParse<CountryCodes>(land?.ToUpper(), out CountryCodes country);
            if (Enum.IsDefined(typeof(CountryCodes), country))
            {
                return country;
            }
            return null;
        }

        /// <summary>
        /// A name that does not parse, or null, yields the enum's default value, so IsValid raises
        /// no finding for an unknown payment means.
        /// </summary>
        private PaymentMeansTypeCodes GetPaymentMeans(string payment)
        {
            Enum.TryParse(payment, out PaymentMeansTypeCodes paymentMeans);
            return paymentMeans;
        }

        /// <summary>
        /// An empty address link gives an empty buyer, whose missing fields IsValid then reports.
        /// </summary>
        private Buyer GetBuyer(DynamicClass data)
        {
            DynamicClass adr;
            // A setting of "SUPERID", in any letter case, means the record's ADDRESSES member, as
            // in GetInvoicee.
            if (setting.Buyer.ToUpper() == "SUPERID")
            {
                adr = data.GetMemberValue("ADDRESSES") as DynamicClass;
            }
            else
            {
                adr = data.GetMemberValue(setting.Buyer) as DynamicClass;
            }
            if (adr == null)
            {
                return new Buyer();
            }

            // Contact and mandate reference are read from the invoice record and the other fields
            // from the address. The creditor id comes from the settings.
            return new Buyer()
            {
                Name = adr.GetMemberValue(setting.Name2)?.ToString(),
                ZipCode = adr.GetMemberValue(setting.PLZ2)?.ToString(),
                City = adr.GetMemberValue(setting.Ort2)?.ToString(),
                Street = adr.GetMemberValue(setting.Straße2)?.ToString(),
                Country = GetCountry(adr.GetMemberValue(setting.Land2)?.ToString()),
                Email = adr.GetMemberValue(setting.E_Mail2)?.ToString(),
                Phone = setting.Telefonnummer2 == null ? null : adr.GetMemberValue(setting.Telefonnummer2)?.ToString(),
                Contact = setting.Ansprechpartner2 == null ? null : Helper.GetCobraValue(data, setting.Ansprechpartner2)?.ToString(),
                XRechnung = setting.XRechnung != null && Convert.ToBoolean(Helper.GetCobraValue(adr, setting.XRechnung)),
                Leitweg_ID = setting.Leitweg_ID == null ? null : adr.GetMemberValue(setting.Leitweg_ID)?.ToString(),
                MandateReference = setting.MandateReference == null ? null : Helper.GetCobraValue(data, setting.MandateReference)?.ToString(),
                CreditorIdentifier = setting.CreditorIdentifier,
                IBAN = setting.IBAN2 == null ? null : adr.GetMemberValue(setting.IBAN2)?.ToString(),
                UstIdNr = setting.UstIdNr2 == null ? null : adr.GetMemberValue(setting.UstIdNr2)?.ToString(),
                Handelsregisternummer = setting.Handelsregisternummer2 == null ? null : adr.GetMemberValue(setting.Handelsregisternummer2)?.ToString(),
                Id = setting.Debitorennummer2 == null ? null : adr.GetMemberValue(setting.Debitorennummer2)?.ToString()
            };
        }
    }
}
