/*
 * Holds one configuration record for generating electronic invoices: which tables and fields
 * supply the invoice, buyer, line, charge and payment data, plus fixed seller details and
 * defaults. Most hand-written setters store the value, raise PropertyChanged for their own name
 * and then call one of the private group helpers (ChangedInvoice, ChangedBuyer, ChangedLine,
 * ChangedCharge, ChangedPayment), which raise PropertyChanged for every name in that group.
 * Validation attributes, several of which name other properties, are evaluated on demand through
 * the IDataErrorInfo indexer, so these extra notifications make a bound view re-read the error
 * text of dependent fields after a related field changes. The helpers only raise events and never
 * assign values, so calling them from setters cannot recurse. Clone returns a copy with its
 * identity and lock counter reset to zero.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.ComponentModel.DataAnnotations.Schema;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm;
using EvroTra.XRechnung.Common.DataAnnotations;

namespace EvroTra.XRechnung.Common.Model;

/// <summary>
/// Implements INotifyPropertyChanged and IDataErrorInfo itself: every notifying setter goes through
/// OnPropertyChanged, and every per-property error text comes from the indexer near the end of the
/// class.
/// </summary>
[DevExpress.Mvvm.DataAnnotations.POCOViewModel]
public class XRechnung_Setting : INotifyPropertyChanged, IDataErrorInfo
{
    /// <summary>
    /// Art, Group and ContactEntry are auto-properties with defaults ("ER", "Öffentlich", true);
    /// they raise no PropertyChanged, so a binding does not see a later assignment made in code.
    /// </summary>
    [Required]
    [Display(Name = "Art")]
    public string Art { get; set; } = "ER";

    [Required]
    [Display(Name = "Gruppe")]
    public string Group { get; set; } = "Öffentlich";

    [Display(Name = "Kontakt anlegen")]
    public bool ContactEntry { get; set; } = true;


    /// <summary>
    /// ID is a public field, not a property, so assigning it raises no PropertyChanged and data
    /// binding cannot resolve it; Clone resets it to 0 on the copy.
    /// </summary>
    public int ID;

    /// <summary>
    /// DATECREATE and CREATEDBY are plain auto-properties without notification, whereas
    /// DATEMODIFIED and MODIFIEDBY below raise PropertyChanged on every assignment; all four hold
    /// their values as strings.
    /// </summary>
    public string DATECREATE { get; set; }
    public string CREATEDBY { get; set; }

    /// <summary>
    /// Name is a field like ID; unlike Name1 and Name2 it has no validation attributes and raises
    /// no notification.
    /// </summary>
    public string Name;

    private string _DATEMODIFIED = null;
    public string DATEMODIFIED
    {
        get { return this._DATEMODIFIED; }
        set { this._DATEMODIFIED = value; this.OnPropertyChanged("DATEMODIFIED"); }
    }
    private string _MODIFIEDBY;
    public string MODIFIEDBY
    {
        get { return this._MODIFIEDBY; }
        set { this._MODIFIEDBY = value; this.OnPropertyChanged("MODIFIEDBY"); }
    }
    /// <summary>
    /// OptimisticLockField is reset to 0 by Clone together with ID. Version is a System.Version,
    /// which cannot be modified after construction, and a clone shares the same instance.
    /// </summary>
    public int OptimisticLockField { get; set; }
    public Version Version { get; set; }


    #region invoice
    private string invoiceTable;

    /// <summary>
    /// Changing the invoice table calls ChangedInvoice, which re-raises every invoice-level name
    /// including InvoiceTable itself, so listeners receive "InvoiceTable" twice for one assignment.
    /// E_Mail's CheckLength rule names InvoiceTable, and ChangedInvoice raises "E_Mail", so its
    /// error is re-read whenever the table changes.
    /// </summary>
    [Required]
    [MultipleInvoice]
    [Display(Name = "Tabelle")]

    [Description("Wählen Sie hier Ihre Rechnungstabelle.")]
    public string InvoiceTable
    {
        get
        {
            return this.invoiceTable;
        }

        set
        {
            this.invoiceTable = value;
            this.OnPropertyChanged("InvoiceTable");
            this.ChangedInvoice();
        }

    }

    /// <summary>
    /// Like the other invoice-level setters, this stores the value, raises its own name, then calls
    /// ChangedInvoice; the number is kept as an unchecked string, and only the attributes constrain
    /// it.
    /// </summary>
    [Required]
    [MultipleInvoice]
    [Display(ShortName = "BT-1",
    Name = "Rechnungsnummer")]
    //Rechnungsnummer (Invoice number)
    //Text
    //Eine eindeutige Kennung für die Rechnung.
    //»1«
    [Description("Geben Sie hier die eindeutige Nummer der Rechnung ein.")]
    public string InvoiceNo
    {
        get
        {
            return this.invoiceNo;
        }
        set
        {
            this.invoiceNo = value;
            this.OnPropertyChanged("InvoiceNo");
            this.ChangedInvoice();
        }
    }
    private string invoiceNo;

    /// <summary>
    /// Dates in this class are stored as strings; no parsing or date comparison happens here, only
    /// the attributes on each property are evaluated by the indexer.
    /// </summary>
    private string invoiceDate;
    [Required]
    [MultipleInvoice]
    [Display(ShortName = "BT-2",
    Name = "Rechnungsdatum")]
    //Rechnungsdatum (Invoice issue date)
    //Datum
    //Das Datum, an dem die Rechnung ausgestellt wurde.
    //»2022-12-31«
    [Description("Wählen Sie hier das Datum aus, an dem die Rechnung ausgestellt wurde.")]
    public string InvoiceDate
    {
        get
        {
            return this.invoiceDate;
        }

        set
        {
            this.invoiceDate = value;
            this.OnPropertyChanged("InvoiceDate");
            this.ChangedInvoice();
        }
    }

    /// <summary>
    /// Same store-raise-ChangedInvoice pattern as InvoiceDate; DueDate is one of the 27 names
    /// ChangedInvoice re-raises.
    /// </summary>
    private string dueDate;
    [Required]
    [MultipleInvoice]
    [Display(ShortName = "BT-9",
    Name = "Fälligkeitsdatum")]
    //Fälligkeitsdatum (Payment due date)
    //Datum
    //Das Datum, an dem die Zahlung fällig ist.
    [Description("Wählen Sie hier das Datum aus, an dem die Rechnung fällig wird. Das Datum darf nicht in der Vergangenheit liegen.")]
    public string DueDate
    {
        get
        {
            return this.dueDate;
        }

        set
        {
            this.dueDate = value;
            this.OnPropertyChanged("DueDate");
            this.ChangedInvoice();
        }
    }

    //Ort und Datum der Lieferung (Actual delivery date and deliver to location)
    //Für jeden ausgelösten Artikel ist das tatsächliche Lieferdatum anzugeben, sofern es sich vom Rechnungsdatum unterscheidet.
    //1..n

    private string deliveryDate;

    /// <summary>
    /// RequiredIf("BillingPeriod", false) here and RequiredIf("BillingPeriod", true) on Start and
    /// End pair these fields on opposite values of the flag; the BillingPeriod setter raises all
    /// three names so their errors are re-read when the flag flips.
    /// </summary>
    [MultipleInvoice]
    [RequiredIf("BillingPeriod", false)]
    [Display(ShortName = "BT-72",
    Name = "Liefer-/Leistungsdatum")]
    [Description("Wählen Sie hier das Datum aus, an dem die Ware geliefert oder die Dienstleistung erbracht wird.")]
    public string DeliveryDate
    {
        get
        {
            return this.deliveryDate;
        }

        set
        {
            this.deliveryDate = value;
            this.OnPropertyChanged("DeliveryDate");
            this.ChangedInvoice();
        }
    }

    //Rechnungszeitraum (Invoicing period)
    //Der für die Rechnung relevante Zeitraum.
    //0..1
    private string start;


    /// <summary>
    /// Start and End form the invoicing period; each is re-notified by ChangedInvoice whenever any
    /// invoice-level field changes, and by the BillingPeriod setter when that flag changes.
    /// </summary>
    [MultipleInvoice]
    [RequiredIf("BillingPeriod", true)]
    [Display(ShortName = "BT-73",
    Name = "Von")]
    [Description("Wählen Sie hier das Startdatum des Abrechnungszeitraums aus.")]
    public string Start
    {
        get
        {
            return this.start;
        }

        set
        {
            this.start = value;
            this.OnPropertyChanged("Start");
            this.ChangedInvoice();
        }
    }
    private string end;

    [MultipleInvoice]
    [RequiredIf("BillingPeriod", true)]
    [Display(ShortName = "BT-74",
    Name = "Bis")]
    [Description("Wählen Sie hier das Enddatum des Abrechnungszeitraums aus.")]
    public string End
    {
        get
        {
            return this.end;
        }

        set
        {
            this.end = value;
            this.OnPropertyChanged("End");
            this.ChangedInvoice();
        }
    }

    private string e_Mail;
    /// <summary>
    /// CheckLength names InvoiceTable and E_Mail2, so this field's error can change when either of
    /// them changes; InvoiceTable reaches it through ChangedInvoice and E_Mail2 raises "E_Mail"
    /// directly.
    /// </summary>
    [Required]
    [MultipleInvoice]
    [CheckLength("InvoiceTable", "E_Mail2")]
    [Display(Name = "E-Mail für Versand")]
    [Description("Die E-Mail des Käufers wird in dieses Feld kopiert, um es für den E-Mail-Versand zu verwenden.")]
    public string E_Mail
    {
        get
        {
            return this.e_Mail;
        }

        set
        {
            this.e_Mail = value;
            this.OnPropertyChanged("E_Mail");
            this.ChangedInvoice();
        }
    }

    /// <summary>
    /// BillingPeriod does not call ChangedInvoice; it raises only itself and the three date names
    /// whose RequiredIf rules refer to it. Example: switching from false to true raises
    /// BillingPeriod, Start, End and DeliveryDate, so all four bindings re-read their error text.
    /// </summary>
    private bool billingPeriod;
    [Display(Name = "Abrechnungszeitraum")]
    public bool BillingPeriod
    {
        get
        {
            return this.billingPeriod;
        }

        set
        {
            this.billingPeriod = value;
            this.OnPropertyChanged("BillingPeriod");
            this.OnPropertyChanged("Start");
            this.OnPropertyChanged("End");
            this.OnPropertyChanged("DeliveryDate");
        }
    }

    /// <summary>
    /// Project, contract and order references follow the invoice pattern and appear in the
    /// ChangedInvoice list, so editing one re-reads the errors of all invoice-level fields.
    /// </summary>
    private string specifiedProcuringProject;
    [MultipleInvoice]
    [Display(ShortName = "BT-11",
    Name = "Projektkennung")]
    [Description("Geben Sie hier die Nummer des Projekts ein, in dessen Rahmen die Rechnung gestellt wird.")]
    public string SpecifiedProcuringProject
    {
        get
        {
            return this.specifiedProcuringProject;
        }

        set
        {
            this.specifiedProcuringProject = value;
            this.OnPropertyChanged("SpecifiedProcuringProject");
            this.ChangedInvoice();
        }
    }

    private string contractReferencedDocument;
    [MultipleInvoice]
    [Display(ShortName = "BT-12",
    Name = "Vertragsnummer")]
    [Description("Geben Sie hier die Nummer des Vertrages ein, in dessen Rahmen die Rechnung gestellt wird.")]
    public string ContractReferencedDocument
    {
        get
        {
            return this.contractReferencedDocument;
        }

        set
        {
            this.contractReferencedDocument = value;
            this.OnPropertyChanged("ContractReferencedDocument");
            this.ChangedInvoice();
        }
    }

    private string orderNo;
    [MultipleInvoice]
    [Display(ShortName = "BT-13",
    Name = "Bestellnummer")]
    [Description("Geben Sie hier die Nummer der Bestellung des Käufers ein, in deren Rahmen die Rechnung gestellt wird.")]
    public string OrderNo
    {
        get
        {
            return this.orderNo;
        }

        set
        {
            this.orderNo = value;
            this.OnPropertyChanged("OrderNo");
            this.ChangedInvoice();
        }
    }

    private string note;
    /// <summary>
    /// Unlike its neighbours, Note has no MultipleInvoice attribute, does not call ChangedInvoice
    /// and is not in its list, so editing it re-notifies only Note.
    /// </summary>
    [Display(ShortName = "BT-22",
    Name = "Bemerkung")]
    //Rechnungshinweis (Invoice note)
    //Eine Textnotiz, die die Rechnung enthält, bzw. allgemeine Informationen.
    //0..1
    [Description("Hier können Sie rechnungserklärende Bemerkungen einfügen. Bitte halten Sie den Hinweis kurz und verständlich.")]
    public string Note
    {
        get
        {
            return this.note;
        }

        set
        {
            this.note = value;
            this.OnPropertyChanged("Note");
        }
    }

    private string docRef;
    /// <summary>
    /// DocRef, DocDate, Template1 and Template2 are all Required and MultipleInvoice and are
    /// re-raised by ChangedInvoice, so their error texts refresh together with the rest of the
    /// invoice group.
    /// </summary>
    [Required]
    [MultipleInvoice]
    [Display(Name = "Dokument")]
    [Description("Wählen Sie hier ein cobra-Dokumentenfeld, in dem die E-Rechnung angefügt wird.")]
    public string DocRef
    {
        get
        {
            return this.docRef;
        }
        set
        {
            this.docRef = value;
            this.OnPropertyChanged("DocRef");
            this.ChangedInvoice();
        }
    }

    private string template1;
    [Required]
    [MultipleInvoice]
    [Display(Name = "Hauptvorlage")]
    [Description("Wählen Sie hier die gewünschte Rechnungsvorlage aus.")]
    public string Template1
    {
        get
        {
            return this.template1;
        }

        set
        {
            this.template1 = value;
            this.OnPropertyChanged("Template1");
            this.ChangedInvoice();
        }
    }

    private string template2;
    [Required]
    [MultipleInvoice]
    [Display(Name = "Untervorlage")]
    [Description("Wählen Sie hier die Vorlage für Positionen sowie für Zu- und Abschläge aus.")]
    public string Template2
    {
        get
        {
            return this.template2;
        }

        set
        {
            this.template2 = value;
            this.OnPropertyChanged("Template2");
            this.ChangedInvoice();
        }
    }

    private string docDate;
    [Required]
    [MultipleInvoice]
    [Display(Name = "Dokumentdatum")]
    [Description("Wählen Sie hier ein cobra-Datumsfeld, in dem das Datum der Generierung der E-Rechnung hinterlegt wird. \r\nDieses Feld wird benötigt, um den Serien-E-Mail zu filtern.")]
    public string DocDate
    {
        get
        {
            return this.docDate;
        }
        set
        {
            this.docDate = value;
            this.OnPropertyChanged("DocDate");
            this.ChangedInvoice();
        }
    }

    #endregion

    #region seller
    private string name1;
    /// <summary>
    /// Seller fields in this region raise only their own name and call no group helper; no
    /// attribute anywhere in the class names a seller field, so no other error text depends on
    /// them.
    /// </summary>
    [Required]
    [Display(ShortName = "BT-27",
    Name = "Unternehmen")]
    //Name des Verkäufers (Seller name)
    //Text
    //Der vollständige Name des Verkäufers.
    //1
    [Description("Geben Sie hier den Namen des Verkäufers ein, mit dem er im Handelsregister eingetragen oder als steuerpflichtige Person registriert ist.")]
    public string Name1
    {
        get { return this.name1; }
        set { this.name1 = value; this.OnPropertyChanged("Name1"); }
    }

    private string straße1;
    [Required]
    [Display(ShortName = "BT-35",
    Name = "Adresse")]
    //Adresszeile 1 (Seller address line 1)
    //Text
    //1


    [Description("Geben Sie hier Straße und Hausnummer der Postanschrift des Verkäufers ein.")]
    public string Straße1
    {
        get { return this.straße1; }
        set { this.straße1 = value; this.OnPropertyChanged("Straße1"); }
    }

    private string pLZ1;
    [Required]
    [Display(ShortName = "BT-38",
    Name = "PLZ")]
    //Postleitzahl (Seller post code)
    //Text
    //Die Postleitzahl im Gebiet der Adresse des Verkäufers; Ihre Postanschrift.
    //0..1
    [Description("Geben Sie hier die Postleitzahl der Postanschrift des Verkäufers ein.")]
    public string PLZ1
    {
        get { return this.pLZ1; }
        set { this.pLZ1 = value; this.OnPropertyChanged("PLZ1"); }
    }

    private string ort1;
    [Required]
    [Display(ShortName = "BT-37",
    Name = "Ort")]
    //Stadt (Seller city)
    //Text
    //Die Stadt oder der Ort, in der (dem) sich die Adresse des Verkäufers befindet; Ihre Postanschrift.
    //0..1
    [Description("Geben Sie hier den Ort der Postanschrift des Verkäufers ein.")]
    public string Ort1
    {
        get { return this.ort1; }
        set { this.ort1 = value; this.OnPropertyChanged("Ort1"); }
    }

    /// <summary>
    /// Land1 is an auto-property defaulting to "DE"; unlike the other seller fields it raises no
    /// PropertyChanged, so an assignment from code is not pushed to a binding.
    /// </summary>
    [Required]
    [Display(ShortName = "BT-40",
    Name = "Land")]
    //Ländercode (Seller country code)
    //Code
    //Ein Code, der das Land identifiziert, in dem die Adresse des Verkäufers liegt.
    //0..1
    //Siehe Abschnitt 2.1.
    [Description("Wählen Sie hier das Land der Postanschrift des Verkäufers aus. \r\nISO 3166-1 alpha-2")]
    public string Land1 { get; set; } = "DE";

    private string e_Mail1;
    /// <summary>
    /// EmailAddress checks only the format and treats null as valid, so an empty value is reported
    /// by Required, not by EmailAddress.
    /// </summary>
    [Required]
    [EmailAddress]
    [Display(ShortName = "BT-43",
    Name = "E-Mail")]
    //EMail-Adresse des Verkäufers (Seller electronic mail)
    //Text
    //Ihre E-Mail-Adresse.
    //0..1
    //Eine ordnungsgemäß formatierte E-Mail-Adresse ohne führende oder nachgestellte Leerzeichen.
    [Description("Geben Sie hier die E-Mail-Adresse der Ansprechperson bei Rückfragen an den Verkäufer ein.")]
    public string E_Mail1
    {
        get { return this.e_Mail1; }
        set { this.e_Mail1 = value; this.OnPropertyChanged("E_Mail1"); }
    }

    private string telefonnummer1;
    [Required]
    [Display(ShortName = "BT-42",
    Name = "Telefonnummer")]
    //Telefon des Verkäufers (Seller contact telephone number)
    //Text
    //0..1
    [Description("Geben Sie hier die Telefonnummer der Ansprechperson ein.")]
    public string Telefonnummer1
    {
        get { return this.telefonnummer1; }
        set { this.telefonnummer1 = value; this.OnPropertyChanged("Telefonnummer1"); }
    }

    private string ansprechpartner1;
    [Display(ShortName = "BT-41",
    Name = "Ansprechpartner")]
    //Name (Seller contact point)
    //Text
    //Der Vollständiger Ansprechpartner des Unternehmens.
    //0..1
    [Description("Geben Sie hier den Namen der Ansprechperson bei Rückfragen an den Verkäufer ein.")]
    public string Ansprechpartner1
    {
        get { return this.ansprechpartner1; }
        set { this.ansprechpartner1 = value; this.OnPropertyChanged("Ansprechpartner1"); }
    }
    #endregion

    #region buyer
    private string debitorennummer2;

    /// <summary>
    /// Debitorennummer2 carries MultipleBuyer but does not call ChangedBuyer, and ChangedBuyer does
    /// not list it, so only its own setter notifies for it.
    /// </summary>
    [MultipleBuyer]
    [Display(ShortName = "BT-46",
    Name = "Kennung des Käufers")]
    //Kennung des Käufers: Kundennummer (/Debitorennummer) Buyer identifier
    //Text
    //Die vom Verkäufer dem Käufer zugewiesene Kennung.
    //0..1
    [Description("Geben Sie hier die Kennung des Käufers ein.")]
    public string Debitorennummer2
    {
        get => this.debitorennummer2; 
        set { 
            this.debitorennummer2 = value; 
            this.OnPropertyChanged("Debitorennummer2"); 
        }
    }


    private string handelsregisternummer2;
    /// <summary>
    /// Handelsregisternummer2 behaves like Debitorennummer2: it raises only its own name and is
    /// absent from the ChangedBuyer list.
    /// </summary>
    [MultipleBuyer]
    [Display(ShortName = "BT-30",
    Name = "Handelsregisternummer")]
    //Kennung der rechtlichen Registrierung des Verkäufers (Seller legal registration identifier)
    //Text
    //Eine Kennung des Verkäufers im relevanten staatlichen Handels- oder Gesellschaftsregister.
    //0..1
    //Kennung der rechtlichen Registrierung der durch den Verkäufer wahrgenommenen Dienstleistung.
    [Description("Geben Sie hier die Kennung der rechtlichen Registrierung des Verkäufers ein.")]
    public string Handelsregisternummer2
    {
        get => this.handelsregisternummer2;
        set
        {
            this.handelsregisternummer2 = value;
            this.OnPropertyChanged("Handelsregisternummer2");
        }
    }

    //Umsatzsteuer-Registrierungsnummer des Verkäufers (Seller VAT identifier)
    //Text
    //Die Umsatzsteuer-Registrierungsnummer des Verkäufers (auch eine MWSt-Kennung bezeichnet).
    //0..1
    private string ustIdNr;
    /// <summary>
    /// UstIdNr's RequiredOr names Steuernummer and Steuernummer's names UstIdNr, so each error
    /// depends on the other value; both setters raise both names. Example: typing into Steuernummer
    /// raises Steuernummer then UstIdNr, so the UstIdNr error is re-read although UstIdNr itself
    /// did not change.
    /// </summary>
    [RequiredOr("Steuernummer")]
    [Display(ShortName = "BT-31",
    Name = "USt-IdNr")]
    [Description("Geben Sie hier die Umsatzsteuer-Identifikationsnummer (ID) des Verkäufers ein, sofern kein Steuervertreter angegeben wird.")]
    public string UstIdNr
    {
        get => this.ustIdNr;
        set
        {
            this.ustIdNr = value;
            this.OnPropertyChanged("UstIdNr");
            this.OnPropertyChanged("Steuernummer");
        }
    }

    private string steuernummer;
    /// <summary>
    /// Mirror of UstIdNr: same two notifications in the opposite order.
    /// </summary>
    [RequiredOr("UstIdNr")]
    [Display(ShortName = "BT-32",
    Name = "Steuernummer")]
    //Steuernummer (Seller tax registration identifier)
    //Text
    //Die Steuernummer des Verkäufers, auch Steuererhebungsnummer genannt.
    //0..1
    //Die Steuernummer bezeichnet den eingetragenen Steuerstatus des Verkäufers.
    [Description("Geben Sie hier die Steuernummer oder den eingetragenen Steuerstatus des Verkäufers ein, z. B. die Umsatzsteuerbefreiung.")]
    public string Steuernummer
    {
        get => this.steuernummer;
        set
        {
            this.steuernummer = value;
            this.OnPropertyChanged("Steuernummer");
            this.OnPropertyChanged("UstIdNr");
        }
    }

    private string buyer;
    /// <summary>
    /// Although in the buyer region, Buyer belongs to the invoice group: it calls ChangedInvoice,
    /// not ChangedBuyer, and is listed in ChangedInvoice.
    /// </summary>
    [Required]
    [MultipleInvoice]
    [Display(ShortName = "BG-7",
    Name = "Käufer")]
    //Käufer
    //Siehe Abschnitt 7.
    //1..1
    [Description("Wählen Sie hier die Beziehung zum Käufer aus.")]
    public string Buyer
    {
        get => this.buyer;
        set
        {
            this.buyer = value;
            this.OnPropertyChanged("Buyer");
            this.ChangedInvoice();
        }
    }

    private string name2;

    /// <summary>
    /// Buyer fields store the value, raise their own name, then call ChangedBuyer, which re-raises
    /// thirteen names, including the payment fields MandateReference, CreditorIdentifier and IBAN2.
    /// </summary>
    [Required]
    [Display(ShortName = "BT-44",
    Name = "Unternehmen")]
    [MultipleBuyer]
    //Name des Käufers (Buyer name)
    //Text
    //Der vollständige Name des Käufers.
    //1
    //Beim Käufer kann es sich um einen juristischen oder natürliche Person handeln, der ein Artikel abgenommen wird oder dem Dienstleistungen zugerechnet werden.
    [Description("Geben Sie hier den Namen des Käufers ein, mit dem er im Handelsregister eingetragen oder als steuerpflichtige Person registriert ist. ")]
    public string Name2
    {
        get => this.name2; 
        set { 
            this.name2 = value;
            this.OnPropertyChanged("Name2");
            this.ChangedBuyer();
        }
    }

    private string straße2;

    [Required]
    [Display(ShortName = "BT-50",
    Name = "Adresse")]
    [MultipleBuyer]
    //Käuferadresse Zeile 1
    //Der vollständige Name des Adresszeile 1 im Gebiet des Käufers, zum Beispiel Hauptstraße.
    //0..1
    [Description("Geben Sie hier Straße und Hausnummer der Postanschrift des Käufers ein.")]
    public string Straße2
    {
        get => this.straße2; 
        set { 
            this.straße2 = value; 
            this.OnPropertyChanged("Straße2"); 
            this.ChangedBuyer();
        } 
    }

    private string pLZ2;

    [Required]
    [Display(ShortName = "BT-53",
    Name = "PLZ")]
    [MultipleBuyer]
    //Postleitzahl des Käufers (Buyer post code)
    //Text
    //Die Postleitzahl, der im Gebiet des Käufers gilt.
    //0..1
    [Description("Geben Sie hier die Postleitzahl der Postanschrift des Käufers ein.")]
    public string PLZ2
    {
        get => this.pLZ2; 
        set { this.pLZ2 = value; 
            this.OnPropertyChanged("PLZ2"); 
            this.ChangedBuyer();
        }
    }

    private string ort2;

    [Required]
    [Display(ShortName = "BT-52",
    Name = "Ort")]
    [MultipleBuyer]
    [Description("Geben Sie hier den Ort der Postanschrift des Käufers ein.")]
    public string Ort2
    {
        get => this.ort2; 
        set { this.ort2 = value; 
            this.OnPropertyChanged("Ort2");
            this.ChangedBuyer();
        } 
    }

    private string land2;

    [Required]
    [Display(ShortName = "BT-55",
    Name = "Land")]
    [MultipleBuyer]
    //Ländercode des Käufers (Buyer country code)
    //Code
    //Ein Code, der das Land identifiziert, in dem die Adresse des Käufers liegt.
    //0..1
    //Siehe Abschnitt 2.1.
    [Description("Wählen Sie hier das Land der Postanschrift des Käufers aus. \r\nISO 3166-1 alpha-2")]
    public string Land2
    {
        get => this.land2; 
        set { this.land2 = value; 
            this.OnPropertyChanged("Land2"); 
            this.ChangedBuyer();
        } 
    }

    private string e_Mail2;

    [Required]
    [Display(ShortName = "BT-49",
    Name = "E-Mail")]
    [MultipleBuyer]
    //Elektronische Adresse des Käufers (Buyer electronic address)
    //Text
    //Die elektronische E-Mail-Anschrift des Käufers.
    //1
    [Description("Geben Sie hier die E-Mail-Adresse des Käufers ein.")]
    public string E_Mail2
    {
        get => this.e_Mail2; 
        set { this.e_Mail2 = value; 
            this.OnPropertyChanged("E_Mail2"); 
            // The length rule of E_Mail refers to this field.
            this.OnPropertyChanged("E_Mail");
            this.ChangedBuyer();
        } 
    }

    private string telefonnummer2;

    [Display(ShortName = "BT-57",
    Name = "Telefonnummer")]
    [MultipleBuyer]
    //Telefon des Käufers (Buyer contact telephone number)
    //Text
    //Geschäftliche Telefonnummer oder verfügbare alternative Kontaktoptionen.
    //0..1
    [Description("Geben Sie hier die Telefonnummer der Ansprechperson ein.")]
    public string Telefonnummer2
    {
        get => this.telefonnummer2; 
        set { this.telefonnummer2 = value; 
            this.OnPropertyChanged("Telefonnummer2"); 
            this.ChangedBuyer();
        } 
    }
    private string ansprechpartner2;
    /// <summary>
    /// Although in the buyer region, Ansprechpartner2 carries MultipleInvoice, calls ChangedInvoice
    /// and is listed there, not in ChangedBuyer.
    /// </summary>
    [MultipleInvoice]
    [Display(ShortName = "BT-56",
    Name = "Ansprechpartner")]
    //Name des Käufers (Buyer contact point)
    //Text
    //0..1

    [Description("Geben Sie hier den Namen der Ansprechperson bei Rückfragen an den Käufer ein. ")]
    public string Ansprechpartner2
    {
        get => this.ansprechpartner2; 
        set {
            this.ansprechpartner2 = value; 
            this.OnPropertyChanged("Ansprechpartner2");
            this.ChangedInvoice();
        } 
    }

    private string xRechnung;
    /// <summary>
    /// XRechnung holds a string, not a bool; it is re-notified with the other buyer fields through
    /// ChangedBuyer.
    /// </summary>
    [MultipleBuyer]
    [Display(Name = "XRechnung")]
    [Description("Wählen Sie hier, wenn anstelle eines PDFs nur ein reines XML-Format generiert werden soll, das den Anforderungen der europäischen Norm EN 16931 entspricht.")]
    public string XRechnung
    {
        get => this.xRechnung;
        set {
            this.xRechnung = value;
            this.OnPropertyChanged("XRechnung");
            this.ChangedBuyer();
        }
    }

    private string ustIdNr2;
    /// <summary>
    /// RequiredWhen("LineRC") ties this buyer field to a line setting; it is re-notified by
    /// ChangedBuyer with the buyer group and by the LineRC setter when that value changes.
    /// </summary>
    [MultipleBuyer]
    [RequiredWhen("LineRC")]
    [Display(ShortName = "BT-48",
    Name = "USt-IdNr")]
    [Description("Geben Sie hier die Umsatzsteuer-Identifikationsnummer des Käufers ein.")]
    public string UstIdNr2
    {
        get => this.ustIdNr2;
        set {
            this.ustIdNr2 = value;
            this.OnPropertyChanged("UstIdNr2");
            this.ChangedBuyer();
        }
    }

    private string leitweg_ID;
    [MultipleBuyer]
    [Display(ShortName = "BT-10",
    Name = "Leitweg-ID")]
    [Description("Geben Sie hier die Leitweg-ID des Käufers ein. Pficht für behördliche Rechnungen, bei B2B Rechnungen optional.")]
    public string Leitweg_ID
    {
        get => this.leitweg_ID;
        set {
            this.leitweg_ID = value;
            this.OnPropertyChanged("Leitweg_ID");
            this.ChangedBuyer();
        }
    }

    private string invoicee;
    /// <summary>
    /// Invoicee is in the invoice group: it calls ChangedInvoice and is listed there.
    /// </summary>
    [MultipleInvoice]
    [Display(ShortName = "BG-X-36",
    Name = "Rechnungsempfänger")]
    [Description("Wählen Sie hier die Beziehung zum Rechnungsempfänger. \r\nDie Felder für den Rechnungsempfänger werden anhand der gleichen Konfiguration wie für den Käufer festgelegt. \r\nIst kein Rechnungsempfänger angegeben, wird der Käufer automatisch als Rechnungsempfänger festgelegt.")]
    public string Invoicee
    {
        get => this.invoicee;
        set {
            this.invoicee = value;
            this.OnPropertyChanged("Invoicee");
            this.ChangedInvoice();
        }
    }
    #endregion

    #region shipment
    private string lineTable;
    /// <summary>
    /// LineTable calls ChangedInvoice, not ChangedLine, and is one of the three table names
    /// ChangedInvoice re-raises.
    /// </summary>
    [Required]
    [MultipleInvoice]
    [Display(Name = "Tabelle")]

    [Description("Wählen Sie hier die Beziehung zur Positionstabelle.")]
    public string LineTable
    {
        get
        {
            return this.lineTable;
        }

        set
        {
            this.lineTable = value;
            this.OnPropertyChanged("LineTable");
            this.ChangedInvoice();
        }
    }

    private string lineFK;

    /// <summary>
    /// LineFK is Required but raises only its own name; no group helper lists it and no attribute
    /// names it.
    /// </summary>
    [Required]
    [Display(Name = "Verknüpfung")]
    public string LineFK
    { get => this.lineFK; 
        set { 
            this.lineFK = value; 
            this.OnPropertyChanged("LineFK"); 
        } 
    }

    private string lineQuantity;

    /// <summary>
    /// Line-level fields call ChangedLine, which re-raises all eleven line names. Quantity and
    /// price are stored as strings; this class does no arithmetic on them.
    /// </summary>
    [Required]
    [MultipleLine]
    [Display(ShortName = "BT-129",
    Name = "Menge")]
    [Description("Geben Sie hier die Menge des in Rechnung gestellten Artikels ein")]
    public string LineQuantity
    {
        get => this.lineQuantity;
        set
        {
            this.lineQuantity = value;
            this.OnPropertyChanged("LineQuantity");
            this.ChangedLine();
        }
    }

    private string lineUnitPrice;

    [Required]
    [MultipleLine]
    [Display(ShortName = "BT-146",
    Name = "Einzelpreis")]
    [Description("Geben Sie hier den Einzelpreis für den Artikel ohne Umsatzsteuer ein.")]
    public string LineUnitPrice
    {
        get => this.lineUnitPrice; 
        set {
            this.lineUnitPrice = value;
            this.OnPropertyChanged("LineUnitPrice");
            this.ChangedLine();
        }
    }

    private string lineTaxPercent;

    /// <summary>
    /// LineTaxPercent is both in the ChangedLine list and named by ChargeTaxPercent's RequiredWhen
    /// rule.
    /// </summary>
    [MultipleLine]
    [Display(ShortName = "BT-152",
    Name = "USt in Prozent")]
    [Description("Wählen Sie den Umsatzsteuersatz in Prozent aus, der für den Zu- oder Abschlag angewendet wird.")]
    public string LineTaxPercent
    {
        get => lineTaxPercent;
        set
        {
            this.lineTaxPercent = value;
            this.OnPropertyChanged("LineTaxPercent");
            this.ChangedLine();
            // The [RequiredWhen] rule of ChargeTaxPercent refers to LineTaxPercent.
            // ChargeTaxPercent is not in ChangedLine, so its error is refreshed here.
            this.OnPropertyChanged("ChargeTaxPercent");
        }
    }

    private string lineChargePercentage;
    /// <summary>
    /// LineChargeAmount carries RequiredNotNull("LineChargePercentage"), so its error depends on
    /// this value; the setter raises "LineChargeAmount" once more after ChangedLine, which already
    /// lists it.
    /// </summary>
    [MultipleLine]
    [Display(ShortName = "BT-138",
    Name = "Prozentsatz")]
    [Description("Geben Sie hier den prozentualen Nachlass ein.")]
    public string LineChargePercentage
    {
        get => lineChargePercentage; 
        set
        {
            lineChargePercentage = value;
            this.OnPropertyChanged("LineChargePercentage");
            this.ChangedLine();
            this.OnPropertyChanged("LineChargeAmount");
        }
    }

    private string lineChargeAmount;
    /// <summary>
    /// RequiredNotNull names LineChargePercentage; changes there reach this field through
    /// ChangedLine and through the explicit raise in that setter.
    /// </summary>
    [MultipleLine]
    [RequiredNotNull("LineChargePercentage")]
    [Display(ShortName = "BT-136",
    Name = "Betrag")]
    [Description("Geben Sie hier den Nachlassbetrag (ohne Umsatzsteuer) ein, der u. a. des Prozentsatzes vom Positionsbetrag abgezogen wird.")]
    public string LineChargeAmount
    {
        get => lineChargeAmount;
        set
        {
            lineChargeAmount = value;
            this.OnPropertyChanged("LineChargeAmount");
            this.ChangedLine();
        }
    }

    private string lineChargeReason;
    [MultipleLine]
    [Display(ShortName = "BT-139",
    Name = "Grund")]
    [Description("Geben Sie hier den Grund für den Nachlass ein. ")]
    public string LineChargeReason
    {
        get => lineChargeReason;
        set
        {
            lineChargeReason = value;
            this.OnPropertyChanged("LineChargeReason");
            this.ChangedLine();
        }
    }
    /// <summary>
    /// Backing store for LineRC, declared as a private auto-property instead of a plain field;
    /// LineRC reads and writes it the same way either way.
    /// </summary>
    private string lineRC { get; set; }
    [MultipleLine]
    [Display(ShortName = "BT-??",
    Name = "Reverse-Charge")]
    [Description("Geben Sie an, ob es sich um eine Reverse-Charge (Umkehr der Steuerschuldnerschaft) handelt.")]
    public string LineRC
    {
        get => this.lineRC;
        set
        {
            this.lineRC = value;
            this.OnPropertyChanged("LineRC");
            this.ChangedLine();
            // UstIdNr2 and ChargeRC both have [RequiredWhen] rules that refer to LineRC. Neither
            // is in the ChangedLine list, so they are raised here explicitly.
            this.OnPropertyChanged("UstIdNr2");
            this.OnPropertyChanged("ChargeRC");
        }
    }

    private string lineItemNo;
    [MultipleLine]
    [Display(ShortName = "BT-155",
    Name = "Artikel-Nr")]
    [Description("Geben Sie hier die Kennung des in Rechnung gestellten Artikels ein, die vom Verkäufer zugewiesen wird.")]
    public string LineItemNo
    {
        get => this.lineItemNo; 
        set { 
            this.lineItemNo = value;
            this.OnPropertyChanged("LineItemNo");
            this.ChangedLine();
        }
    }

    private string lineName;
    [Required]
    [MultipleLine]
    [Display(ShortName = "BT-153",
    Name = "Bezeichnung")]
    [Description("Geben Sie hier die Bezeichnung des in Rechnung gestellten Artikels ein.")]
    public string LineName
    {
        get => this.lineName;
        set
        {
            this.lineName = value;
            this.OnPropertyChanged("LineName");
            this.ChangedLine();
        }
    }

    private string lineComment;
    [MultipleLine]
    [Display(ShortName = "BT-154",
    Name = "Detailbeschreibung")]
    [Description("Geben Sie hier eine detaillierte Beschreibung des in Rechnung gestellten Artikels ein.")]
    public string LineComment
    { get => this.lineComment; 
        set { 
            this.lineComment = value; 
            this.OnPropertyChanged("LineComment"); 
            this.ChangedLine();
        } 
    }

    private string lineBuchungsreferenz;

    [MultipleLine]
    [Display(ShortName = "BT-133",
    Name = "Buchungsreferenz")]
    [Description("Ein Textwert, der angibt, an welcher Stelle die betreffenden Daten in den Finanzkonten des Käufers zu verbuchen sind.")]
    public string LineBuchungsreferenz
    {
        get => this.lineBuchungsreferenz;
        set
        {
            this.lineBuchungsreferenz = value;
            this.OnPropertyChanged("LineBuchungsreferenz");
            this.ChangedLine();
        }
    }
    #endregion

    #region charge
    /// <summary>
    /// Choosing or clearing the charge table changes whether the RequiredWhen("ChargeTable") rules
    /// apply, so every property carrying one, plus ChargeOrderBy and ChargeSorting, is raised
    /// before ChangedInvoice runs. ChargeFK, ChargeOrderBy and ChargeSorting are not in
    /// ChangedCharge, so this setter is where they are refreshed when the table changes. The
    /// backing chargeTable starts as "" rather than null.
    /// </summary>
    [Display(Name = "Tabelle")]
    [MultipleInvoice]
    [Description("Wählen Sie hier Ihre Tabelle für Zu- und Abschläge auf Rechnungsebene")]
    public string ChargeTable
    {
        get => this.chargeTable;
        set
        {
            this.chargeTable = value;
            this.OnPropertyChanged("ChargeTable");
            this.OnPropertyChanged("ChargeOrderBy");
            this.OnPropertyChanged("ChargeSorting");
            this.OnPropertyChanged("ChargeFK");
            this.OnPropertyChanged("ChargeTaxPercent");
            this.OnPropertyChanged("ChargeAmount");
            this.OnPropertyChanged("ChargeReason");
            this.OnPropertyChanged("ChargeRC");
            this.ChangedInvoice();
        }
    }

    private string chargeFK;
    /// <summary>
    /// ChargeFK raises only its own name; changes to ChargeTable reach its error through the
    /// ChargeTable setter.
    /// </summary>
    [RequiredWhen("ChargeTable")]
    [Display(Name = "Verknüpfung")]
    [Description("Wählen Sie hier die Beziehung zur Tabelle für Zu- und Abschläge.")]
    public string ChargeFK
    {
        get => this.chargeFK;
        set
        {
            this.chargeFK = value;
            this.OnPropertyChanged("ChargeFK");
        }
    }

    private string chargeIsDiscount;

    /// <summary>
    /// Charge-level fields call ChangedCharge, which re-raises the seven charge names.
    /// </summary>
    [MultipleCharge]
    [Display(Name = "Abschlag")]
    [Description("Wählen Sie hier, ob es sich um einen Abschlag handelt, andernfalls ist es ein Zuschlag.")]
    public string ChargeIsDiscount 
    { 
        get => chargeIsDiscount; 
        set { 
            chargeIsDiscount = value;
            this.OnPropertyChanged("ChargeIsDiscount");
            this.ChangedCharge();
        }
    }


    private string chargeAmount;
    /// <summary>
    /// RequiredWhen("ChargeTable") makes this field's error depend on ChargeTable, whose setter
    /// raises ChargeAmount.
    /// </summary>
    [MultipleCharge]
    [RequiredWhen("ChargeTable")]
    [Display(ShortName = "BT-92, BT-99",
    Name = "Betrag")]
    [Description(" Geben Sie hier den Betrag (ohne Umsatzsteuer) ein, der u. a. des Prozentsatzes dem Gesamtrechnungsbetrag als Zu- oder Abschlag hinzugefügt wird.")]
    public string ChargeAmount
    {
        get => this.chargeAmount;
        set { 
            this.chargeAmount = value;
            this.OnPropertyChanged("ChargeAmount");
            this.ChangedCharge();
        }
    }

    private string chargeTaxPercent;

    /// <summary>
    /// RequiredWhen names two properties, ChargeTable and LineTaxPercent; both setters raise
    /// ChargeTaxPercent, so a change to either re-reads this error.
    /// </summary>
    [MultipleCharge]
    [RequiredWhen("ChargeTable", "LineTaxPercent")]
    [Display(ShortName = "BT-96, BT-103",
    Name = "USt in Prozent")]
    [Description("Wählen Sie den Umsatzsteuersatz in Prozent aus, der für den in Rechnung gestellten Artikel gilt.")]
    public string ChargeTaxPercent
    {
        get => this.chargeTaxPercent; 
        set { 
            this.chargeTaxPercent = value; 
            this.OnPropertyChanged("ChargeTaxPercent"); 
            this.ChangedCharge();
        }
    }

    //Zu- oder Abschlagsprozentsatz auf Rechnungsebene (Charge percentage)
    //Prozentsatz
    //Ein Prozentsatz, der vom Zu- oder Abschlag angewendet wird.
    //0..1
    
    private string chargePercentage { get; set; } = "";
    /// <summary>
    /// The backing chargePercentage starts as "" rather than null. ChargeBasisAmount carries
    /// RequiredNotNull("ChargePercentage"), so this setter raises ChargeBasisAmount again after
    /// ChangedCharge.
    /// </summary>
    [MultipleCharge]
    [Display(ShortName = "BT-94, BT-101",
    Name = "Prozentsatz")]
    [Description("Geben Sie hier den prozentualen Zu- oder Abschlag ein.")]
    public string ChargePercentage
    {
        get => chargePercentage;
        set
        {
            chargePercentage = value;
            this.OnPropertyChanged("ChargePercentage");
            this.ChangedCharge();
            this.OnPropertyChanged("ChargeBasisAmount");
        }
    }

    private string chargeBasisAmount;
    /// <summary>
    /// Error depends on ChargePercentage through RequiredNotNull; it is refreshed by ChangedCharge
    /// and by the ChargePercentage setter.
    /// </summary>
    [MultipleCharge]
    [RequiredNotNull("ChargePercentage")]
    [Display(ShortName = "BT-93, BT-100",
    Name = "Grundbetrag")]
    [Description("Geben Sie hier den Grundbetrag ein, der unter Anwendung des Prozentsatzes des Zu- oder Abschlag den Betrag ergibt.")]
    public string ChargeBasisAmount
    {
        get => this.chargeBasisAmount; 
        set { 
            this.chargeBasisAmount = value;
            this.OnPropertyChanged("ChargeBasisAmount");
            this.ChangedCharge();
        } 
    }

    //Grund (Document level allowance reason)
    //Text
    //Der Nachlassgrund, durch den er ausgelöst wird.
    //1

    private string chargeReason;

    /// <summary>
    /// ChargeReason is required only in relation to ChargeTable; the ChargeTable setter raises it
    /// explicitly.
    /// </summary>
    [MultipleCharge]
    [RequiredWhen("ChargeTable")]
    [Display(ShortName = "BT-97, BT-104",
    Name = "Grund")]
    [Description("Geben Sie hier den Grund für den Zu- oder Abschlag ein.")]
    public string ChargeReason
    {
        get => this.chargeReason; 
        set { 
            this.chargeReason = value; 
            this.OnPropertyChanged("ChargeReason"); 
            this.ChangedCharge();
        }
    }

    private string chargeRC;
    /// <summary>
    /// RequiredWhen names ChargeTable and LineRC; the ChargeTable setter, the LineRC setter and
    /// ChangedCharge all raise ChargeRC.
    /// </summary>
    [MultipleCharge]
    [RequiredWhen("ChargeTable", "LineRC")]
    [Display(ShortName = "BT-??",
    Name = "Reverse-Charge")]
    [Description("Geben Sie an, ob es sich um eine Reverse-Charge (Umkehr der Steuerschuldnerschaft) handelt.")]
    public string ChargeRC
    {
        get => chargeRC;
        set
        {
            chargeRC = value;
            this.OnPropertyChanged("ChargeRC");
            this.ChangedCharge();
        }
    }

    #endregion

    #region payment
    //Zahlung (Payment instructions)
    //Angaben zur Zahlung.
    //0..1

    private string paymentMeans = "SEPACreditTransfer";
    /// <summary>
    /// Defaults to "SEPACreditTransfer". MandateReference, CreditorIdentifier and IBAN2 carry
    /// RequiredIf("PaymentMeans", "SEPADirectDebit"), so the setter raises those three names;
    /// switching to or from that value re-reads their errors. It does not call ChangedPayment.
    /// </summary>
    [Required]
    [Display(ShortName = "BT-81",
    Name = "Zahlungsart")]
    [Description("Wählen Sie hier die Zahlungsart. \r\n \r\nBitte beachten Sie, dass die cobra E-Rechnung Erweiterung keine SEPA-Lastschriftmandate ausführt. Die Erweiterung dient ausschließlich der elektronischen Rechnungsstellung und beinhaltet keine Funktionalität für das Einziehen von Zahlungen.")]
    //Zahlungsart (Payment means type code)
    //Code
    //Die Art und Weise, in der eine Zahlung erfolgen soll.
    //1
    //Siehe Abschnitt 2.16.
    public string PaymentMeans
    {
        get => this.paymentMeans;
        set
        {
            this.paymentMeans = value;
            this.OnPropertyChanged("PaymentMeans");
            this.OnPropertyChanged("MandateReference");
            this.OnPropertyChanged("CreditorIdentifier");
            this.OnPropertyChanged("IBAN2");
        }
    }

    private string _Currency = "EUR";
    /// <summary>
    /// Currency defaults to "EUR"; like AccountHolder, IBAN and BIC it calls ChangedPayment, which
    /// re-raises those four names.
    /// </summary>
    [Required]
    [Display(ShortName = "BT-5",
    Name = "Währung")]
    [Description("Wählen Sie die Währung aus, in der alle Rechnungsbeträge angegeben werden. \r\nISO 4217")]
    public string Currency
    {
        get { return _Currency; }
        set
        {
            _Currency = value;
            this.OnPropertyChanged("Currency");
            this.ChangedPayment();
        }
    }

    private string accountHolder;
    [Required]
    [Display(ShortName = "BT-85",
    Name = "Kontoinhaber")]
    [Description("Geben Sie hier den Namen des bei einem Zahlungsdienstleister geführten Zahlungskontos an, auf das die Zahlung erfolgen sollte.")]
    public string AccountHolder
    {
        get => this.accountHolder;
        set {
            accountHolder = value;
            this.OnPropertyChanged("AccountHolder");
            this.ChangedPayment();
        }
    }

    private string iBAN;
    /// <summary>
    /// StringLength allows 15 to 31 characters: a 22-character value passes, a 14-character one
    /// fails. StringLength treats null as valid, so a missing IBAN is reported by Required.
    /// </summary>
    [Required]
    [Display(ShortName = "BT-84",
    Name = "IBAN")]
    [StringLength(31, MinimumLength = 15, ErrorMessage = "Das Feld \"{0}\" muss zwischen 15 und 31 Zeichen lang sein.")]
    [Description("Geben Sie hier die IBAN des Zahlungsempfängers ein.")]
    public string IBAN
    {
        get => this.iBAN; 
        set { 
            iBAN = value;
            this.OnPropertyChanged("IBAN");
            this.ChangedPayment();
        }
    }


    private string _bic;
    /// <summary>
    /// BIC must have 8 to 11 characters, so 8, 10 and 11 characters pass and 7 or 12 fail; null
    /// again falls to Required.
    /// </summary>
    [Required]
    [Display(ShortName = "BT-86",
    Name = "BIC")]
    [StringLength(11, MinimumLength = 8, ErrorMessage = "Das Feld \"{0}\" muss zwischen 8 und 11 Zeichen lang sein.")]
    [Description("Geben Sie hier die BIC des Geldinstituts ein, falls die IBAN nicht ausreicht.")]
    public string BIC
    {
        get => this._bic; 
        set {
            this._bic = value; 
            this.OnPropertyChanged("BIC");
            this.ChangedPayment();
        }

    }

    private string mandateReference;

    /// <summary>
    /// Although in the payment region, MandateReference, CreditorIdentifier and IBAN2 carry
    /// MultipleBuyer and call ChangedBuyer, which lists all three; PaymentMeans raises them
    /// separately for their RequiredIf rules.
    /// </summary>
    [RequiredIf("PaymentMeans", "SEPADirectDebit")]
    [MultipleBuyer]
    [Display(ShortName = "BT-89",
    Name = "Mandatsreferenz")]
    [Description("Geben Sie hier die Mandatsreferenznummer ein, die dem Käufer vom Verkäufer zugeteilt wird.")]
    public string MandateReference
    {
        get => this.mandateReference; 
        set
        {
            this.mandateReference = value; 
            this.OnPropertyChanged("MandateReference");
            this.ChangedBuyer();
        }
    }

    private string creditorIdentifier;

    [RequiredIf("PaymentMeans", "SEPADirectDebit")]
    [MultipleBuyer]
    [Display(ShortName = "BT-90",
    Name = "Gläubiger-ID")]
    [Description("Geben Sie hier die Gläubiger-Identifikationsnummer ein, die dem Verkäufer von der Deutschen Bundesbank zugeteilt wird.")]
    public string CreditorIdentifier
    {
        get => this.creditorIdentifier; 
        set { 
            this.creditorIdentifier = value; 
            this.OnPropertyChanged("CreditorIdentifier"); 
            this.ChangedBuyer();
        }
    }

    private string iBAN2;

    [RequiredIf("PaymentMeans", "SEPADirectDebit")]
    [MultipleBuyer]
    [Display(ShortName = "BT-91",
    Name = "Schuldner-IBAN")]
    [Description("Geben Sie die IBAN des zu belastenden Kontos ein.")]
    public string IBAN2
    {
        get => this.iBAN2; 
        set { 
            this.iBAN2 = value; 
            this.OnPropertyChanged("IBAN2");
            this.ChangedBuyer();
        }
    }



    private string paymentReference;

    /// <summary>
    /// PaymentReference is in the invoice group: it calls ChangedInvoice and is listed there.
    /// </summary>
    [MultipleInvoice]
    [Display(ShortName = "BT-83",
    Name = "Verwendungszweck")]
    [Description("Geben Sie hier den Verwendungszweck ein, der vom Käufer bei der Zahlung angegeben werden soll.")]
    public string PaymentReference
    {
        get => this.paymentReference;
        set {
            this.paymentReference = value;
            this.OnPropertyChanged("PaymentReference");
            this.ChangedInvoice();
        }
    }
    #endregion

    private string paymentTerms;

    /// <summary>
    /// PaymentTerms and PrepaidAmount sit outside any region but are invoice-level: both call
    /// ChangedInvoice and are listed in it.
    /// </summary>
    [MultipleInvoice]
    [Display(ShortName = "BT-20",
    Name = "Zahlungsbedingungen")]
    [Description("Geben Sie hier die Zahlungskonditionen ein.")]
    public string PaymentTerms
    {
        get => this.paymentTerms;
        set { 
            this.paymentTerms = value; 
            this.OnPropertyChanged("PaymentTerms");
            this.ChangedInvoice();
        }
    }

    private string prepaidAmount;

    [MultipleInvoice]
    [Display(ShortName = "BT-113",
    Name = "Vorauszahlung")]
    [Description("Geben Sie hier die Summe der bereits gezahlten Beträge ein.")]
    public string PrepaidAmount
    {
        get => this.prepaidAmount;
        set { 
            this.prepaidAmount = value; 
            this.OnPropertyChanged("PrepaidAmount");
            this.ChangedInvoice();
        }
    }

    #region Filter
    /// <summary>
    /// CategoryCodes is the only setter that compares before notifying: assigning the same string
    /// again raises nothing, while every other notifying setter raises even for an unchanged value.
    /// </summary>
    private string _categoryCodes;
    public string CategoryCodes
    { 
        get { return _categoryCodes; }
        set
        {
            if (_categoryCodes != value)
            {
                _categoryCodes = value;
                this.OnPropertyChanged("CategoryCodes");
            }
        }
    }

    /// <summary>
    /// Filter raises only its own name; no attribute or helper refers to it.
    /// </summary>
    private string filter;
    public string Filter
    {
        get { return filter; }
        set
        {
            filter = value;
            this.OnPropertyChanged("Filter");
        }
    }
    #endregion

    /// <summary>
    /// Notes, ContactFields and the Pbd auto-properties below raise no PropertyChanged; PbdType is
    /// the only one of that set that notifies.
    /// </summary>
    [Display(Name = "Bemerkung")]
    public string Notes { get; set; }
    public string ContactFields { get; set; }

    [Display(Name = "Grund")]
    [Description("Sie können hier einen Fixen Wert für die Datenweitergabe hinterlegen. Wird das Feld nicht ausgefüllt, wird vor jeder Generierung der Grund abgefragt.")]
    public string PbdExportReason { get; set; }


    [Display(Name = "Empfänger")]
    [Description("Sie können hier einen Fixen Wert für die Datenweitergabe hinterlegen. Wird das Feld nicht ausgefüllt, wird vor jeder Generierung der Grund abgefragt.")]
    public string PbdExportTarget { get; set; }

    [Display(Name = "Land")]
    [Description("Sie können hier einen Fixen Wert für die Datenweitergabe hinterlegen. Wird das Feld nicht ausgefüllt, wird vor jeder Generierung der Grund abgefragt.")]
    public string PbdCountry { get; set; }
    /// <summary>
    /// Backing store for PbdType, declared as a private auto-property instead of a field.
    /// </summary>
    private string pbdType { get; set; }
    public string PbdType 
    {
        get { return this.pbdType; }
        set { this.pbdType = value; this.OnPropertyChanged("PbdType"); }
    }

    /// <summary>
    /// CopyRule defaults to "Replace" and raises its name through nameof, so a rename of the
    /// property keeps the notification in step.
    /// </summary>
    public string CopyRule
    {
        get { return this._CopyRule; }
        set { this._CopyRule = value; this.OnPropertyChanged(nameof(CopyRule)); }
    }
    private string _CopyRule = "Replace";


    /// <summary>
    /// LineOrderBy and LineSorting default to "ID" and "ASC"; as auto-properties they raise no
    /// notification of their own.
    /// </summary>
    [Required]
    [Display(Name = "Sortierung")]
    [Description("Wählen Sie hier ein Feld für die Sortierung aus.")]
    public string LineOrderBy { get; set; } = "ID";



    [Required]
    public string LineSorting { get; set; } = "ASC";

    /// <summary>
    /// Backing store for ChargeTable; its "" default, not null, is what the ChargeTable getter
    /// returns before any assignment.
    /// </summary>
    private string chargeTable { get; set; } = "";


    /// <summary>
    /// ChargeOrderBy and ChargeSorting cannot notify for themselves, so their
    /// RequiredWhen("ChargeTable") errors are refreshed only when the ChargeTable setter raises
    /// their names.
    /// </summary>
    [RequiredWhen("ChargeTable")]
    [Display(Name = "Sortierung")]
    [Description("Wählen Sie hier ein Feld für die Sortierung aus.")]
    public string ChargeOrderBy { get; set; } = "ID";


    [RequiredWhen("ChargeTable")]
    public string ChargeSorting { get; set; } = "ASC";




    #region INotifyPropertyChanged Members
    public event PropertyChangedEventHandler PropertyChanged;
    /// <summary>
    /// CallerMemberName fills in the caller's name only when no argument is passed; every call in
    /// this class passes a name explicitly, which the helpers need because their own method name
    /// would be wrong. The ?. reads the delegate once, so no event is raised when there are no
    /// subscribers.
    /// </summary>
    protected void OnPropertyChanged([CallerMemberName] string name = null)
    {
        this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }
    #endregion

    #region IDataErrorInfo Members
    /// <summary>
    /// Returns null, so there is never an object-level error; all validation is reported per
    /// property through the indexer.
    /// </summary>
    public string Error { get { return null; } }
    /// <summary>
    /// Computes the error text for the named property from its validation attributes each time it
    /// is asked; nothing is cached in this class, which is why the extra PropertyChanged calls are
    /// needed to make a view ask again.
    /// </summary>
    public string this[string columnName] { get { return IDataErrorInfoHelper.GetErrorText(this, columnName); } }
    #endregion

    /// <summary>
    /// MemberwiseClone makes a shallow copy: every field, including the backing fields and the
    /// PropertyChanged delegate, is copied as is, so the copy starts with the same subscribers.
    /// Only ID and OptimisticLockField are reset to 0; audit fields such as DATECREATE and
    /// CREATEDBY are kept.
    /// </summary>
    public XRechnung_Setting Clone()
    {
        XRechnung_Setting copy = (XRechnung_Setting)this.MemberwiseClone();
        copy.OptimisticLockField = 0;
        copy.ID = 0;
        return copy;
    }

    /// <summary>
    /// Re-raises the four payment names; called by Currency, AccountHolder, IBAN and BIC, not by
    /// PaymentMeans or the debit fields.
    /// </summary>
    private void ChangedPayment()
    {
        this.OnPropertyChanged("Currency");
        this.OnPropertyChanged("IBAN");
        this.OnPropertyChanged("BIC");
        this.OnPropertyChanged("AccountHolder");
    }
    /// <summary>
    /// Re-raises 27 invoice-level names, including the three table names and the reference and
    /// attachment pairs, so any invoice-level edit re-reads all their errors; it only raises
    /// events, so setters that call it, including the table setters, cannot loop.
    /// </summary>
    private void ChangedInvoice()
    {
        this.OnPropertyChanged("InvoiceNo");
        this.OnPropertyChanged("InvoiceDate");
        this.OnPropertyChanged("DueDate");
        this.OnPropertyChanged("DeliveryDate");
        this.OnPropertyChanged("Start");
        this.OnPropertyChanged("End");
        this.OnPropertyChanged("SpecifiedProcuringProject");
        this.OnPropertyChanged("ContractReferencedDocument");
        this.OnPropertyChanged("OrderNo");
        this.OnPropertyChanged("PaymentReference");
        this.OnPropertyChanged("PaymentTerms");
        this.OnPropertyChanged("PrepaidAmount");
        this.OnPropertyChanged("E_Mail");
        this.OnPropertyChanged("DocRef");
        this.OnPropertyChanged("DocDate");
        this.OnPropertyChanged("Template1");
        this.OnPropertyChanged("Template2");
        this.OnPropertyChanged("Buyer");
        this.OnPropertyChanged("Ansprechpartner2");
        this.OnPropertyChanged("Invoicee");
        this.OnPropertyChanged("InvoiceTable");
        this.OnPropertyChanged("LineTable");
        this.OnPropertyChanged("ChargeTable");
        this.OnPropertyChanged("IssuerAssignedID");
        this.OnPropertyChanged("FormattedIssueDateTime");
        this.OnPropertyChanged("Attachment");
        this.OnPropertyChanged("AttachmentDescription");
    }
    /// <summary>
    /// Re-raises thirteen names: the buyer address and identity fields plus the three direct-debit
    /// fields; Debitorennummer2 and Handelsregisternummer2 are not among them.
    /// </summary>
    private void ChangedBuyer()
    {
        this.OnPropertyChanged("Name2");
        this.OnPropertyChanged("Straße2");
        this.OnPropertyChanged("PLZ2");
        this.OnPropertyChanged("Ort2");
        this.OnPropertyChanged("Land2");
        this.OnPropertyChanged("E_Mail2");
        this.OnPropertyChanged("Telefonnummer2");
        this.OnPropertyChanged("UstIdNr2");
        this.OnPropertyChanged("Leitweg_ID");
        this.OnPropertyChanged("XRechnung");
        this.OnPropertyChanged("CreditorIdentifier");
        this.OnPropertyChanged("MandateReference");
        this.OnPropertyChanged("IBAN2");
    }
    /// <summary>
    /// Re-raises the eleven line names; LineFK, LineTable, ChargeTaxPercent, UstIdNr2 and ChargeRC
    /// are not listed, so setters that affect them raise them separately.
    /// </summary>
    private void ChangedLine()
    {
        this.OnPropertyChanged("LineQuantity");
        this.OnPropertyChanged("LineName");
        this.OnPropertyChanged("LineUnitPrice");
        this.OnPropertyChanged("LineItemNo");
        this.OnPropertyChanged("LineComment");
        this.OnPropertyChanged("LineBuchungsreferenz");
        this.OnPropertyChanged("LineTaxPercent");
        this.OnPropertyChanged("LineRC");
        this.OnPropertyChanged("LineChargePercentage");
        this.OnPropertyChanged("LineChargeAmount");
        this.OnPropertyChanged("LineChargeReason");
    }
    /// <summary>
    /// Re-raises the seven charge names; ChargeTable, ChargeFK, ChargeOrderBy and ChargeSorting are
    /// outside this list and are handled by the ChargeTable setter.
    /// </summary>
    private void ChangedCharge()
    {
        this.OnPropertyChanged("ChargeAmount");
        this.OnPropertyChanged("ChargePercentage");
        this.OnPropertyChanged("ChargeBasisAmount");
        this.OnPropertyChanged("ChargeTaxPercent");
        this.OnPropertyChanged("ChargeReason");
        this.OnPropertyChanged("ChargeIsDiscount");
        this.OnPropertyChanged("ChargeRC");
    }

    /// <summary>
    /// IssuerAssignedID and FormattedIssueDateTime each carry RequiredWhen naming the other,
    /// pairing them; both are in the ChangedInvoice list, so editing either re-reads the other's
    /// error.
    /// </summary>
    [MultipleInvoice]
    [Display(ShortName = "BT-25",
    Name = "Ref. auf vorh. Rechnung")]
    [Description("Wählen Sie hier die Identifikation einer Rechnung, die vom Verkäufer zuvor gesendet wurde.")]
    [RequiredWhen("FormattedIssueDateTime")]
    public string IssuerAssignedID
    {
        get { return _IssuerAssignedID; }
        set
        {
            _IssuerAssignedID = value;
            this.OnPropertyChanged("IssuerAssignedID");
            this.ChangedInvoice();
        }
    }
    private string _IssuerAssignedID;

    /// <summary>
    /// Mirror of IssuerAssignedID: stores the value, raises its name, then ChangedInvoice.
    /// </summary>
    [MultipleInvoice]
    [Display(ShortName = "BT-26",
    Name = "Datum vorh. Rechnung")]
    [Description("Wählen Sie hier das Datum, zu dem die vorausgegantene Rechung ausgestellt wurde.")]
    [RequiredWhen("IssuerAssignedID")]
    public string FormattedIssueDateTime
    {
        get { return _FormattedIssueDateTime; }
        set { 
            _FormattedIssueDateTime = value;
            this.OnPropertyChanged("FormattedIssueDateTime");
            this.ChangedInvoice();
        }
    }
    private string _FormattedIssueDateTime;

    /// <summary>
    /// RequiredWhen("AttachmentDescription") makes this field's error depend on the description; no
    /// rule on AttachmentDescription names Attachment, but both appear in ChangedInvoice.
    /// </summary>
    [MultipleInvoice]
    [Display(ShortName = "BT-125-1",
       Name = "Anhangsdokument")]
    [Description("Wählen Sie hier ein cobra-Dokumentenfeld als Anhangsdokument auf Rechnungsebene.\r\nErlaubt sind: *.pdf, *.png, *.jpeg, *.csv, *.ods, *.xlsx\r\nMax. 10 MB")]
    [RequiredWhen("AttachmentDescription")]
    public string Attachment
    {
        get { return this._Attachment; }
        set {
            this._Attachment = value;
            this.OnPropertyChanged("Attachment");
            this.ChangedInvoice();
        }
    }
    private string _Attachment;

    /// <summary>
    /// AttachmentDescription has no validation rule of its own; editing it re-reads the Attachment
    /// error through ChangedInvoice.
    /// </summary>
    [MultipleInvoice]
    [Display(ShortName = "BT-X-27",
   Name = "Anhangbeschreibung")]
    [Description("Geben Sie hier bitte eine Beschreibung für den Anhang ein.")]
    public string AttachmentDescription
    {
        get { return this._AttachmentDescription; }
        set {
            this._AttachmentDescription = value;
            this.OnPropertyChanged("AttachmentDescription");
            this.ChangedInvoice();
        }
    }
    private string _AttachmentDescription;
}
