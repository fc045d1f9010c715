// Stand-in for the code lists of s2industries.ZUGFeRD (invoice library, not served by NuGet); not the real library: the enums the add-on names, values from the public code lists.
namespace s2industries.ZUGFeRD
{
    /// <summary>Version of the format; the value divided by 100 gives the version text (230 = 2.3).</summary>
    public enum ZUGFeRDVersion
    {
        Version23 = 230
    }

    /// <summary>Profile; each one has its guideline ID in the written XML.</summary>
    public enum Profile
    {
        Comfort
    }

    /// <summary>ISO 4217, numeric code as value.</summary>
    public enum CurrencyCodes
    {
        CHF = 756,
        CZK = 203,
        DKK = 208,
        EUR = 978,
        GBP = 826,
        HUF = 348,
        JPY = 392,
        NOK = 578,
        PLN = 985,
        SEK = 752,
        USD = 840
    }

    /// <summary>ISO 3166-1, alpha-2 as name, numeric code as value.</summary>
    public enum CountryCodes
    {
        AT = 40,
        BE = 56,
        CH = 756,
        CZ = 203,
        DE = 276,
        DK = 208,
        ES = 724,
        FI = 246,
        FR = 250,
        GB = 826,
        HU = 348,
        IE = 372,
        IT = 380,
        LI = 438,
        LU = 442,
        NL = 528,
        NO = 578,
        PL = 616,
        PT = 620,
        SE = 752,
        US = 840
    }

    /// <summary>UN/ECE Recommendation 20 unit codes.</summary>
    public enum QuantityCodes
    {
        C62, // Stück (Einheit)
        H87, // Stück
        SET, // Satz
        HUR, // Stunde
        MIN, // Minute
        DAY, // Tag
        WEE, // Woche
        MON, // Monat
        ANN, // Jahr
        KGM, // Kilogramm
        MTR, // Meter
        MTK, // Quadratmeter
        LTR, // Liter
        KMT, // Kilometer
        LS   // Pauschale
    }

    /// <summary>UNTDID 5153 duty/tax/fee type.</summary>
    public enum TaxTypes
    {
        VAT
    }

    /// <summary>UNTDID 5305 duty/tax/fee category.</summary>
    public enum TaxCategoryCodes
    {
        S,  // Normalsatz
        Z,  // Nullsatz
        E,  // steuerbefreit
        AE, // Reverse Charge
        K,  // innergemeinschaftliche Lieferung
        G,  // Ausfuhr
        O,  // nicht steuerbar
        L,  // IGIC (Kanaren)
        M   // IPSI (Ceuta, Melilla)
    }

    /// <summary>UNTDID 4461 payment means, code as value.</summary>
    public enum PaymentMeansTypeCodes
    {
        NotDefined = 1,
        InCash = 10,
        Cheque = 20,
        CreditTransfer = 30,
        PaymentToBankAccount = 42,
        BankCard = 48,
        DirectDebit = 49,
        SEPACreditTransfer = 58,
        SEPADirectDebit = 59
    }

    /// <summary>UNTDID 4451 text subject.</summary>
    public enum SubjectCodes
    {
        AAB, // Zahlungs- und Steuerhinweise (z. B. Reverse Charge)
        AAI, // allgemeine Information
        AAK, // Preiskonditionen (Rabatt, Bonus)
        PMT, // Zahlungsinformation
        REG, // regulatorische Information
        SUR  // Anmerkung des Verkäufers
    }

    /// <summary>Content code of a note.</summary>
    public enum ContentCodes
    {
        REG
    }

    /// <summary>Scheme of a tax registration: FC = Steuernummer, VA = USt-IdNr.</summary>
    public enum TaxRegistrationSchemeID
    {
        Unknown,
        FC,
        VA
    }

    /// <summary>UNTDID 1001 document type of an additional referenced document.</summary>
    public enum AdditionalReferencedDocumentTypeCode
    {
        ReferenceDocument = 916
    }

    /// <summary>ISO 6523 ICD of a global identifier, code as value.</summary>
    public enum GlobalIDSchemeIdentifiers
    {
        DUNS = 60,
        GLN = 88,
        ODETTE = 177,
        LeitwegID = 204
    }
}
