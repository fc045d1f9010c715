/*
 * Pulls base64-encoded attachments out of a raw .eml file with a regular expression, not a full
 * MIME parser. It keeps only data that starts like XML or PDF. Each kept attachment is written to
 * a new temp file named by a GUID with a matching extension, and the returned list holds those
 * paths. The pattern finds an attachment only when the quoted filename comes after the attachment
 * disposition and before the base64 transfer-encoding header.
 */
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace EvroTra.XRechnung.Common.Handler
{
    public class EmlHandler
    {
        /// <summary>
        /// Group 1 (the filename) is captured but not used; group 2 holds the encoded body. The
        /// written temp files are left for the caller to use and remove.
        /// </summary>
        public static System.Collections.Generic.List<string> GetAttachments(string emlFilePath)
        {
            System.Collections.Generic.List<string> result = new System.Collections.Generic.List<string>();

            string content = File.ReadAllText(emlFilePath, Encoding.UTF8);

            // Regex für Attachments im MIME-Format
            string pattern = @"Content-Disposition: attachment;.*?filename=""([^""]+)"".*?Content-Transfer-Encoding: base64\s+([\w\d+/=\r\n]+)";
            // Singleline lets the lazy parts span header lines. The body capture also spans line
            // breaks and stops at the first character outside its class, such as the leading '-'
            // of the next MIME boundary.
            System.Text.RegularExpressions.MatchCollection matches = Regex.Matches(content, pattern, RegexOptions.Singleline | RegexOptions.IgnoreCase);

            foreach (Match match in matches)
            {
                string base64Data = match.Groups[2].Value.Replace("\r", "").Replace("\n", "");

                // Data that is not valid base64 throws here, and nothing in this method catches
                // it.
                byte[] fileBytes = Convert.FromBase64String(base64Data);
                // Only a name in the temp folder; a file is written only for XML or PDF data.
                string fileName = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".tmp");
                if (fileBytes.Length >= 4) // Mindestlänge prüfen
                {
                    // A UTF-8 byte order mark before the declaration is skipped.
                    string magicXml = Encoding.UTF8.GetString(fileBytes, 0, Math.Min(fileBytes.Length, 7)).TrimStart('\uFEFF');
                    if (magicXml.StartsWith("<?xm"))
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
