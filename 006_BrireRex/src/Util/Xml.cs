using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Threading;
using System.Security.Cryptography;

namespace BrireRex.Util {
    public class Xml : XmlDocument {
        
        /// <summary>
        /// Computes the content hash
        /// </summary>
        /// <param name="content"></param>
        /// <returns></returns>
        private string Encrypt(string content) {
            // The MD5 digest is Base64-encoded twice. Verify only matches keys produced by this
            // same method.
            using (MD5 md5 = MD5.Create()) {
                var pathHash = md5.ComputeHash(Encoding.UTF8.GetBytes(content));
                return Convert.ToBase64String(Encoding.UTF8.GetBytes(Convert.ToBase64String(pathHash)));
            }
        }

        /// <summary>
        /// Loads the xml document from the specified file.
        /// </summary>
        /// <param name="filename"></param>
        /// <param name="content"></param>
        /// <param name="check"></param>
        public void Load(string filename, string content = null, bool check = true, bool encrypted = true) {

            string xml = string.Empty;
            
            try {
                using(FileStream fs =  new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.Read)) {
                    using(StreamReader sr = new StreamReader(fs, Encoding.UTF8)) {
                        xml = sr.ReadToEnd();
                    }
                }
                
                if(encrypted) {
                    // Encrypted files hold the XML text Base64-encoded twice, so it is decoded
                    // twice.
                    LoadXml(Encoding.UTF8.GetString(Convert.FromBase64String(Encoding.UTF8.GetString(Convert.FromBase64String(xml)))));
                } else {
                    LoadXml(xml);
                }
            }
            catch(Exception e) {
                // A missing file, folder or drive is not waited for; only a file that cannot be read yet is.
                if(e is FileNotFoundException || e is DirectoryNotFoundException || e is DriveNotFoundException) {
                    throw;
                }
                else if(e is IOException) {
                    // Retried every 300 ms for as long as the file keeps raising an IOException.
                    Thread.Sleep(300);
                    Load(filename, content, check, encrypted);
                }
                
                else {	  
                    // Any other failure, such as invalid Base64, falls back to loading the raw
                    // text. If that fails too, the exception propagates.
                    LoadXml(xml);
                }          
            }                
        }
        
        /// <summary>
        /// Saves the xml document to the specified file.
        /// </summary>
        /// <param name="fullpath"></param>
        /// <param name="content"></param>
        /// <param name="encrypt"></param>
        /// <param name="hide"></param>
        public void Save(string fullpath, string content = null, bool encrypt = true, bool hide = false) {

            byte[] encodedText = Encoding.UTF8.GetBytes(InnerXml);

            XmlNode element = GetElementsByTagName(content)?[0] ?? CreateElement(content);

            if (encrypt) {
                if(DocumentElement.Attributes["timestamp"] == null) {
                    DocumentElement.Attributes.Append(CreateAttribute("timestamp"));
                }

                if (DocumentElement.Attributes["key"] == null) {
                    DocumentElement.Attributes.Append(CreateAttribute("key"));
                }

                // The key is the hash of the content element's inner XML plus this timestamp, so
                // Verify(key, innerXml + timestamp) reproduces it.
                string timestamp = DateTime.Now.ToString("yyyyMMddHHmmssffff");
                XmlAttribute attr = DocumentElement.Attributes["timestamp"];
                attr.Value = timestamp;
                
                DocumentElement.Attributes["key"].Value = Encrypt(GetElementsByTagName(content)?[0].InnerXml + timestamp);
            }

            var encoded = Encoding.UTF8.GetString(encodedText);


            // Deleting first lets a file hidden by an earlier save be written again. File.Delete
            // does nothing when the file is absent.
            File.Delete(fullpath);
            if (encrypt) {
                File.WriteAllText(fullpath, encoded, Encoding.UTF8);
            } else {
                base.Save(fullpath);
            }

            // SetAttributes replaces all of the file's attributes with Hidden alone.
            if (hide) File.SetAttributes(fullpath, FileAttributes.Hidden);
        }

        /// <summary>
        /// Verify the content hash
        /// </summary>
        /// <param name="key"></param>
        /// <param name="content"></param>
        /// <returns></returns>
        public bool Verify(string key, string content) {
            // Returns true only when key equals the hash of content.
            if (key != Encrypt(content))
                return false;
            else
                return true;
        }

        /// <summary>
        /// Append new elements to xml document context
        /// </summary>
        /// <param name="context"></param>
        /// <param name="name"></param>
        /// <param name="text"></param>
        /// <returns></returns>
        public XmlElement Tag(XmlDocument context, string name, string text = null) {
            // The element is created by the given document and is not appended anywhere; the
            // caller places it.
            XmlElement element = context.CreateElement(name);
            element.InnerText = text;
            return element;
        }
    }
}
