/*
 * Renders an electronic invoice as a PDF/A-3 with the invoice XML embedded and links it to the
 * invoice record in the document management system, or links the XML file alone when only XML is
 * wanted. The constructor does all the work: it loads the main template, collects placeholders
 * from the body and from every header and footer, and merges in one filled table from the second
 * template per trade line item and per allowance or charge. It then replaces the remaining
 * placeholders, saves the PDF and a .docx copy to a temp folder, and calls AttachPdfToCobra.
 * Placeholder values come from defaults built from the settings and the InvoiceDescriptor, from
 * fields of the DynamicClass record resolved by PlaceholderConverter, and from the related line or
 * charge records. AttachPdfToCobra writes the document reference, date, email and invoicee back to
 * the record, commits, and can add contact entries for the buyer and for a different invoicee.
 */
using Cobra.Common;
using Cobra.Common.Database;
using Cobra.Common.Database.Data;
using Cobra.Common.Database.Interfaces;
using Cobra.Common.Database.Schema;
using Cobra.Common.DocumentManagement.Interfaces;
using Cobra.Common.UnitOfWorkManagement;
using EvroTra.XRechnung.Common.Handler;
using EvroTra.XRechnung.Common.Model;
using DevExpress.Office;
using DevExpress.Pdf;
using DevExpress.Xpo;
using DevExpress.Xpo.DB;
using DevExpress.XtraPrinting;
using DevExpress.XtraRichEdit;
using DevExpress.XtraRichEdit.API.Native;
using QRCoder;
using s2industries.ZUGFeRD;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Contact = Cobra.Common.Database.Data.Contact;

namespace EvroTra.XRechnung.Common.Services;

public class DocumentService
{
	private readonly XRechnung_Setting setting;

	/// <summary>
	/// The invoice record. It is read for placeholder values and for the line and charge
	/// collections, and AttachPdfToCobra updates and commits it.
	/// </summary>
	private readonly DynamicClass data;

	/// <summary>
	/// The invoice descriptor. It supplies the totals, taxes, trade line items, allowances, payment
	/// reference and buyer contact used in the document.
	/// </summary>
	private readonly InvoiceDescriptor desc;

	/// <summary>
	/// Folder under the system temp path that receives the PDF and the .docx copy. Nothing in this
	/// class creates it.
	/// </summary>
	private readonly string path = Path.Combine(Path.GetTempPath(), "E-Rechnung");

	private readonly string SystemPath = CobraMain.SystemPath;

	/// <summary>
	/// Set to "XRechnung" when only the XML is linked and to "ZUGFeRD" after the PDF is saved. It
	/// stays null when saving fails.
	/// </summary>
	public string Type;

	public DocumentService(string xmlFile, XRechnung_Setting setting, DynamicClass data, InvoiceDescriptor desc, bool xmlOnly)
	{
		this.setting = setting;
		this.data = data;
		this.desc = desc;
		// In XML-only mode the XML file itself is passed to the document management system, and no
		// template is loaded.
		if (xmlOnly)
		{
			Type = "XRechnung";
			AttachPdfToCobra(xmlFile, Type);
			return;
		}
		// The PDF takes the XML file's base name, so "inv_7.xml" becomes "inv_7.pdf" in the
		// E-Rechnung temp folder.
		string output = Path.Combine(path, Path.GetFileNameWithoutExtension(xmlFile) + ".pdf");
		using RichEditDocumentServer richEditDocumentServer = new RichEditDocumentServer();
		richEditDocumentServer.Document.LoadDocument(setting.Template1);
		List<Placeholder> placeholders = new List<Placeholder>();
		TemplateHandler.AddDefault(placeholders, setting, desc);
		// Each regex match in the body becomes its own placeholder, so a text that appears twice
		// is added twice. Replacing it a second time finds nothing more.
		DocumentRange[] array = richEditDocumentServer.Document.FindAll(Helper.Regex);
		foreach (DocumentRange range in array)
		{
			string placeholderText = richEditDocumentServer.Document.GetText(range);
			Placeholder placeholder = PlaceholderConverter.GetPlaceholder(placeholderText, data, setting.InvoiceTable, setting.Buyer, setting.LineTable);
			placeholders.Add(placeholder);
		}
		foreach (Section section in richEditDocumentServer.Document.Sections)
		{
			// Every header type is opened for every section, including types the section does not
			// use. Each BeginUpdateHeader is closed by EndUpdateHeader before the next type is
			// opened.
			foreach (HeaderFooterType headerFooterType in Enum.GetValues(typeof(HeaderFooterType)))
			{
				SubDocument subDocument = section.BeginUpdateHeader(headerFooterType);
				DocumentRange[] array2 = subDocument.FindAll(Helper.Regex);
				foreach (DocumentRange range in array2)
				{
					string placeholderText = subDocument.GetText(range);
					Placeholder placeholder = PlaceholderConverter.GetPlaceholder(placeholderText, data, setting.InvoiceTable, setting.Buyer, setting.LineTable);
					placeholders.Add(placeholder);
				}
				section.EndUpdateHeader(subDocument);
			}
			foreach (HeaderFooterType headerFooterType in Enum.GetValues(typeof(HeaderFooterType)))
			{
				SubDocument subDocument = section.BeginUpdateFooter(headerFooterType);
				DocumentRange[] array2 = subDocument.FindAll(Helper.Regex);
				foreach (DocumentRange range in array2)
				{
					string placeholderText = subDocument.GetText(range);
					Placeholder placeholder = PlaceholderConverter.GetPlaceholder(placeholderText, data, setting.InvoiceTable, setting.Buyer, setting.LineTable);
					placeholders.Add(placeholder);
				}
				section.EndUpdateFooter(subDocument);
			}
		}
		// Lines and charges are merged before ReplaceMain, so their tables are already in place.
		// Any main placeholder text they bring in is then replaced along with the rest of the
		// document.
		MergePositionDocument(richEditDocumentServer);
		MergeChargeDocument(richEditDocumentServer);
		ReplaceMain(richEditDocumentServer.Document, placeholders);
		// A PDF that could not be written completely is neither stored nor linked; Type stays empty.
		if (!Save(richEditDocumentServer, output, xmlFile, desc.GetAdditionalReferencedDocuments()))
		{
			return;
		}
		Type = "ZUGFeRD";
		AttachPdfToCobra(output, Type);
	}

	/// <summary>
	/// Replaces every occurrence of textToFind with the given bitmap inline. If value is not a
	/// Bitmap, the occurrence is only deleted. An optional size after '#' in the field sets height,
	/// then width, in centimetres.
	/// </summary>
	private void AddImage(Document document, string textToFind, string field, object value)
	{
		DocumentRange[] ranges = document.FindAll(textToFind, SearchOptions.None);
		string[] fieldParts = field.Split('#');
		foreach (DocumentRange documentRange in ranges)
		{
			// The unit is switched to centimetres before the shape is sized, so the parsed numbers
			// are read as centimetres.
			document.Unit = DocumentUnit.Centimeter;
			document.Delete(documentRange);
			if (!(value is Bitmap image))
			{
				continue;
			}
			Shape shape = document.Shapes.InsertPicture(documentRange.Start, image);
			shape.TextWrapping = TextWrappingType.InLineWithText;
			if (fieldParts.Length != 2)
			{
				continue;
			}
			// Example: the field "IMAGE#3,5x4" splits into "IMAGE" and "3,5x4", then into "3,5"
			// and "4". With German number parsing this gives a height of 3.5 cm and a width of 4
			// cm.
			string[] size = fieldParts[1].Split(new char[2] { 'x', 'X' }, StringSplitOptions.RemoveEmptyEntries);
			if (size.Length != 0 && !string.IsNullOrEmpty(size[0]))
			{
				float parsedHeight;
				float height = (float.TryParse(size[0], NumberStyles.Float, new CultureInfo("de-DE"), out parsedHeight) ? parsedHeight : 0f);
				// A value that does not parse becomes 0 and leaves the picture's own height
				// unchanged. The same rule applies to the width below.
				if (height != 0f)
				{
					((DrawingObject)shape).Height = height;
				}
			}
			if (size.Length <= 1 || string.IsNullOrEmpty(size[1]))
			{
				continue;
			}
			float parsedWidth;
			float width = (float.TryParse(size[1], NumberStyles.Float, new CultureInfo("de-DE"), out parsedWidth) ? parsedWidth : 0f);
			if (width != 0f)
			{
				((DrawingObject)shape).Width = width;
			}
		}
	}

	/// <summary>
	/// Builds a payment QR code from the settings and the descriptor and puts it, 20 by 20
	/// millimetres, at every occurrence of the placeholder text.
	/// </summary>
	private void AddQR(Document document, string platzhalter)
	{
		QRCodeGenerator qrGenerator = new QRCodeGenerator();
		// Everything except ASCII letters, digits and whitespace is stripped from the account
		// holder, so "Bau & Co. KG" becomes "Bau  Co KG".
		string accountHolder = Regex.Replace(setting.AccountHolder ?? "", "[^a-zA-Z0-9\\s]", "");
		// F2 always gives two decimals, and a comma decimal separator is turned into a point. A
		// total of 1234.5 therefore ends up as "EUR1234.50" in the payload. A null total leaves
		// only "EUR".
		string amount = desc.GrandTotalAmount?.ToString("F2").Replace(",", ".");
		// EPC payment QR payload, one field per LF-separated line: service tag, version, character
		// set, transfer type, BIC, name, IBAN, "EUR" plus amount, then purpose and reference
		// fields before the payment reference. Field order is fixed; moving or dropping a
		// separator shifts every later field.
		string plainText = "BCD\n002\n1\nSCT\n" + setting.BIC + "\n" + accountHolder + "\n" + setting.IBAN + "\nEUR" + amount + "\n\n\n" + desc.PaymentReference + "\n";
		// The QR code is built at error correction level M.
		QRCodeData qrData = qrGenerator.CreateQrCode(plainText, QRCodeGenerator.ECCLevel.M);
		QRCode qrCode = new QRCode(qrData);
		// QRCoder draws 20 pixels per module in black on white, without a quiet zone.
		Bitmap qrCodeImage = qrCode.GetGraphic(20, Color.Black, Color.White, false);
		DocumentRange[] array = document.FindAll(platzhalter, SearchOptions.None);
		foreach (DocumentRange documentRange in array)
		{
			// The unit is set to millimetres, so the 20f by 20f size below means 20 mm by 20 mm.
			document.Unit = DocumentUnit.Millimeter;
			document.Delete(documentRange);
			Shape shape = document.Shapes.InsertPicture(documentRange.Start, qrCodeImage);
			shape.TextWrapping = TextWrappingType.InLineWithText;
			shape.Size = new SizeF(20f, 20f);
		}
	}

	/// <summary>
	/// Links the given file to the invoice record through the document management system and writes
	/// the returned reference back. Optionally it adds contact entries for the buyer and for a
	/// different invoicee. If the document management system is inactive, nothing is linked and
	/// nothing is written.
	/// </summary>
	private void AttachPdfToCobra(string output, string description)
	{
		CobraUnitOfWork defaultUnitOfWork = CobraMain.UnitOfWorkProvider.DefaultUnitOfWork;
		IDatabaseSchema schema = CobraMain.Container.ResolveType<IDatabaseSchema>();
		// The document reference field is looked up by its logical name in the invoice table. It
		// is passed to AddFile as the target field.
		FieldInfo docRefField = schema.GetFieldByLogicalName(setting.InvoiceTable, setting.DocRef);
		IDmsController dmsController = CobraMain.Container.ResolveType<IDmsController>();
		if (!dmsController.IsDmsActive)
		{
			return;
		}
		// Suppressing the user interface lets AddFile run without showing dialogs.
		dmsController.SuppressUserInterface = true;
		// The file is added as a link for the record whose id is data.CurrentId. The returned file
		// name is stored in DocRef and in each contact entry.
		string fileName = dmsController.AddFile(string.Empty, output, docRefField, ExternalDocumentOption.Link, (int)data.CurrentId, description);
		((XPBaseObject)data).Reload();
		((XPBaseObject)data).SetMemberValue(setting.DocDate, DateTime.Now);
		((XPBaseObject)data).SetMemberValue(setting.DocRef, fileName);
		string storedEmail = (string)((XPBaseObject)data).GetMemberValue(setting.E_Mail);
		// With the "Replace" rule the buyer email always replaces the stored one; otherwise it
		// only fills an empty field. Without a buyer contact the stored email stays.
		if (desc.BuyerContact != null && (setting.CopyRule == "Replace" || string.IsNullOrEmpty(storedEmail)))
		{
			((XPBaseObject)data).SetMemberValue(setting.E_Mail, desc.BuyerContact.EmailAddress);
		}
		// The invoicee field is filled with the buyer address only when it is configured and
		// currently resolves to no record.
		if (!string.IsNullOrEmpty(setting.Invoicee) && GetInvoiceeAddress() == null)
		{
			((XPBaseObject)data).SetMemberValue(setting.Invoicee, GetBuyerAddress());
		}
		// This commit saves the invoice record before any contact is created. A later failure does
		// not undo it.
		defaultUnitOfWork.CommitChanges();
		LoggerHandler.Debug($"UPDATE {((ReadOnlyDynamicClass)data).GetTableDefintion(null).LogicalName} ID {((ReadOnlyDynamicClass)data).CurrentId}");
		if (!setting.ContactEntry)
		{
			return;
		}
		// The buyer contact is linked through SUPERID to the buyer address's id. A buyer address
		// that resolves to null fails at this point.
		Contact contact = new Contact(defaultUnitOfWork);
		((XPBaseObject)contact).SetMemberValue("SUPERID", ((ReadOnlyDynamicClass)GetBuyerAddress()).CurrentId);
		((XPBaseObject)contact).SetMemberValue("ART", setting.Art);
		// For the group "Öffentlich", USERGROUP is left unset.
		if (setting.Group != "Öffentlich")
		{
			((XPBaseObject)contact).SetMemberValue("USERGROUP", setting.Group);
		}
		((XPBaseObject)contact).SetMemberValue("NOTES0", GetNotes(setting.Notes));
		((XPBaseObject)contact).SetMemberValue("DOCUMENTREF1", fileName);
		defaultUnitOfWork.CommitChanges();
		LoggerHandler.Debug($"INSERT CONTACT ID {contact.ID}");
		// The additional fields are written after the contact is committed, so the contact already
		// has its id.
		AdditionalFieldsService additionalFieldsService = new AdditionalFieldsService();
		additionalFieldsService.Update(contact, setting, desc, data);
		// A second contact is added only when an invoicee address exists and its id differs from
		// the buyer's. When both point to the same address, only one contact is added.
		if (GetInvoiceeAddress() == null || ((ReadOnlyDynamicClass)GetBuyerAddress()).CurrentId == ((ReadOnlyDynamicClass)GetInvoiceeAddress()).CurrentId)
		{
			return;
		}
		Contact invoiceeContact = new Contact(defaultUnitOfWork);
		((XPBaseObject)invoiceeContact).SetMemberValue("SUPERID", ((ReadOnlyDynamicClass)GetInvoiceeAddress()).CurrentId);
		((XPBaseObject)invoiceeContact).SetMemberValue("ART", setting.Art);
		if (setting.Group != "Öffentlich")
		{
			((XPBaseObject)invoiceeContact).SetMemberValue("USERGROUP", setting.Group);
		}
		((XPBaseObject)invoiceeContact).SetMemberValue("NOTES0", GetNotes(setting.Notes));
		((XPBaseObject)invoiceeContact).SetMemberValue("DOCUMENTREF1", fileName);
		defaultUnitOfWork.CommitChanges();
		LoggerHandler.Debug($"INSERT CONTACT ID {invoiceeContact.ID}");
		additionalFieldsService.Update(invoiceeContact, setting, desc, data);
	}

	/// <summary>
	/// Builds the contact note. An empty template gives the setting name and invoice number, so
	/// "Rechnung" and "R-100" become "Rechnung R-100". Otherwise it returns the template with its
	/// placeholders filled in.
	/// </summary>
	private string GetNotes(string value)
	{
		if (string.IsNullOrEmpty(value))
		{
			return setting.Name + " " + desc.InvoiceNo;
		}
		MatchCollection matchCollection = Helper.Regex.Matches(value);
		List<Placeholder> list = new List<Placeholder>();
		TemplateHandler.AddDefault(list, setting, desc);
		foreach (Match match in matchCollection)
		{
			Placeholder placeholder = PlaceholderConverter.GetPlaceholder(match.Value, data, setting.InvoiceTable, setting.Buyer, setting.LineTable);
			list.Add(placeholder);
		}
		// Only placeholders of the types Adresses, XRechnung and Default are replaced. Other
		// placeholders stay as literal text in the note. A null value removes the placeholder
		// text, because string.Replace treats a null replacement as empty.
		list = list.Where((Placeholder w) => w.Type == Model.Type.Adresses || w.Type == Model.Type.XRechnung || w.Type == Model.Type.Default).ToList();
		foreach (Placeholder placeholder in list)
		{
			value = value.Replace(placeholder.Text, placeholder.Value?.ToString());
		}
		return value;
	}

	/// <summary>
	/// A Buyer setting of "SUPERID", in any letter case, reads the "ADDRESSES" member. Any other
	/// value is used as the member name. The result is null if that member is not a DynamicClass.
	/// </summary>
	private DynamicClass GetBuyerAddress()
	{
		return ((setting.Buyer.ToUpper() == "SUPERID") ? (((XPBaseObject)data).GetMemberValue("ADDRESSES") as DynamicClass) : (((XPBaseObject)data).GetMemberValue(setting.Buyer) as DynamicClass));
	}

	/// <summary>
	/// Resolves the invoicee address the same way as the buyer address, but returns null when no
	/// invoicee member is configured.
	/// </summary>
	private DynamicClass GetInvoiceeAddress()
	{
		DynamicClass dynamicClass = null;
		if (!string.IsNullOrEmpty(setting.Invoicee))
		{
			dynamicClass = ((setting.Invoicee.ToUpper() == "SUPERID") ? (((XPBaseObject)data).GetMemberValue("ADDRESSES") as DynamicClass) : (((XPBaseObject)data).GetMemberValue(setting.Invoicee) as DynamicClass));
		}
		return dynamicClass;
	}

	/// <summary>
	/// Writes the filled document as a PDF/A-3a file, embeds the invoice XML and the descriptor's
	/// attachments, and saves a .docx copy next to the PDF. It returns false after showing any
	/// exception.
	/// </summary>
	private bool Save(RichEditDocumentServer server, string output, string xmlFile, List<AdditionalReferencedDocument> attachments)
	{
		try
		{
			// PDF/A-3a is the PDF/A level that allows embedded files, which the XML attachment
			// below needs. Images are kept at their original quality and not rasterised.
			PdfExportOptions pdfExportOptions = new PdfExportOptions
			{
				PdfACompatibility = PdfACompatibility.PdfA3a,
				ImageQuality = PdfJpegImageQuality.Highest,
				ConvertImagesToJpeg = false,
				RasterizeImages = false
			};
			// FileMode.Create overwrites an earlier PDF of the same name. A missing folder raises
			// an exception, which is caught below.
			using (FileStream stream = new FileStream(output, FileMode.Create))
			{
				server.ExportToPdf(stream, pdfExportOptions);
			}
			// The exported file is reopened so the XML and the attachments can be added to it. The
			// result is then saved back to the same path.
			using (PdfDocumentProcessor pdfDocumentProcessor = new PdfDocumentProcessor())
			{
				pdfDocumentProcessor.LoadDocument(output);
				PdfDocument document = pdfDocumentProcessor.Document;
				// The XML is embedded as a ZUGFeRD 2.1 invoice at the EN16931 conformance level.
				document.AttachZugferdInvoice(File.ReadAllBytes(xmlFile), PdfZugferdVersion.Version2_1, PdfZugferdConformanceLevel.EN16931);
				foreach (AdditionalReferencedDocument attachment in attachments)
				{
					// The attachment bytes are written to a temp file, read back and then deleted.
					// The description is the document ID and the file name comes from the
					// descriptor.
					string tempFile = Path.GetTempFileName();
					File.WriteAllBytes(tempFile, attachment.AttachmentBinaryObject);
					PdfFileAttachment pdfFileAttachment = new PdfFileAttachment();
					pdfFileAttachment.Data = File.ReadAllBytes(tempFile);
					File.Delete(tempFile);
					pdfFileAttachment.Description = attachment.ID;
					pdfFileAttachment.FileName = attachment.Filename;
					pdfDocumentProcessor.AttachFile(pdfFileAttachment);
				}
				pdfDocumentProcessor.SaveDocument(output);
			}
			// The .docx copy is saved only after the PDF succeeded, so a failed PDF also leaves no
			// .docx.
			string fileName = Path.Combine(path, Path.GetFileNameWithoutExtension(xmlFile) + ".docx");
			server.Document.SaveDocument(fileName, DocumentFormat.OpenXml);
			return true;
		}
		catch (Exception ex)
		{
			MessageBoxHandler.Exception(ex, "E-Rechnung");
			return false;
		}
	}

	/// <summary>
	/// Fills the first table of the second template once per trade line item and inserts it at each
	/// "{&lt;line table display name&gt;}" marker in the main document.
	/// </summary>
	private void MergePositionDocument(RichEditDocumentServer targetDocumentServer)
	{
		Document document = targetDocumentServer.Document;
		IDatabaseSchema schema = CobraMain.Container.ResolveType<IDatabaseSchema>();
		TableInfo lineTableInfo = schema.GetTableByName(setting.LineTable);
		// A line table with the display name "Lines" gives the marker "{Lines}". It is matched as
		// a whole word.
		string searchingText = "{" + lineTableInfo.DisplayName + "}";
		DocumentRange[] markers = document.FindAll(searchingText, SearchOptions.WholeWord);
		// With the foreign key "SUPERID", the collection member is named after the line table
		// alone. Otherwise the key is appended, as in "LineTable_FK".
		XPCollection lineRecords = ((setting.LineFK == "SUPERID") ? (((XPBaseObject)data).GetMemberValue(setting.LineTable) as XPCollection) : (((XPBaseObject)data).GetMemberValue(setting.LineTable + "_" + setting.LineFK) as XPCollection));
		// Only "ASC" sorts ascending; any other value, including null, sorts descending.
		if (setting.LineSorting == "ASC")
		{
			((XPBaseCollection)lineRecords).Sorting = new SortingCollection(new SortProperty(setting.LineOrderBy, SortingDirection.Ascending));
		}
		else
		{
			((XPBaseCollection)lineRecords).Sorting = new SortingCollection(new SortProperty(setting.LineOrderBy, SortingDirection.Descending));
		}
		List<TradeLineItem> tradeLineItems = desc.GetTradeLineItems();
		// The i-th sorted line record is paired with the i-th trade line item. This requires at
		// least as many records as items, in the same order.
		for (int i = 0; i < tradeLineItems.Count; i++)
		{
			DynamicClass position = lineRecords[i] as DynamicClass;
			TradeLineItem line = tradeLineItems[i];
			using RichEditDocumentServer richEditDocumentServer = new RichEditDocumentServer();
			DocumentRange documentRange = null;
			richEditDocumentServer.LoadDocument(setting.Template2);
			// A second template without a table contributes nothing for that line, and the loop
			// moves on.
			if (richEditDocumentServer.Document.Tables.Count < 1)
			{
				continue;
			}
			documentRange = richEditDocumentServer.Document.Tables[0].Range;
			DocumentRange[] placeholderRanges = richEditDocumentServer.Document.FindAll(Helper.Regex, documentRange);
			List<Placeholder> list = new List<Placeholder>();
			AddDefaultPosition(list, line);
			foreach (DocumentRange range in placeholderRanges)
			{
				string aggregate = richEditDocumentServer.Document.GetText(range);
				Placeholder placeholder = PlaceholderConverter.GetPlaceholder(aggregate, data, setting.InvoiceTable, setting.Buyer, setting.LineTable);
				list.Add(placeholder);
			}
			ReplaceSub(richEditDocumentServer.Document, list, position);
			// The filled table range is inserted at each marker's start after the marker is
			// deleted. Copies are inserted one per line item.
			foreach (DocumentRange marker in markers)
			{
				document.Delete(marker);
				targetDocumentServer.Document.InsertDocumentContent(marker.Start, documentRange);
			}
		}
	}

	/// <summary>
	/// Works like MergePositionDocument for the descriptor's trade allowances. It uses the second
	/// table of the same template and the charge table's relation and sorting settings. It does
	/// nothing without a configured charge table.
	/// </summary>
	private void MergeChargeDocument(RichEditDocumentServer targetDocumentServer)
	{
		if (string.IsNullOrEmpty(setting.ChargeTable))
		{
			return;
		}
		Document document = targetDocumentServer.Document;
		IDatabaseSchema schema = CobraMain.Container.ResolveType<IDatabaseSchema>();
		TableInfo chargeTableInfo = schema.GetTableByName(setting.ChargeTable);
		string searchingText = "{" + chargeTableInfo.DisplayName + "}";
		DocumentRange[] markers = document.FindAll(searchingText, SearchOptions.WholeWord);
		XPCollection chargeRecords = ((setting.ChargeFK == "SUPERID") ? (((XPBaseObject)data).GetMemberValue(setting.ChargeTable) as XPCollection) : (((XPBaseObject)data).GetMemberValue(setting.ChargeTable + "_" + setting.ChargeFK) as XPCollection));
		if (setting.ChargeSorting == "ASC")
		{
			((XPBaseCollection)chargeRecords).Sorting = new SortingCollection(new SortProperty(setting.ChargeOrderBy, SortingDirection.Ascending));
		}
		else
		{
			((XPBaseCollection)chargeRecords).Sorting = new SortingCollection(new SortProperty(setting.ChargeOrderBy, SortingDirection.Descending));
		}
		// The i-th sorted charge record is paired with the i-th trade allowance, so the records
		// must cover every allowance.
		for (int i = 0; i < desc.GetTradeAllowances().Count; i++)
		{
			DynamicClass position = chargeRecords[i] as DynamicClass;
			TradeAllowance line = desc.GetTradeAllowances()[i];
			using RichEditDocumentServer richEditDocumentServer = new RichEditDocumentServer();
			DocumentRange documentRange = null;
			richEditDocumentServer.LoadDocument(setting.Template2);
			// Charges use the second table of the second template; a template without a second
			// table adds no charges.
			if (richEditDocumentServer.Document.Tables.Count < 2)
			{
				continue;
			}
			documentRange = richEditDocumentServer.Document.Tables[1].Range;
			DocumentRange[] placeholderRanges = richEditDocumentServer.Document.FindAll(Helper.Regex, documentRange);
			List<Placeholder> list = new List<Placeholder>();
			AddDefaultCharge(list, line);
			foreach (DocumentRange range in placeholderRanges)
			{
				string aggregate = richEditDocumentServer.Document.GetText(range);
				Placeholder placeholder = PlaceholderConverter.GetPlaceholder(aggregate, data, setting.InvoiceTable, setting.Buyer, setting.ChargeTable);
				list.Add(placeholder);
			}
			ReplaceSub(richEditDocumentServer.Document, list, position);
			foreach (DocumentRange marker in markers)
			{
				document.Delete(marker);
				targetDocumentServer.Document.InsertDocumentContent(marker.Start, documentRange);
			}
		}
	}

	/// <summary>
	/// Builds the default charge placeholders for one allowance or charge. Each text from
	/// TemplateHandler.ChargePlaceHolder gets a value, and any text not handled below gets "Unknown
	/// placeholder".
	/// </summary>
	private void AddDefaultCharge(List<Placeholder> list, AbstractTradeAllowanceCharge line)
	{
		foreach (string text in TemplateHandler.ChargePlaceHolder)
		{
			Placeholder placeholder = new Placeholder
			{
				Type = Model.Type.Default,
				Text = text
			};
			switch (text)
			{
			case "{Grund}":
				placeholder.Value = line.Reason;
				break;
			case "{Prozentsatz}":
				// Without a percentage the value is null, and ReplaceSub replaces the placeholder
				// with an empty string.
				placeholder.Value = line.ChargePercentage.HasValue ? $"{line.ChargePercentage:G} %" : null;
				break;
			case "{Basisbetrag}":
				placeholder.Value = line.BasisAmount?.ToString("N2");
				break;
			case "{Betrag}":
				// The sign follows the charge indicator. An amount of 50 shows as 50 for a charge
				// and as -50 for an allowance, formatted with two decimals.
				placeholder.Value = $"{line.Amount * (line.ChargeIndicator ? 1 : -1):N2}";
				break;
			case "{USt%}":
				placeholder.Value = $"{line.Tax.Percent:G} %";
				break;
			default:
				placeholder.Value = "Unknown placeholder";
				break;
			}
			list.Add(placeholder);
		}
	}

	/// <summary>
	/// Returns the first table that starts after the given position, taking the tables in document
	/// order, or null if there is none.
	/// </summary>
	private DocumentRange GetNextRange(Document document, DocumentPosition end)
	{
		DocumentPosition documentPosition = end;
		foreach (Table table in document.Tables)
		{
			if (table.Range.Start.ToInt() > documentPosition.ToInt())
			{
				DocumentRange range = table.Range;
				return range;
			}
		}
		return null;
	}

	/// <summary>
	/// Replaces the collected main placeholders. Tax placeholders duplicate their table row once
	/// per applicable tax. Line placeholders are skipped, and QR and image placeholders become
	/// pictures. All other placeholders are replaced as text in the body and in every header and
	/// footer.
	/// </summary>
	private void ReplaceMain(Document document, List<Placeholder> placeholders)
	{
		bool rowsDuplicated = false;
		foreach (Placeholder item in placeholders)
		{
			if (item.Type == Model.Type.USt)
			{
				int count = desc.GetApplicableTradeTaxes().Count;
				// Rows are duplicated only for the first tax placeholder handled. Whole rows are
				// copied, so other tax placeholders in the same row are multiplied along with it.
				if (!rowsDuplicated)
				{
					DocumentRange[] array = document.FindAll(item.Text, SearchOptions.CaseSensitive);
					foreach (DocumentRange documentRange in array)
					{
						string text = document.GetText(documentRange);
						if (text == item.Text)
						{
							TableRow row = document.Tables.GetTableCell(documentRange.Start).Row;
							int index = row.Index;
							Table table = row.Table;
							// With two applicable taxes, one row is inserted after the original,
							// and each cell's RTF content is copied into it. With zero or one tax,
							// no row is added.
							for (int j = 0; j < count - 1; j++)
							{
								TableRow newRow = table.Rows.InsertAfter(index);
								for (int k = 0; k < newRow.Cells.Count; k++)
								{
									string rtfText = document.GetRtfText(table.Rows[index].Cells[k].ContentRange);
									document.InsertRtfText(newRow.Cells[k].ContentRange.Start, rtfText);
								}
							}
							rowsDuplicated = true;
						}
					}
				}
				foreach (Tax applicableTax in desc.GetApplicableTradeTaxes())
				{
					// "{USt%}" gives the rate, or "Reverse Charge" for category AE.
					// "{Basisbetrag}" and "{Steuerbetrag}" give the basis and tax amounts. Any
					// other text becomes empty.
					string taxText = ((!(item.Text == "{USt%}")) ? ((!(item.Text == "{Basisbetrag}")) ? ((!(item.Text == "{Steuerbetrag}")) ? "" : applicableTax.TaxAmount.ToString("N2")) : applicableTax.BasisAmount.ToString("N2")) : ((applicableTax.CategoryCode != TaxCategoryCodes.AE) ? $"{applicableTax.Percent} %" : "Reverse Charge"));
					DocumentRange[] array2 = document.FindAll(item.Text, SearchOptions.CaseSensitive);
					// Only the first remaining occurrence is replaced for each tax. With rates of
					// 19 and 7, the first row gets "19 %" and the duplicated row gets "7 %".
					foreach (DocumentRange range in array2.Take(1))
					{
						document.ReplaceAll(item.Text, taxText.Trim(), SearchOptions.CaseSensitive, range);
					}
				}
				continue;
			}
			// Line placeholders are filled per line in ReplaceSub, so they are left untouched in
			// the main document.
			if (item.Type == Model.Type.XPosition)
			{
				continue;
			}
			if (item.Text == "{QR}")
			{
				AddQR(document, item.Text);
				continue;
			}
			// Fields that start with "IMAGE#" carry the image size after the '#'. AddImage reads
			// it.
			if (item.Feld != null && item.Feld.StartsWith("IMAGE#"))
			{
				AddImage(document, item.Text, item.Feld, item.Value);
				continue;
			}
			string valueText = ((item.Value == null) ? string.Empty : item.Value.ToString());
			document.ReplaceAll(item.Text, valueText.Trim(), SearchOptions.CaseSensitive);
			// Headers and footers are separate sub-documents. ReplaceAll on the body does not
			// reach them, so each one is opened and replaced on its own.
			foreach (Section section in document.Sections)
			{
				foreach (HeaderFooterType value in Enum.GetValues(typeof(HeaderFooterType)))
				{
					SubDocument subDocument = section.BeginUpdateHeader(value);
					subDocument.ReplaceAll(item.Text, valueText.Trim(), SearchOptions.CaseSensitive);
					section.EndUpdateHeader(subDocument);
				}
				foreach (HeaderFooterType value in Enum.GetValues(typeof(HeaderFooterType)))
				{
					SubDocument subDocument = section.BeginUpdateFooter(value);
					subDocument.ReplaceAll(item.Text, valueText.Trim(), SearchOptions.CaseSensitive);
					section.EndUpdateFooter(subDocument);
				}
			}
		}
	}

	/// <summary>
	/// Fills the placeholders of one template copy. Line placeholders are resolved against the
	/// given line record, using fields from the line table's schema. All other placeholders use
	/// their stored value.
	/// </summary>
	private void ReplaceSub(Document document, List<Placeholder> placeholders, DynamicClass position)
	{
		foreach (Placeholder placeholder in placeholders)
		{
			if (placeholder.Type == Model.Type.XPosition)
			{
				IDatabaseSchema schema = CobraMain.Container.ResolveType<IDatabaseSchema>();
				TableInfo lineTableInfo = schema.GetTableByName(setting.LineTable);
				// Braces are removed and the text is split at dots. "{X.Y.Z}" gives three parts,
				// which is read as a field of the line record followed by a field of the record it
				// links to.
				string[] parts = placeholder.Text.Replace("{", "").Replace("}", "").Split('.');
				if (parts.Count() == 3)
				{
					FieldInfo fieldInfo = lineTableInfo.FieldCollection.FirstOrDefault((FieldInfo f) => f.LogicalName == placeholder.Feld);
					object value = Helper.GetCobraValue(position, fieldInfo?.LogicalName);
					DynamicClass linkedRecord = value as DynamicClass;
					if (linkedRecord != null)
					{
						// When the line field holds a linked record, the field is looked up again
						// by display name, equal to the third part, in the table of the field's
						// parent. The value is then read from that linked record.
						fieldInfo = fieldInfo.ParentField.Table.FieldCollection.FirstOrDefault((FieldInfo f) => f.DisplayName == parts[2]);
						value = Helper.GetCobraValue(linkedRecord, fieldInfo?.LogicalName);
					}
					placeholder.Value = Helper.ConvertFormat(fieldInfo, value);
					string text = ((placeholder.Value == null) ? string.Empty : placeholder.Value.ToString());
					document.ReplaceAll(placeholder.Text, text.Trim(), SearchOptions.CaseSensitive);
				}
				else if (placeholder.Feld != null && placeholder.Feld.StartsWith("IMAGE#"))
				{
					// The image is taken from the line record itself. Without one, the placeholder
					// keeps its existing value, and AddImage only removes the text unless that
					// value is a bitmap.
					ImageItem image = position.GetImage(null);
					if (image != null)
					{
						placeholder.Value = image.IMAGEDATA;
					}
					AddImage(document, placeholder.Text, placeholder.Feld, placeholder.Value);
				}
				else
				{
					// If the field is not found, GetCobraValue is called with a null name, and
					// ConvertFormat receives a null field.
					FieldInfo fieldInfo = lineTableInfo.FieldCollection.FirstOrDefault((FieldInfo f) => f.LogicalName == placeholder.Feld);
					object cobraValue = Helper.GetCobraValue(position, fieldInfo?.LogicalName);
					placeholder.Value = Helper.ConvertFormat(fieldInfo, cobraValue);
					string text = ((placeholder.Value == null) ? string.Empty : placeholder.Value.ToString());
					document.ReplaceAll(placeholder.Text, text.Trim(), SearchOptions.CaseSensitive);
				}
			}
			else
			{
				string text = ((placeholder.Value == null) ? string.Empty : placeholder.Value.ToString());
				document.ReplaceAll(placeholder.Text, text.Trim(), SearchOptions.CaseSensitive);
			}
		}
	}

	/// <summary>
	/// Replaces only placeholders of type Default. All others stay in the document as written.
	/// </summary>
	private void ReplaceCharge(Document document, List<Placeholder> placeholder)
	{
		foreach (Placeholder item in placeholder)
		{
			if (item.Type == Model.Type.Default)
			{
				string text = ((item.Value == null) ? string.Empty : item.Value.ToString());
				document.ReplaceAll(item.Text, text.Trim(), SearchOptions.CaseSensitive);
			}
		}
	}

	/// <summary>
	/// Builds the default line placeholders for one trade line item. Each text from
	/// TemplateHandler.SubPlaceHolder gets a value, and any text not handled below gets "Unknown
	/// placeholder".
	/// </summary>
	private void AddDefaultPosition(List<Placeholder> list, TradeLineItem line)
	{
		foreach (string text in TemplateHandler.SubPlaceHolder)
		{
			Placeholder placeholder = new Placeholder
			{
				Type = Model.Type.Default,
				Text = text
			};
			switch (text)
			{
			case "{Pos}":
				placeholder.Value = line.AssociatedDocument.LineID;
				break;
			case "{Menge}":
				placeholder.Value = line.BilledQuantity;
				break;
			case "{Mengeneinheit}":
				placeholder.Value = line.UnitCode;
				break;
			case "{Artikel-Nr}":
				placeholder.Value = line.SellerAssignedID;
				break;
			case "{Bezeichnung}":
				placeholder.Value = line.Name;
				break;
			case "{Detailbeschreibung}":
				placeholder.Value = line.AssociatedDocument?.Notes?.FirstOrDefault()?.Content;
				break;
			case "{Einzelpreis}":
				placeholder.Value = line.GrossUnitPrice?.ToString("N2");
				break;
			case "{Gesamtpreis}":
				// The line total is the gross unit price times the billed quantity. A price of
				// 12.50 and a quantity of 4 give 50 with two decimals. Either being null gives
				// null.
				placeholder.Value = (line.GrossUnitPrice * line.BilledQuantity)?.ToString("N2");
				break;
			case "{USt%}":
				placeholder.Value = line.TaxPercent.ToString() + " %";
				break;
			case "{Rabatt%}":
				// The discount percentage appears only when the line's allowances have a non-zero
				// total amount. Percentages of 5 and 2 give "7 %". A total of zero or less gives
				// an empty text.
				if (line.GetSpecifiedTradeAllowances().Sum((TradeAllowance s) => s.ActualAmount) != 0m)
				{
					decimal? percentSum = line.GetSpecifiedTradeAllowances().Sum((TradeAllowance s) => s.ChargePercentage);
					placeholder.Value = (percentSum > 0m) ? percentSum?.ToString("G") + " %" : "";
				}
				break;
			case "{Rabatt}":
				// The discount is the negated sum of the allowance amounts, so amounts of 3 and 2
				// show as -5 with two decimals. With no amounts the value stays null and becomes
				// empty text.
				if (line.GetSpecifiedTradeAllowances().Sum((TradeAllowance s) => s.ActualAmount) != 0m)
				{
					placeholder.Value = (line.GetSpecifiedTradeAllowances().Sum((TradeAllowance s) => s.ActualAmount) * -1m).ToString("N2");
				}
				break;
			default:
				placeholder.Value = "Unknown placeholder";
				break;
			}
			list.Add(placeholder);
		}
	}
}
