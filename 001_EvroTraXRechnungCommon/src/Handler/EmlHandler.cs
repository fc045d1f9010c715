using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace EvroTra.XRechnung.Common.Handler
{
    /// <summary>
    /// Extracts XML and PDF attachments from a raw .eml file using a regex instead of a MIME
    /// parser.
    /// </summary>
    public class EmlHandler
    {
        public static System.Collections.Generic.List<string> GetAttachemnts(string emlFilePath)
        {
            System.Collections.Generic.List<string> result = new System.Collections.Generic.List<string>();

            string content = File.ReadAllText(emlFilePath, Encoding.UTF8);

            // Regex für Attachments im MIME-Format
            string pattern = @"Content-Disposition: attachment;.*?filename=""([^""]+)"".*?Content-Transfer-Encoding: base64\s+([\w\d+/=\r\n]+)";
            System.Text.RegularExpressions.MatchCollection matches = Regex.Matches(content, pattern, RegexOptions.Singleline | RegexOptions.IgnoreCase);

            foreach (Match match in matches)
            {
                string base64Data = match.Groups[2].Value.Replace("\r", "").Replace("\n", "");

                // Throws FormatException on malformed base64, and the exception propagates to the
                // caller.
                byte[] fileBytes = Convert.FromBase64String(base64Data);
                // Creates an empty .tmp file for every match; for non-XML/PDF attachments it is
                // left unused on disk.
                string fileName = Path.GetTempFileName();
                if (fileBytes.Length >= 4) // Mindestlänge prüfen
                {
                    string magicXml = Encoding.UTF8.GetString(fileBytes, 0, 4);
                    if (magicXml == "<?xm")
                    {
                        fileName = fileName.Replace(".tmp", ".xml");
                        File.WriteAllBytes(fileName, fileBytes);
                        result.Add(fileName);
                    }
                }
                if (fileBytes.Length >= 5) // Mindestlänge prüfen
                {
                    string magicPdf = Encoding.UTF8.GetString(fileBytes, 0, 5);
                    if (magicPdf == "%PDF-")
                    {
                        fileName = fileName.Replace(".tmp", ".pdf");
                        File.WriteAllBytes(fileName, fileBytes);
                        result.Add(fileName);
                    }
                }
            }
            return result;
        }
    }
}
