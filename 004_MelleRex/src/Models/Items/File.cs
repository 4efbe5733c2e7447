/*
 * Wraps a file of the base component type together with three sibling files in its folder, named
 * after it with the .ocr, .ztd and .vrf extensions, and exposes each sibling as a parsed document
 * that is loaded on first read and then cached. The constructor reads the .ztd document right away
 * to set Status, so building a File parses its metadata whenever that file exists. LawsuitNumber
 * and PublicationContent look up named fields in that metadata document. Move carries the .ztd
 * file along with the base file, and Dispose releases whichever documents exist.
 */
using System;
using System.Linq;
using ZionFoundation.Components;
using BrireRex.Binder.OCR;
using BrireRex.Binder.Output;
using BrireRex.Binder.Verified;

namespace MelleRex.Models.Items
{
    public class File: ZionFoundation.Components.File, IDisposable
    {
        private BrireRex.Binder.OCR.Document ocrObject;
        private BrireRex.Binder.Output.Document metaObject;
        private BrireRex.Binder.Verified.Document verifyObject;
        public bool Disposed;

        /// <summary>
        /// OCR file with text OCRed
        /// </summary>
        public string OCR {
            get => $"{Directory}\\{Name}.ocr";
        }
        /// <summary>
        /// META is the metadata extracted from OCRed document
        /// </summary>
        public string META
        {
            get => $"{Directory}\\{Name}.ztd";
        }
        /// <summary>
        /// VERIFY is a file that contains the metadata verifies and add some object info
        /// </summary>
        public string VERIFY
        {
            get => $"{Directory}\\{Name}.vrf";
        }

        /// <summary>
        /// Return the DataObject from OCR file
        /// </summary>
        public BrireRex.Binder.OCR.Document OCRObject
        {
            get
            {
                // The existence check runs on every read, so once the .ocr file is gone this
                // returns null even if a document was cached earlier; the META and VERIFY getters
                // below behave the same way.
                if (System.IO.File.Exists(OCR))
                {
                    if (ocrObject != null) return ocrObject;
                    else {
                        ocrObject = new BrireRex.Binder.OCR.Document(OCR, false);
                        return ocrObject;
                    }
                }
                else return null;
            }
        }
        /// <summary>
        /// Returns possible metadata in the file
        /// </summary>
        public BrireRex.Binder.Output.Document METAObject
        {
            get
            {
                if (System.IO.File.Exists(META))
                {
                    if (metaObject != null) return metaObject;
                    else
                    {
                        metaObject = new BrireRex.Binder.Output.Document(META, false);
                        return metaObject;
                    }
                }
                else return null;
            }
        }
        /// <summary>
        /// Returns the manual verification file content with data verified manually
        /// </summary>
        public BrireRex.Binder.Verified.Document VERIFYObject
        {
            get
            {
                if (System.IO.File.Exists(VERIFY))
                {
                    if (verifyObject != null) return verifyObject;
                    else
                    {
                        verifyObject = new BrireRex.Binder.Verified.Document(VERIFY, false);
                        return verifyObject;
                    }
                }
                else return null;
            }
        }
        public string LawsuitNumber
        {
            get
            {
                // Needs the .ztd file to exist and to hold a field named NrProcesso. METAObject is
                // null when the file is missing, and GetField yields null for a missing name; in
                // either case reading Value throws, and PublicationContent has the same
                // requirement.
                return GetField("NrProcesso").Value;
            }
        }
        public string PublicationContent
        {
            get
            {
                return GetField("ConteudoCompleto").Value;
            }
        }
        /// <summary>
        /// File is a instance of ZionFoundation.Components.File that is transformed in Robot File
        /// </summary>
        public File(string path) : base(path)
        {
            // Status follows the metadata document's own Status: INTEGRATED or GROUPED there gives
            // INTEGRATED here, any other value gives INTEGRATION, and with no .ztd file the file
            // stays at EXTRACTION. Reading METAObject here also caches it.
            if (System.IO.File.Exists(META) && (METAObject.Status == "INTEGRATED" || METAObject.Status == "GROUPED")) Status = "INTEGRATED";
            else if(System.IO.File.Exists(META)) Status = "INTEGRATION";
            else Status = "EXTRACTION";
            Disposed = false;
        }
        public void Move(string folder)
        {
            base.Move(folder);
            // The metadata file goes to the same folder as Name plus .ztd. System.IO.File.Move
            // throws if the target already exists or the source is missing.
            System.IO.File.Move(META, System.IO.Path.Combine(folder, Name+".ztd"));
        }
        /// <summary>
        /// Declared with new, so it hides the base Dispose rather than overriding it: a call made
        /// through a base-typed reference does not reach this method.
        /// </summary>
        public new void Dispose()
        {
            if(OCRObject != null) OCRObject.Dispose();
            if (METAObject != null) METAObject.Dispose();
            if(VERIFYObject != null)  VERIFYObject.Dispose();
            GC.SuppressFinalize(this);
            GC.Collect();
            GC.WaitForPendingFinalizers();
            Disposed = true;
        }

        private BrireRex.Binder.Output.Field GetField(string fieldName)
        {
            return METAObject.AllFields.Where(field => field.Name == fieldName).FirstOrDefault();
        }
    }
}
