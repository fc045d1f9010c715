using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Text;
using OpenMcdf;

namespace EvroTra.XRechnung.Common.Handler
{
    /// <summary>
    /// Static lists are shared state, so concurrent calls on different threads would overwrite each
    /// other's results.
    /// </summary>
    public class MsgHandler
    {
        private static List<CFStorage> Storages;
        private static List<CFStream> Streams;
        public static List<string> Files;
        private static List<CFStorage> ChildStorages;
        private static List<CFStream> ChildStreams;

        private static void HandleEntry(CFItem item)
        {

            CFStorage storage = item as CFStorage;
            if (storage != null)
            {
                Storages.Add(storage);
            }
            else
            {
                CFStream stream = item as CFStream;
                if (stream != null)
                {
                    Streams.Add(stream);
                }
            }
        }

        /// <summary>
        /// Returns the temp-file paths of XML and PDF attachments found in an Outlook .msg file.
        /// Any exception is logged, and an unreadable file yields the files written so far, or an
        /// empty list.
        /// </summary>
        public static List<string> GetAttachments(string msgFilePath)
        {
            Files = new List<string>();
            Storages = new List<CFStorage>();
            Streams = new List<CFStream>();
            try
            {
                using (var cf = new CompoundFile(msgFilePath))
                {
                    // Only the top-level storages are collected; attachments of an embedded message
                    // are found once, by the recursive visit of the attachment that holds it.
                    cf.RootStorage.VisitEntries(HandleEntry, false);

                    // Only storages whose names start with "__attach_version" are treated as
                    // attachments.
                    foreach (CFStorage attach in Storages)
                    {
                        if (attach.Name.StartsWith("__attach_version"))
                        {
                            ExtractAttachment(attach);
                        }
                    }
                }
            }
            catch (Exception ex) { LoggerHandler.Exception("GetAttachments", ex); }
            return Files;

        }

        private static void ChildHandleEntry(CFItem item)
        {

            CFStorage storage = item as CFStorage;
            if (storage != null)
            {
                ChildStorages.Add(storage);
            }
            else
            {
                CFStream stream = item as CFStream;
                if (stream != null)
                {
                    ChildStreams.Add(stream);
                }
            }
        }

        /// <summary>
        /// The child lists are reset on every call, so each attachment is scanned on its own.
        /// </summary>
        private static void ExtractAttachment(CFStorage storage)
        {
            ChildStorages = new List<CFStorage>();
            ChildStreams = new List<CFStream>();
            storage.VisitEntries(ChildHandleEntry, true);

            foreach (CFStream stream in ChildStreams)
            {
                // The 37010102 substream holds the attachment's binary data.
                if (stream.Name.StartsWith("__substg1.0_37010102")) // PDF oder XML
                {
                    // Only a name in the temp folder; a file is written only for XML or PDF data.
                    string fileName = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".tmp");
                    var data = stream.GetData();
                    if (data.Length >= 4)
                    {
                        // A UTF-8 byte order mark before the declaration is skipped.
                        string magicXml = Encoding.UTF8.GetString(data, 0, Math.Min(data.Length, 7)).TrimStart('\uFEFF');
                        if (magicXml.StartsWith("<?xm"))
                        {
                            fileName = fileName.Replace(".tmp", ".xml");
                            File.WriteAllBytes(fileName, data);
                            Files.Add(fileName);
                        }
                    }
                    // Both checks run, but the two prefixes cannot both match, so at most one file
                    // is written per stream.
                    if (data.Length >= 5)
                    {
                        string magicPdf = Encoding.UTF8.GetString(data, 0, 5);
                        if (magicPdf == "%PDF-")
                        {
                            fileName = fileName.Replace(".tmp", ".pdf");
                            File.WriteAllBytes(fileName, data);
                            Files.Add(fileName);
                        }
                    }
                }
            }
        }
    }
}
