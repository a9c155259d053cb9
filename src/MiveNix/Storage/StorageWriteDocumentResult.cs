using System;
using System.IO;
using System.Xml.Linq;

namespace MiveNix.Storage
{
    public class StorageWriteDocumentResult : StorageResult
    {
        private bool _obfuscated;
        private XDocument _docSave;
        /// <summary>
        /// Internal and static so that StorageReadDocumentResult decodes with the same value this
        /// class encodes with.
        /// </summary>
        internal static string _pk = "OBFUSCATION_KEY_PLACEHOLDER";

        public StorageWriteDocumentResult(String path, bool obfuscated, XDocument docSave, Action<StorageResult> onProcessed)
            : base(path, onProcessed)
        {
            this._docSave = docSave;
            this._obfuscated = obfuscated;
        }

        public override void ComputeResult()
        {
            try
            {
                // A file in the storage root yields an empty directory name, which is passed on
                // unchecked.
                var directory = System.IO.Path.GetDirectoryName(this.Path);
                if (!this.Storage.DirectoryExists(directory))
                {
                    this.Storage.CreateDirectory(directory);
                }

                // Declared outside the branch so the backup write below reuses the same encoded
                // text instead of encoding the document again.
                string obString = null;
                if (this._obfuscated)
                {
                    // Encodes the output of XDocument.ToString(). The StreamWriter then writes
                    // that text in its default UTF-8 encoding.
                    obString = Obfuscator.Obfuscate(this._docSave.ToString(), _pk);
                    using (var ostream = this.Storage.OpenFile(this.Path, FileMode.Create))
                    {
                        using (var writer = new StreamWriter(ostream))
                        {
                            writer.Write(obString);
                        }
                    }
                }
                else
                {
                    // FileMode.Create truncates an existing file before writing. The previous
                    // backup is not touched at this point, so the read result can still fall back
                    // to it if this write is left incomplete.
                    using (var ostream = this.Storage.OpenFile(this.Path, FileMode.Create))
                    {
                        using (var wstream = System.Xml.XmlWriter.Create(ostream))
                        {
                            this._docSave.WriteTo(wstream);
                        }
                    }
                }

                // The verification read throws on a bad file, which skips the backup write and
                // lands in Error.
                if(WithBackup)
                {
                    using (var rstream = this.Storage.OpenFile(this.Path, FileMode.Open))
                    {
                        if (this._obfuscated)
                        {
                            using (var reader = new StreamReader(rstream))
                            {
                                string obStringRead = reader.ReadToEnd();
                                string deobString;
                                Obfuscator.TryUnobfuscate(obStringRead, _pk, out deobString);
                                // Parsed only as a check: the document built here is discarded.
                                XDocument.Parse(deobString);
                            }
                        }
                        else
                        {
                            XDocument.Load(rstream);
                        }
                    }

                    // With Path "data/save.xml", the backup goes to "data/save.xmlBackup" in the
                    // same folder, so the folder created above covers it.
                    if (this._obfuscated)
                    {
                        using (var ostream = this.Storage.OpenFile(this.Path + _backupPostFix, FileMode.Create))
                        {
                            using (var writer = new StreamWriter(ostream))
                            {
                                writer.Write(obString);
                            }
                        }
                    }
                    else
                    {
                        using (var ostream = this.Storage.OpenFile(this.Path + _backupPostFix, FileMode.Create))
                        {
                            using (var wstream = System.Xml.XmlWriter.Create(ostream))
                            {
                                this._docSave.WriteTo(wstream);
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                // Errors are stored rather than thrown, so the caller must inspect Error.
                this.Error = exception;
            }
        }

        public override void Serialize(BinaryWriter writer)
        {
            base.Serialize(writer);

            // The path is written first, so Deserialize must read the path before parsing XML.
            var wstream = System.Xml.XmlWriter.Create(writer.BaseStream);
            // Flush pushes the XmlWriter's buffered output into the stream before returning. No
            // length is written, so the XML runs to the end of the record.
            this._docSave.WriteTo(wstream);
            wstream.Flush();
        }

        public new static StorageWriteDocumentResult Deserialize(BinaryReader reader)
        {
            var path = reader.ReadString();
            var rstream = System.Xml.XmlReader.Create(reader.BaseStream);
            // MoveToContent skips the XML declaration, comments and whitespace ahead of the root
            // element, so XNode.ReadFrom reads the root. The declaration is not kept in the
            // rebuilt document.
            rstream.MoveToContent();
            // The flag is not in the record, so the rebuilt job always has the flag false,
            // WithBackup false and no callback.
            return new StorageWriteDocumentResult(path, false, new XDocument(XNode.ReadFrom(rstream)), null);
        }

        public XDocument Document { get { return this._docSave; } }
        /// <summary>
        /// Must be set before ComputeResult runs. When it is false, no read-back check or backup
        /// copy happens.
        /// </summary>
        public bool WithBackup { get; set; }
    }
}
