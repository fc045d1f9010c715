/*
 * Turns invoice records, picked by id, into ZUGFeRD/XRechnung XML files and reports the result in
 * German message boxes. All the work runs in the constructor. It may let a dialog replace the
 * settings and asks once whether past invoice dates may be kept. Then, for each id, it loads the
 * record and maps it and its line and charge child rows into a SettingModel through GetRechnung,
 * GetBuyer, GetInvoicee and GetSeller. IsValid checks that model, and only when it returns no
 * errors is an InvoiceDescriptor built, saved to a temp file and passed to DocumentService. Every
 * step reads the same setting field, which maps model values to table and column names, and filter
 * collects the ids that succeeded.
 */
using Cobra.Common.Database.Data;
using EvroTra.XRechnung.Common.Database.Handler;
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
using System.Windows.Forms;

namespace EvroTra.XRechnung.Library.Handler
{
    /// <summary>
    /// Has no public methods. Creating an instance runs the whole export, including modal dialogs
    /// and message boxes, and afterwards only filter carries results.
    /// </summary>
    public class XRechnungsHandler
    {
        /// <summary>
        /// Table and column mapping read by every helper. The constructor may swap it for the
        /// dialog's result before any record is read, so all invoices of one run use the same
        /// mapping.
        /// </summary>
        private readonly XRechnung_Setting setting;
        /// <summary>
        /// Output folder under the user's temp path. The constructor creates it if it is missing,
        /// and each invoice gets a new GUID-named XML file inside it.
        /// </summary>
        private readonly string path = Path.Combine(Path.GetTempPath(), "E-Rechnung");

        /// <summary>
        /// Gets the ids whose invoice passed validation and was saved, in input order. Ids with
        /// errors are left out.
        /// </summary>
        public List<int> filter = new List<int>();

        public XRechnungsHandler(XRechnung_Setting setting, List<int> ids)
        {
            GC.Collect();
            this.setting = setting;

            // The folder must exist before CreateInvoice opens a FileStream in it, because
            // FileMode.Create makes the file but not its directory.
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            bool toContinue = true;
            // The dialog check here uses this one service instance, and so do InsertDSG and
            // DocumentService for each saved invoice.
            PbdService pbdService = new PbdService();

            // A dialog can supply different settings only when the service is active and asks for
            // it. Closing the dialog without a result (null) cancels the run before any record is
            // read.
            if (pbdService.PbdActive && pbdService.PbdExportAskForReasonAskForSingleLetter())
            {
                var window = new ExportSource(this.setting);
                window.ShowDialog();
                if (window.result != null)
                {
                    toContinue = true;
                    this.setting = window.result;
                }
                else
                {
                    toContinue = false;
                }
            }

            if (toContinue)
            {
                // Counts successful invoices only and is compared with ids.Count at the end.
                var count = 0;
                var errors = new List<string>();

                // Asked once for all ids before the loop. True lets past dates through, false
                // makes past-dated records fail validation, and null (dialog cancelled) aborts the
                // run.
                var ignoreBillDate = CheckBillDate(ids);

                if (ignoreBillDate != null)
                {
                    foreach (var id in ids)
                    {
                        // Shows how many invoices have been created so far against the total.
                        // Failed ids do not advance the number.
                        MessageBoxHandler.ShowSplashScreen("", $"{count} von {ids.Count}");
                        // An empty error list means the XML was written and handed on. Only then
                        // is the id recorded and counted.
                        var invoiceErrors = CreateInvoice(id, ignoreBillDate);
                        if (!invoiceErrors.Any())
                        {
                            pbdService.InsertDSG(this.setting, id);
                            filter.Add(id);
                            count++;
                        }
                        else
                        {
                            // Each failing id becomes one line of the summary, such as "ID:7,
                            // Rechnungsnummer, Lieferdatum".
                            errors.Add($"ID:{id}, " + string.Join(", ", invoiceErrors));
                        }
                    }

                    // The short message is used only for a one-id run that succeeded. Every other
                    // case gets the count summary, including an empty id list, which shows "0 von
                    // 0".
                    if (count == 1 && ids.Count == 1)
                    {
                        MessageBoxHandler.Info("E-Rechnung wurde erstellt.", 
                                               "E-Rechnung");
                    }
                    else
                    {
                        string message = string.Format("Es wurden {0} von {1} E-Rechnungen erstellt.", count, ids.Count);

                        if (errors.Any())
                        {
                            message += Environment.NewLine + Environment.NewLine 
                                       + "Die folgenden Datensätze sind unvollständig oder fehlerhaft:" + Environment.NewLine
                                       + Environment.NewLine + string.Join(Environment.NewLine, errors);
                        }

                        MessageBoxHandler.Info(message, 
                                               "E-Rechnung");
                    }

                    // Refreshes the invoice table and CONTACTS even when nothing was created.
                    Helper.RefreshTable(new string[] { setting.InvoiceTable, "CONTACTS" });
                }
                else
                {
                    // Reached when the date question was cancelled. No record has been written at
                    // this point.
                    MessageBoxHandler.Show("Der Vorgang wurde abgebrochen.", 
                                           "E-Rechnung");
                }
            }
            else
            {
                // Reached when the dialog returned no settings, so no id is processed.
                MessageBoxHandler.Show("Der Vorgang wurde abgebrochen.", 
                                       "E-Rechnung");
            }
        }

        /// <summary>
        /// Counts records whose invoice date lies before today. Missing dates (no mapped column, or
        /// null turned into DateTime.MinValue) are skipped, and today's date does not count. The
        /// user is asked only when the count is above zero; otherwise false comes back without a
        /// prompt. Each record is loaded here and again in CreateInvoice.
        /// </summary>
        private bool? CheckBillDate(List<int> ids)
        {
            var count = 0;
            foreach (var id in ids)
            {
                DynamicClass data = Helper.GetRecord(setting.InvoiceTable, id);
                // Convert.ToDateTime(null) returns DateTime.MinValue, which is why the next check
                // treats MinValue as missing.
                var invoiceDate = setting.InvoiceDate == null ? default(DateTime?) : Convert.ToDateTime(data.GetMemberValue(setting.InvoiceDate));

                if (invoiceDate == null || invoiceDate == DateTime.MinValue)
                {
                    continue;
                }
                else if (invoiceDate < DateTime.Today)
                {
                    count++;
                }
            }

            // Only records dated before today trigger the prompt, so a batch with all current
            // dates runs without a question.
            if (count > 0)
            {
                var result = MessageBoxHandler.YesNoCancel(string.Format("Das Rechnungsdatum von {0} E-Rechnungen liegt nicht in der Zukunft.", count) + Environment.NewLine + "Möchten Sie diese rückdatieren und erstellen?",
                                                           "E-Rechnung");
                // Yes maps to true (keep past dates), No to false, and Cancel or closing the box
                // to null.
                if (result == DialogResult.Yes)
                {
                    return true;
                }
                else if (result == DialogResult.No)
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
        /// Loads the record, maps and validates it, and builds the document only when the error
        /// list is empty. The returned list is that validation result, so an empty list means
        /// success. Exceptions from the library or from file I/O are not caught here and reach the
        /// constructor.
        /// </summary>
        private List<string> CreateInvoice(int id, bool? ignoreBillDate)
        {
            // The record is read fresh here, apart from the copy read in CheckBillDate.
            DynamicClass data = Helper.GetRecord(setting.InvoiceTable, id);
            SettingModel SettingModel = GetRechnung(data);
            List<string> validModelErrors = IsValid(SettingModel, ignoreBillDate);

            if (!validModelErrors.Any())
            {
                // IsValid has already rejected a null Rechnungsdatum, so .Value has a value here.
                InvoiceDescriptor invoice = InvoiceDescriptor.CreateInvoice(SettingModel.Rechnungsnummer,
                                                                            SettingModel.Rechnungsdatum.Value,
                                                                            SettingModel.Währung,
                                                                            "");

                invoice.OrderNo = SettingModel.Bestellnummer;
                // The buyer's Leitweg_ID fills the reference order number, even when a separate
                // invoicee is set.
                invoice.ReferenceOrderNo = SettingModel.Buyer.Leitweg_ID;
                invoice.InvoiceNo = SettingModel.Rechnungsnummer;
                // The record's remark is added as a note with subject code AAI.
                invoice.AddNote(SettingModel.Bemerkung, SubjectCodes.AAI, ContentCodes.Unknown);
                invoice.SetSpecifiedProcuringProject(null, SettingModel.Projektkennung);
                invoice.SetContractReferencedDocument(SettingModel.Vertragsnummer, null);
                // The buyer address always comes from the buyer record. An invoicee is added below
                // as an extra party.
                invoice.SetBuyer(SettingModel.Buyer.Name,
                                 SettingModel.Buyer.ZipCode,
                                 SettingModel.Buyer.City,
                                 SettingModel.Buyer.Street,
                                 SettingModel.Buyer.Country,
                                 null,
                                 null,
                                 "",
                                 null);

                // When an invoicee exists, its VAT id and contact go on the document instead of
                // the buyer's. IsValid checked the matching fields.
                if (SettingModel.Invoicee != null)
                {
                    invoice.Invoicee = new Party
                    {
                        Name = SettingModel.Invoicee.Name,
                        Street = SettingModel.Invoicee.Street,
                        Postcode = SettingModel.Invoicee.ZipCode,
                        City = SettingModel.Invoicee.City,
                        Country = SettingModel.Invoicee.Country
                    };
                    invoice.AddBuyerTaxRegistration(SettingModel.Invoicee.UstIdNr, TaxRegistrationSchemeID.VA);
                    invoice.SetBuyerContact(SettingModel.Invoicee.Contact, null, SettingModel.Invoicee.Email, SettingModel.Invoicee.Phone, "");
                }
                else
                {
                    invoice.AddBuyerTaxRegistration(SettingModel.Buyer.UstIdNr, TaxRegistrationSchemeID.VA);
                    invoice.SetBuyerContact(SettingModel.Buyer.Contact, null, SettingModel.Buyer.Email, SettingModel.Buyer.Phone, "");
                }


                // The seller gets two registrations: the tax number under scheme FC and the VAT id
                // under VA.
                invoice.AddSellerTaxRegistration(SettingModel.Seller.Steuernummer, TaxRegistrationSchemeID.FC);
                invoice.AddSellerTaxRegistration(SettingModel.Seller.UstIdNr, TaxRegistrationSchemeID.VA);
                invoice.SetSeller(SettingModel.Seller.Name,
                                  SettingModel.Seller.ZipCode,
                                  SettingModel.Seller.City,
                                  SettingModel.Seller.Street,
                                  SettingModel.Seller.Country,
                                  null, null, null, null);

                invoice.SetSellerContact(SettingModel.Seller.Contact, null, SettingModel.Seller.Email, SettingModel.Seller.Phone, "");

                // For SEPA direct debit, the mandate, the creditor id and the debited account come
                // from the invoicee if there is one, else from the buyer. For any other payment
                // means, the seller's receiving account from the settings is added instead.
                if (SettingModel.Zahlungsart == PaymentMeansTypeCodes.SEPADirectDebit)
                {
                    if (SettingModel.Invoicee != null)
                    {
                        invoice.SetPaymentMeansSepaDirectDebit(SettingModel.Invoicee.CreditorIdentifier, SettingModel.Invoicee.MandateReference, "");
                        invoice.AddDebitorFinancialAccount(SettingModel.Invoicee.IBAN, SettingModel.Invoicee.BIC, null, null, null);
                    }
                    else
                    {
                        invoice.SetPaymentMeansSepaDirectDebit(SettingModel.Buyer.CreditorIdentifier, SettingModel.Buyer.MandateReference, "");
                        invoice.AddDebitorFinancialAccount(SettingModel.Buyer.IBAN, SettingModel.Buyer.BIC, null, null, null);
                    }
                }
                else
                {
                    invoice.SetPaymentMeans(SettingModel.Zahlungsart, "", null, null);
                    invoice.AddCreditorFinancialAccount(SettingModel.IBAN, SettingModel.BIC, null, null, null, SettingModel.Kontoinhaber);
                }

                // The Verwendungszweck read from the record becomes the payment reference.
                invoice.PaymentReference = SettingModel.Verwendungszweck;

                // Billing period and delivery date are exclusive. This matches the branch IsValid
                // used to require one or the other.
                if (setting.BillingPeriod)
                {
                    invoice.BillingPeriodStart = SettingModel.Von;
                    invoice.BillingPeriodEnd = SettingModel.Bis;
                }
                else
                {
                    invoice.ActualDeliveryDate = SettingModel.Lieferdatum;
                }

                // GetRechnung fills the line, surcharge and discount totals and the prepaid
                // amount. The tax basis, tax, grand total and due amounts are taken from the model
                // properties as they stand.
                invoice.SetTotals(SettingModel.Gesamtbetrag_der_Positionen,
                                  SettingModel.Gesamtbetrag_der_Zuschläge,
                                  SettingModel.Gesamtbetrag_der_Abschläge,
                                  SettingModel.taxBasisAmount,
                                  SettingModel.taxTotalAmount,
                                  SettingModel.grandTotalAmount,
                                  SettingModel.Anzahlungsbetrag,
                                  SettingModel.duePayableAmount,
                                  null);

                // Group positions & taxes
                var groupedTaxes = SettingModel.Position
                    .GroupBy(p => new { p.TaxPercent, p.TaxCategoryCodes })
                    .Select(s => new TaxGroup
                    {
                        Percent = s.Key.TaxPercent,
                        CategoryCodes = s.Key.TaxCategoryCodes,
                        BasisAmount = s.Sum(x => x.NETTO),
                        TaxAmount = s.Sum(x => x.TaxAmount)
                    })
                    .ToList();

                // Charges whose tax rate and category match no line item would otherwise get no
                // tax breakdown entry. Each such combination gets one empty group here so the loop
                // below can add the amounts of its charges.
                var extraCharges = SettingModel.Charges
                    .Where(charge => !groupedTaxes.Any(tax =>
                        tax.Percent == charge.TaxPercent &&
                        tax.CategoryCodes == charge.TaxCategoryCodes))
                    .GroupBy(charge => new { charge.TaxPercent, charge.TaxCategoryCodes })
                    .Select(s => s.First())
                    .ToList();

                if (extraCharges.Any())
                {
                    foreach (var charge in extraCharges)
                    {
                        groupedTaxes.Add(new TaxGroup
                        {
                            Percent = charge.TaxPercent,
                            CategoryCodes = charge.TaxCategoryCodes,
                            BasisAmount = 0,
                            TaxAmount = 0
                        });
                    }
                }

                // Charges with the same rate and category as the group are added to it with their
                // sign, discounts counting negative. Example: lines at 19 % with net 100 and 50, a
                // surcharge of 10 and a discount of 5 give a basis of 150 + 10 − 5 = 155, and the
                // signed charge sum of 5 is also passed as the group's allowance/charge total.
                // Groups made only for charges start at 0, so their basis is the charge sum alone.
                foreach (var taxGroup in groupedTaxes)
                {
                    var additionalBasisAmount = SettingModel.Charges
                        .Where(s => s.TaxPercent == taxGroup.Percent 
                                 && s.TaxCategoryCodes == taxGroup.CategoryCodes)
                        .Sum(x => x.Amount * (x.IsDiscount ? -1 : 1));

                    // The tax amount works the same way: the signed TaxAmount of the matching
                    // charges is added to the line tax of the group.
                    invoice.AddApplicableTradeTax(
                        taxGroup.BasisAmount + additionalBasisAmount,
                        taxGroup.Percent,
                        taxGroup.TaxAmount + SettingModel.Charges
                            .Where(s => s.TaxPercent == taxGroup.Percent 
                                     && s.TaxCategoryCodes == taxGroup.CategoryCodes)
                            .Sum(x => x.TaxAmount * (x.IsDiscount ? -1 : 1)),
                        TaxTypes.VAT,
                        taxGroup.CategoryCodes,
                        SettingModel.Charges
                            .Where(s => s.TaxPercent == taxGroup.Percent 
                                     && s.TaxCategoryCodes == taxGroup.CategoryCodes)
                            .Sum(x => x.Amount * (x.IsDiscount ? -1 : 1)),
                        null
                    );
                }

                // Payment Terms
                invoice.AddTradePaymentTerms(SettingModel.Zahlungsbedingungen, 
                                             SettingModel.Fälligkeitsdatum, 
                                             null, 
                                             null, 
                                             null, 
                                             null);

                // Add Invoice positions
                foreach (var position in SettingModel.Position)
                {
                    // The net unit price is passed as both the gross and the net unit price, the
                    // unit is C62, and the line total is the position's NETTO. The returned item
                    // is kept for a possible line allowance.
                    var lineItem = invoice.AddTradeLineItem(position.Bezeichnung,
                                                            null,
                                                            QuantityCodes.C62,
                                                            null,
                                                            position.Einzelpreis_NETTO,
                                                            position.Einzelpreis_NETTO,
                                                            position.Menge,
                                                            position.NETTO,
                                                            TaxTypes.VAT,
                                                            position.TaxCategoryCodes,
                                                            position.TaxPercent,
                                                            position.Detailbeschreibung,
                                                            null,
                                                            position.Artikel_Nr,
                                                            "",
                                                            "",
                                                            null,
                                                            "",
                                                            null,
                                                            null,
                                                            null);

                    // A nonzero discount amount adds an allowance to the line. Without a reason,
                    // it is labelled with the line id the library assigned, e.g. "Rabatt Pos. 2".
                    if (position.Nachlassbetrag != 0M)
                    {
                        var allowanceCharge = !string.IsNullOrEmpty(position.Nachlassgrund) ? position.Nachlassgrund : $"Rabatt Pos. {lineItem.AssociatedDocument.LineID}";

                        lineItem.AddSpecifiedTradeAllowanceCharge(
                            true,
                            SettingModel.Währung,
                            position.Gesamt_NETTO,
                            position.Nachlassbetrag,
                            position.Nachlassprozent,
                            allowanceCharge
                        );
                    }
                }

                // Add general Discoount or Extra Charge
                foreach (var charge in SettingModel.Charges)
                {
                    // Every charge is added at document level with its discount flag, amount,
                    // percent and tax data. A percent-only charge with no basis gets 0 as its
                    // basis; otherwise the basis is passed through, null or not.
                    invoice.AddTradeAllowanceCharge(
                        charge.IsDiscount,
                        charge.BasisAmount == null && charge.Percentage != null ? 0M : charge.BasisAmount,
                        SettingModel.Währung, 
                        charge.Amount, 
                        charge.Percentage, 
                        charge.Reason, 
                        TaxTypes.VAT, 
                        charge.TaxCategoryCodes, 
                        charge.TaxPercent
                    );
                }

                // Add discount/bonus notice if applicable
                if (SettingModel.Position.Sum(s => s.Nachlassbetrag) != 0M
                    || SettingModel.Charges.Where(w => w.IsDiscount).Sum(s => s.Amount) != 0M)
                {
                    // Added when the position discounts, or the document-level discounts, sum to a
                    // nonzero amount.
                    invoice.AddNote(
                        "Es bestehen Rabatt- oder Bonusvereinbarungen.",
                        SubjectCodes.REG,
                        ContentCodes.ST3
                    );
                }

                // Add reverse charge notice if applicable
                if (invoice.Taxes.Any(a => a.CategoryCode == TaxCategoryCodes.AE))
                {
                    // Relies on invoice.Taxes, which the AddApplicableTradeTax loop above fills,
                    // so this check must stay after that loop. One AE group is enough to add the
                    // note.
                    invoice.AddNote(
                        "Steuerschuldnerschaft des Leistungsempfängers gemäß Reverse-Charge-Verfahren.", 
                        SubjectCodes.SUR,
                        ContentCodes.Unknown
                    );
                }

                // A new GUID name for each invoice keeps files from overwriting each other, within
                // one run and across runs.
                var filepath = Path.Combine(path, $"{Guid.NewGuid()}.xml");

                // create ZUGFeRD XML and save to file
                using (var fileStream = new FileStream(filepath, FileMode.Create, FileAccess.Write))
                {
                    // Written as ZUGFeRD 2.3, Comfort profile, CII syntax. Disposing the stream at
                    // the end of the using block closes the file before its path goes to
                    // DocumentService.
                    invoice.Save(fileStream, ZUGFeRDVersion.Version23, Profile.Comfort, ZUGFeRDFormats.CII);
                    fileStream.Flush();
                }


                // The invoicee's flag wins when an invoicee exists, the same rule as for the VAT
                // id and the contact.
                var useXRechnung = SettingModel.Buyer.XRechnung;
                if (SettingModel.Invoicee != null)
                {
                    useXRechnung = SettingModel.Invoicee.XRechnung;
                }


                // DocumentService gets the saved path together with the descriptor and the
                // XRechnung flag. Nothing after this line touches the file.
                DocumentService documentService = new DocumentService(filepath, setting, pbdService, invoice, useXRechnung);
            }
            return validModelErrors;
        }

        /// <summary>
        /// Collects German field names or messages for everything missing or inconsistent; an empty
        /// list lets CreateInvoice go on. The checks run in a fixed order: header dates, period or
        /// delivery date, buyer, invoicee, SEPA data, positions, then charges.
        /// </summary>
        private List<string> IsValid(SettingModel rechnung, bool? ignoreBillDate)
        {
            var result = new List<string>();
            // Any reverse-charge position or charge makes a VAT id required, for the buyer or,
            // when one exists, for the invoicee.
            var taxruleCount = rechnung.Position.Count(c => c.IsReverseCharge) + rechnung.Charges.Count(c => c.IsReverseCharge);

            if (string.IsNullOrEmpty(rechnung.Rechnungsnummer))
            {
                result.Add("Rechnungsnummer");
            }

            // MinValue counts as missing, because Convert.ToDateTime turns a null cell into it.
            if (rechnung.Rechnungsdatum == null || rechnung.Rechnungsdatum == DateTime.MinValue)
            {
                result.Add("Rechnungsdatum");
            }
            else if (rechnung.Rechnungsdatum < DateTime.Today && ignoreBillDate == false)
            {
                // Applies only when the user answered No in CheckBillDate. True lets a past date
                // pass, and null never gets here because the constructor stops first.
                result.Add("Rechnungsdatum muss in der Zukunft liegen");
            }

            if (rechnung.Fälligkeitsdatum == null || rechnung.Fälligkeitsdatum == DateTime.MinValue)
            {
                result.Add("Fälligkeitsdatum");
            }

            // BillingPeriod decides which date fields are required. CreateInvoice uses the same
            // flag to pick what it writes.
            if (setting.BillingPeriod)
            {
                if (rechnung.Von == null || rechnung.Von == DateTime.MinValue)
                {
                    result.Add("Abrechnungszeitraum Von");
                }

                if (rechnung.Bis == null || rechnung.Bis == DateTime.MinValue)
                {
                    result.Add("Abrechnungszeitraum Bis");
                }
                else if (rechnung.Bis < rechnung.Von)
                {
                    // Checked only when Bis is present. When Von is missing, the lifted nullable
                    // comparison is false, so only the "Von" error is reported.
                    result.Add("Abrechnungszeitraum Bis muss nach Abrechnungszeitraum Von liegen");
                }
            }
            else
            {
                if (rechnung.Lieferdatum == null || rechnung.Lieferdatum == DateTime.MinValue)
                {
                    result.Add("Lieferdatum");
                }
            }

            if (string.IsNullOrEmpty(rechnung.Buyer.Name))
            {
                result.Add("Käufer Unternehmen");
            }
            if (string.IsNullOrEmpty(rechnung.Buyer.Street))
            {
                result.Add("Käufer Adresse");
            }
            if (string.IsNullOrEmpty(rechnung.Buyer.ZipCode))
            {
                result.Add("Käufer PLZ");
            }
            if (string.IsNullOrEmpty(rechnung.Buyer.City))
            {
                result.Add("Käufer Ort");
            }
            // GetCountry returns the enum's default value for a code it cannot parse. The check
            // here compares against CountryCodes.Unknown.
            if (rechnung.Buyer.Country == CountryCodes.Unknown)
            {
                result.Add("Käufer Land (ISO 3166-1 alpha-2)");
            }
            // A buyer e-mail is required only when no invoicee takes over the contact.
            if (string.IsNullOrEmpty(rechnung.Buyer.Email) && rechnung.Invoicee is null)
            {
                result.Add("Käufer E-Mail");
            }
            if (string.IsNullOrEmpty(rechnung.Buyer.UstIdNr) && taxruleCount > 0 && rechnung.Invoicee is null)
            {
                result.Add("Käufer UstIdNr");
            }
            // When GetInvoicee fell back to the buyer object, these checks run on the buyer's data
            // but report under the invoicee labels.
            if (rechnung.Invoicee != null)
            {
                if (string.IsNullOrEmpty(rechnung.Invoicee.Name))
                {
                    result.Add("Rechnungsempfänger Unternehmen");
                }
                if (string.IsNullOrEmpty(rechnung.Invoicee.Street))
                {
                    result.Add("Rechnungsempfänger Adresse");
                }
                if (string.IsNullOrEmpty(rechnung.Invoicee.ZipCode))
                {
                    result.Add("Rechnungsempfänger PLZ");
                }
                if (string.IsNullOrEmpty(rechnung.Invoicee.City))
                {
                    result.Add("Rechnungsempfänger Ort");
                }
                if (rechnung.Invoicee.Country == CountryCodes.Unknown)
                {
                    result.Add("Rechnungsempfänger Land (ISO 3166-1 alpha-2)");
                }
                if (string.IsNullOrEmpty(rechnung.Invoicee.Email))
                {
                    result.Add("Rechnungsempfänger E-Mail");
                }
                // Same rule as for the buyer: the VAT id is needed only when reverse charge
                // appears somewhere.
                if (string.IsNullOrEmpty(rechnung.Invoicee.UstIdNr) && taxruleCount > 0)
                {
                    result.Add("Rechnungsempfänger UstIdNr");
                }
            }

            // SEPA mandate and account data are required from whichever party CreateInvoice
            // debits, the invoicee if there is one, otherwise the buyer.
            if (rechnung.Zahlungsart == PaymentMeansTypeCodes.SEPADirectDebit)
            {
                if (rechnung.Invoicee != null)
                {
                    if (string.IsNullOrEmpty(rechnung.Invoicee.MandateReference))
                    {
                        result.Add("Rechnungsempfänger Mandatsreferenz");
                    }
                    if (string.IsNullOrEmpty(rechnung.Invoicee.CreditorIdentifier))
                    {
                        result.Add("Rechnungsempfänger Gläubiger-ID");
                    }
                    if (string.IsNullOrEmpty(rechnung.Invoicee.IBAN))
                    {
                        result.Add("Rechnungsempfänger IBAN");
                    }
                    if (string.IsNullOrEmpty(rechnung.Invoicee.BIC))
                    {
                        result.Add("Rechnungsempfänger BIC");
                    }
                }
                else
                {
                    if (string.IsNullOrEmpty(rechnung.Buyer.MandateReference))
                    {
                        result.Add("Käufer Mandatsreferenz");
                    }
                    if (string.IsNullOrEmpty(rechnung.Buyer.CreditorIdentifier))
                    {
                        result.Add("Käufer Gläubiger-ID");
                    }
                    if (string.IsNullOrEmpty(rechnung.Buyer.IBAN))
                    {
                        result.Add("Käufer IBAN");
                    }
                    if (string.IsNullOrEmpty(rechnung.Buyer.BIC))
                    {
                        result.Add("Käufer BIC");
                    }
                }
            }

            // Prüfung für Positionen
            if (rechnung.Position.Any())
            {
                // The counter is 1-based and follows the sort order chosen in GetRechnung, so the
                // numbers match the order the user sees.
                int poscounter = 1;
                foreach (var position in rechnung.Position)
                {
                    var type = "Position";

                    if (string.IsNullOrEmpty(position.Bezeichnung))
                    {
                        result.Add($"{type} {poscounter}, Bezeichnung");
                    }
                    // A null percent converts to 0 and skips the check. Example: unit price 20 at
                    // 10 % with quantity 3 gives 6.00, so Nachlassbetrag must round to 6.00. Both
                    // sides are rounded to cents, with midpoints rounded away from zero.
                    if (Convert.ToDecimal(position.Nachlassprozent) != 0M)
                    {
                        // Berechnung Nachlassbetrag mit Nachlassprozentsatz
                        var discountedAmount = ((position.Einzelpreis_NETTO * position.Nachlassprozent / 100M) * position.Menge);

                        // Check Rabattberechnung (auf den Cent genau)
                        if (Math.Round(discountedAmount.Value, 2, MidpointRounding.AwayFromZero) != Math.Round(position.Nachlassbetrag, 2, MidpointRounding.AwayFromZero))
                        {
                            result.Add($"{type} {poscounter}, Die Berechnung des Nachlassbetrag stimmt nicht mit dem Nachlassprozentsatz überein.");
                        }
                    }
                    // A reverse-charge position must carry a rate of exactly 0.
                    if (position.IsReverseCharge && position.TaxPercent != 0M)
                    {
                        result.Add($"{type} {poscounter}, Der Steuersatz bei Reverse Charge muss 0 % betragen.");
                    }
                    // The message includes the tax rate of the affected position.
                    if (position.TaxCategoryCodes == TaxCategoryCodes.Unknown)
                    {
                        result.Add($"{type} {poscounter}, Unbekannt Steuerart ({position.TaxPercent})");
                    }

                    poscounter++;
                }
            }
            else
            {
                // A record without any lines always fails.
                result.Add("Fehlende Rechnungsposition");
            }

            // Prüfung für Aufschläge
            if (rechnung.Charges.Any())
            {
                // Numbers charges from 1 in the sort order chosen in GetRechnung. Zuschlag and
                // Abschlag share one count.
                int chargecounter = 1;

                foreach (var charge in rechnung.Charges)
                {
                    var type = charge.IsDiscount ? "Abschlag" : "Zuschlag";

                    if (string.IsNullOrEmpty(charge.Reason))
                    {
                        result.Add($"{type} {chargecounter}, Grund");
                    }

                    // A null basis converts to 0, which makes the expected amount 0. Example: a
                    // basis of 200 at 5 % expects an amount that rounds to 10.00.
                    if (Convert.ToDecimal(charge.Percentage) != 0M)
                    {
                        // Berechnung Betrag mit Prozentsatz
                        decimal? discountedAmount = (Convert.ToDecimal(charge.BasisAmount) * charge.Percentage / 100M);

                        // Check Berechnung (auf den Cent genau)
                        if (Math.Round(discountedAmount.Value, 2, MidpointRounding.AwayFromZero) != Math.Round(charge.Amount, 2, MidpointRounding.AwayFromZero))
                        {
                            result.Add($"{type} {chargecounter}, Die Berechnung des Betrags entspricht nicht dem Prozentsatz.");
                        }
                    }

                    if (charge.IsReverseCharge && charge.TaxPercent != 0M)
                    {
                        result.Add($"{type} {chargecounter}, Der Steuersatz bei Reverse Charge muss 0 % betragen.");
                    }
                    if (charge.TaxCategoryCodes == TaxCategoryCodes.Unknown)
                    {
                        result.Add($"{type} {chargecounter}, Unbekannt Steuerart ({charge.TaxPercent})");
                    }
                    chargecounter++;
                }
            }


            // Fehler zurückgeben
            return result.Distinct().ToList();
        }

        /// <summary>
        /// Builds the model from the invoice record in this order: lines, then buyer, seller and
        /// invoicee, header values, charges and finally the sums. Each optional header column left
        /// unset in the settings yields null, and a mapped but empty date becomes DateTime.MinValue
        /// through Convert.ToDateTime, which IsValid treats as missing.
        /// </summary>
        private SettingModel GetRechnung(DynamicClass data)
        {
            var positions = new List<Position>();
            var lineData = GetChildTable(data, setting.LineTable, setting.LineFK);

            // Only the exact value "ASC" sorts ascending. Any other value, including null or
            // "asc", sorts descending.
            if (setting.LineSorting == "ASC")
            {
                lineData.Sorting = new SortingCollection(new SortProperty(setting.LineOrderBy, SortingDirection.Ascending));
            }
            else
            {
                lineData.Sorting = new SortingCollection(new SortProperty(setting.LineOrderBy, SortingDirection.Descending));
            }

            foreach (DynamicClass line in lineData)
            {
                // Reloads each row so its values come from the database and not from a cached
                // object.
                line.Reload();
                // Quantity, price, tax rate and discount amount go through Convert.ToDecimal, so a
                // null value becomes 0. A null reverse-charge flag becomes false.
                positions.Add(new Position(setting.CategoryCodes)
                {
                    Artikel_Nr = Helper.GetCobraValue(line, setting.LineItemNo)?.ToString(),
                    Bezeichnung = Helper.GetCobraValue(line, setting.LineName)?.ToString(),
                    Detailbeschreibung = Helper.GetCobraValue(line, setting.LineComment)?.ToString(),
                    Menge = Convert.ToDecimal(Helper.GetCobraValue(line, setting.LineQuantity)),
                    Einzelpreis_NETTO = Convert.ToDecimal(Helper.GetCobraValue(line, setting.LineUnitPrice)),
                    TaxPercent = Convert.ToDecimal(Helper.GetCobraValue(line, setting.LineTaxPercent)),
                    Nachlassprozent = Helper.ConvertDecimalNull(Helper.GetCobraValue(line, setting.LineChargePercentage)?.ToString()),
                    Nachlassbetrag = Convert.ToDecimal(Helper.GetCobraValue(line, setting.LineChargeAmount)),
                    Nachlassgrund = Helper.GetCobraValue(line, setting.LineChargeReason)?.ToString(),
                    IsReverseCharge = Convert.ToBoolean(Helper.GetCobraValue(line, setting.LineRC))
                });
            }

            // The invoicee is built after the buyer because it can fall back to the buyer object.
            var buyer = GetBuyer(data);
            var seller = GetSeller();
            var invoicee = GetInvoicee(data, buyer);

            // Currency, payment means, account holder, IBAN and BIC come from the settings, not
            // the record. Spaces are removed from the seller IBAN.
            var SettingModel = new SettingModel
            {
                Rechnungsnummer = setting.InvoiceNo == null ? null : data.GetMemberValue(setting.InvoiceNo)?.ToString(),
                Rechnungsdatum = setting.InvoiceDate == null ? default(DateTime?) : Convert.ToDateTime(data.GetMemberValue(setting.InvoiceDate)),
                Fälligkeitsdatum = setting.DueDate == null ? default(DateTime?) : Convert.ToDateTime(data.GetMemberValue(setting.DueDate)),
                Lieferdatum = setting.DeliveryDate == null ? default(DateTime?) : Convert.ToDateTime(data.GetMemberValue(setting.DeliveryDate)),
                Von = setting.Start == null ? default(DateTime?) : Convert.ToDateTime(data.GetMemberValue(setting.Start)),
                Bis = setting.End == null ? default(DateTime?) : Convert.ToDateTime(data.GetMemberValue(setting.End)),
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
                Position = positions
            };

            // Charges
            var charges = new List<Charge>();

            // Charges are optional. Without both a table and a key column, the list stays empty
            // and all charge totals below are 0.
            if (!string.IsNullOrEmpty(setting.ChargeTable) && !string.IsNullOrEmpty(setting.ChargeFK))
            {
                lineData = GetChildTable(data, setting.ChargeTable, setting.ChargeFK);

                // Same sort rule as for lines: only the exact value "ASC" sorts ascending.
                if (setting.ChargeSorting == "ASC")
                    lineData.Sorting = new SortingCollection(new SortProperty(setting.ChargeOrderBy, SortingDirection.Ascending));
                else
                    lineData.Sorting = new SortingCollection(new SortProperty(setting.ChargeOrderBy, SortingDirection.Descending));

                foreach (DynamicClass charge in lineData)
                {
                    charge.Reload();
                    charges.Add(new Charge(setting.CategoryCodes)
                    {
                        Reason = Helper.GetCobraValue(charge, setting.ChargeReason)?.ToString(),
                        Percentage = Helper.ConvertDecimalNull(Helper.GetCobraValue(charge, setting.ChargePercentage)?.ToString()),
                        BasisAmount = Helper.ConvertDecimalNull(Helper.GetCobraValue(charge, setting.ChargeBasisAmount)?.ToString()),
                        TaxPercent = Convert.ToDecimal(Helper.GetCobraValue(charge, setting.ChargeTaxPercent)),
                        Amount = Convert.ToDecimal(Helper.GetCobraValue(charge, setting.ChargeAmount)),
                        IsDiscount = Convert.ToBoolean(Helper.GetCobraValue(charge, setting.ChargeIsDiscount)),
                        IsReverseCharge = Convert.ToBoolean(Helper.GetCobraValue(charge, setting.ChargeRC))
                    });
                }
            }
            SettingModel.Charges = charges;

            // Summen
            SettingModel.Gesamtbetrag_der_Positionen = positions.Sum(p => p.NETTO);
            // Surcharges and discounts are summed separately as positive amounts. The sign is
            // applied only in the tax loop of CreateInvoice.
            SettingModel.Gesamtbetrag_der_Zuschläge = charges.Where(w => !w.IsDiscount).Sum(s => s.Amount);
            SettingModel.Gesamtbetrag_der_Abschläge = charges.Where(w => w.IsDiscount).Sum(s => s.Amount);
            // The prepaid amount is read from the invoice record. A null value becomes 0 through
            // Convert.ToDecimal.
            SettingModel.Anzahlungsbetrag = Convert.ToDecimal(Helper.GetCobraValue(data, setting.PrepaidAmount));

            return SettingModel;
        }

        /// <summary>
        /// Returns null when no invoicee column is configured. Returns the buyer instance itself
        /// when the configured member holds no record. Otherwise builds a Buyer from the same
        /// column names the buyer uses. Because the fallback is not null, CreateInvoice and IsValid
        /// then take their invoicee branches with the buyer's data.
        /// </summary>
        private Buyer GetInvoicee(DynamicClass data, Buyer buyer)
        {
            if (string.IsNullOrEmpty(setting.Invoicee))
            {
                return null;
            }

            // "SUPERID", in any case, means the record's ADDRESSES member, as in GetBuyer.
            var invoicee = setting.Invoicee.ToUpper() == "SUPERID"
                ? data.GetMemberValue("ADDRESSES") as DynamicClass
                : data.GetMemberValue(setting.Invoicee) as DynamicClass;

            return invoicee == null
                ? buyer
                : new Buyer
                {
                    Name = invoicee.GetMemberValue(setting.Name2)?.ToString(),
                    ZipCode = invoicee.GetMemberValue(setting.PLZ2)?.ToString(),
                    City = invoicee.GetMemberValue(setting.Ort2)?.ToString(),
                    Street = invoicee.GetMemberValue(setting.Straße2)?.ToString(),
                    Country = GetCountry(invoicee.GetMemberValue(setting.Land2)?.ToString()),
                    Email = invoicee.GetMemberValue(setting.E_Mail2)?.ToString(),
                    Phone = setting.Telefonnummer2 == null ? null : invoicee.GetMemberValue(setting.Telefonnummer2)?.ToString(),
                    Contact = setting.Ansprechpartner2 == null ? null : Helper.GetCobraValue(data, setting.Ansprechpartner2)?.ToString(),
                    XRechnung = setting.XRechnung != null && Convert.ToBoolean(Helper.GetCobraValue(invoicee, setting.XRechnung)),
                    Leitweg_ID = setting.Leitweg_ID == null ? null : invoicee.GetMemberValue(setting.Leitweg_ID)?.ToString(),
                    MandateReference = setting.MandateReference == null ? null : invoicee.GetMemberValue(setting.MandateReference)?.ToString(),
                    CreditorIdentifier = setting.CreditorIdentifier == null ? null : invoicee.GetMemberValue(setting.CreditorIdentifier)?.ToString(),
                    IBAN = setting.IBAN2 == null ? null : invoicee.GetMemberValue(setting.IBAN2)?.ToString(),
                    BIC = setting.BIC2 == null ? null : invoicee.GetMemberValue(setting.BIC2)?.ToString(),
                    UstIdNr = setting.UstIdNr2 == null ? null : invoicee.GetMemberValue(setting.UstIdNr2)?.ToString()
                };
        }

        /// <summary>
        /// Resolves a child collection. For the key "SUPERID" the member is the table name itself;
        /// otherwise it is "&lt;table&gt;_&lt;key&gt;", e.g. table LINES with key INVOICEID reads
        /// LINES_INVOICEID. The member must hold an XPCollection, or the Reload call fails on null.
        /// Reload refreshes the collection from the database before the caller sorts and enumerates
        /// it.
        /// </summary>
        private XPCollection GetChildTable(DynamicClass data, string table, string fk)
        {
            var lineData = fk.ToUpper() == "SUPERID"
                ? data.GetMemberValue(table) as XPCollection
                : data.GetMemberValue(table + "_" + fk) as XPCollection;
            lineData.Reload();
            return lineData;
        }

        /// <summary>
        /// The seller data comes wholly from the settings and not from the record, so every invoice
        /// of a run has the same seller.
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
        /// Upper-cases the code so "de" parses as DE. A null or unknown code leaves the enum's
        /// default value, because TryParse's result is ignored. A numeric string also parses, into
        /// whichever value has that number.
        /// </summary>
        private CountryCodes GetCountry(string land)
        {
            Enum.TryParse(land?.ToUpper(), out CountryCodes test);
            return test;
        }

        /// <summary>
        /// There is no upper-casing here, so the setting must match the enum member's spelling and
        /// case exactly. Otherwise the enum's default value is returned.
        /// </summary>
        private PaymentMeansTypeCodes GetPaymentMeans(string payment)
        {
            Enum.TryParse(payment, out PaymentMeansTypeCodes test);
            return test;
        }

        /// <summary>
        /// "SUPERID" selects ADDRESSES; otherwise the configured member is used, and setting.Buyer
        /// must not be null. A missing record gives an empty Buyer, whose empty fields IsValid then
        /// reports.
        /// </summary>
        private Buyer GetBuyer(DynamicClass data)
        {
            var buyer = setting.Buyer.ToUpper() == "SUPERID"
                ? data.GetMemberValue("ADDRESSES") as DynamicClass
                : data.GetMemberValue(setting.Buyer) as DynamicClass;
            if (buyer == null)
            {
                return new Buyer();
            }

            var model = new Buyer
            {
                Name = buyer.GetMemberValue(setting.Name2)?.ToString(),
                ZipCode = buyer.GetMemberValue(setting.PLZ2)?.ToString(),
                City = buyer.GetMemberValue(setting.Ort2)?.ToString(),
                Street = buyer.GetMemberValue(setting.Straße2)?.ToString(),
                Country = GetCountry(buyer.GetMemberValue(setting.Land2)?.ToString()),
                Email = buyer.GetMemberValue(setting.E_Mail2)?.ToString(),
                Phone = setting.Telefonnummer2 == null ? null : buyer.GetMemberValue(setting.Telefonnummer2)?.ToString(),
                Contact = setting.Ansprechpartner2 == null ? null : Helper.GetCobraValue(data, setting.Ansprechpartner2)?.ToString(),
                XRechnung = setting.XRechnung != null && Convert.ToBoolean(Helper.GetCobraValue(buyer, setting.XRechnung)),
                Leitweg_ID = setting.Leitweg_ID == null ? null : buyer.GetMemberValue(setting.Leitweg_ID)?.ToString(),
                MandateReference = setting.MandateReference == null ? null : buyer.GetMemberValue(setting.MandateReference)?.ToString(),
                CreditorIdentifier = setting.CreditorIdentifier == null ? null : buyer.GetMemberValue(setting.CreditorIdentifier)?.ToString(),
                IBAN = setting.IBAN2 == null ? null : buyer.GetMemberValue(setting.IBAN2)?.ToString(),
                BIC = setting.BIC2 == null ? null : buyer.GetMemberValue(setting.BIC2)?.ToString(),
                UstIdNr = setting.UstIdNr2 == null ? null : buyer.GetMemberValue(setting.UstIdNr2)?.ToString()
            };

            return model;
        }
    }
}
