using System;
using System.IO;
using System.Xml.Linq;

namespace MiveNix.Storage
{
    public class StorageReadDocumentResult : StorageResult
    {
        private bool _obfuscated;
        private XDocument _document;

        public StorageReadDocumentResult(String path, bool obfuscated, Action<StorageResult> onProcessed)
            : base(path, onProcessed)
        {
            this._obfuscated = obfuscated;
        }

        public override void ComputeResult()
        {
            try
            {
                Exception exceptionRead = null;
                // A missing main file is not an error: Document stays null and the backup is not
                // consulted.
                if (this.Storage.FileExists(this.Path))
                {
                    try
                    {
                        if (this._obfuscated)
                        {
                            using (var istream = this.Storage.OpenFile(this.Path, FileMode.Open))
                            {
                                using (var reader = new StreamReader(istream))
                                {
                                    string obString = reader.ReadToEnd();
                                    string deobString;
                                    // The key is read from StorageWriteDocumentResult, so both
                                    // sides use one value. Any exception from decoding or parsing
                                    // is caught below and treated as a failed read of the main
                                    // file.
                                    Obfuscator.TryUnobfuscate(obString, StorageWriteDocumentResult._pk, out deobString);
                                    this._document = XDocument.Parse(deobString);
                                }
                            }
                        }
                        else
                        {
                            using (var istream = this.Storage.OpenFile(this.Path, FileMode.Open))
                            {
                                this._document = XDocument.Load(istream);
                            }
                        }
                    }
                    catch (System.Exception e)
                    {
                        // Held here instead of being stored in Error, so that a readable backup
                        // can still succeed with no error recorded.
                        exceptionRead = e;
                    }
                }

                // A missing main file leaves exceptionRead null, so this branch runs only when the
                // file existed but could not be read or parsed. With Path "save.xml", the backup
                // looked for is "save.xmlBackup": the suffix is appended with no separator.
                if (exceptionRead != null && WithBackup)
                {
                    if (this.Storage.FileExists(this.Path + _backupPostFix))
                    {
                        // The backup is decoded the same way as the main file. An exception here
                        // goes straight to the outer catch, so Error holds the backup's error and
                        // not the main file's.
                        if (this._obfuscated)
                        {
                            using (var istream = this.Storage.OpenFile(this.Path + _backupPostFix, FileMode.Open))
                            {
                                using (var reader = new StreamReader(istream))
                                {
                                    string obString = reader.ReadToEnd();
                                    string deobString;
                                    Obfuscator.TryUnobfuscate(obString, StorageWriteDocumentResult._pk, out deobString);
                                    this._document = XDocument.Parse(deobString);
                                }
                            }
                        }
                        else
                        {
                            using (var istream = this.Storage.OpenFile(this.Path + _backupPostFix, FileMode.Open))
                            {
                                this._document = XDocument.Load(istream);
                            }
                        }
                    }
                    else
                    {
                        // Rethrown so the outer catch records the main file's error when no backup
                        // exists; without WithBackup that error is dropped and Document is just
                        // null.
                        throw exceptionRead;
                    }
                }
            }
            catch (Exception exception)
            {
                // Failures never propagate to the worker loop; callers must check Error and
                // Document.
                this.Error = exception;
            }
        }

        public override void Serialize(BinaryWriter writer)
        {
            base.Serialize(writer);

            // A boolean precedes the XML so Deserialize knows whether any follows. A null
            // document, from a missing or unreadable file, writes only false.
            if (this._document != null)
            {
                writer.Write(true);
                // The XmlWriter is flushed here, so buffered output has reached the stream when
                // this returns.
                var wstream = System.Xml.XmlWriter.Create(writer.BaseStream);
                this._document.WriteTo(wstream);
                wstream.Flush();
            }
            else
            {
                writer.Write(false);
            }
        }

        public new static StorageReadDocumentResult Deserialize(BinaryReader reader)
        {
            // The flag and WithBackup are not in the record, so the rebuilt result always has the
            // flag false, WithBackup false and no callback.
            var ret = new StorageReadDocumentResult(reader.ReadString(), false, null);
            var hasDoc = reader.ReadBoolean();
            if (hasDoc)
            {
                // The document is parsed from the underlying stream right after the boolean, in
                // the order Serialize writes them.
                var rstream = System.Xml.XmlReader.Create(reader.BaseStream);
                ret._document = XDocument.Load(rstream);
            }
            return ret;
        }

        public XDocument Document { get { return this._document; } }
        /// <summary>
        /// Consulted by ComputeResult only after the main file fails, so it must be set before the
        /// job runs.
        /// </summary>
        public bool WithBackup { get; set; }
    }
}
