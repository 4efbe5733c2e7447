using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using BrireRex.Util;

namespace BrireRex.Binder.Output {
    /// <summary>
    /// Captured document: a status and an ordered list of pages, each holding its found fields.
    /// </summary>
    public class Document : Xml, IDisposable {
		private const string MAINTAG = "Document";
		public string FileName { get; set; }
		public string Status { get; set; }
		private string path;
		private List<Page> pages;
		public void Dispose() {
			if(pages != null) { 
				foreach (Page page in pages) page.Dispose();
			}
			GC.SuppressFinalize(this);
		}
		public List<Page> Pages { get => this.pages; }
		/// <summary>
		/// Gives clones of the fields, so changes to the list do not reach the pages.
		/// </summary>
		public List<Field> AllFields {
			get {
				List<Field> fields = new List<Field>();
				this.pages.ForEach(page => {
					fields.AddRange(page.SearchElements.Select(f => f.Clone()).ToList());
				});
				return fields;
			}
		}
		/// <summary>
		/// The page number is a position in the list, starting at zero, not Page.Index.
		/// </summary>
		public List<Field> GetFieldsAtPage(int page) {
			return this.pages[page].SearchElements.Select(f => f.Clone()).ToList();
		}
		/// <summary>
		/// Cria uma nova instância de Document
		/// </summary>
		public Document() {
			pages = new List<Page>();
		}
		/// <summary>
		/// Cria uma nova instância de Document considerando o caminho e as páginas processadas.
		/// </summary>
		/// <param name="path">Caminho do documento de entrada</param>
		/// <param name="pages">Coleção de páginas do documento</param>
		public Document(string path, List<Page> pages) : this(path, true) {
			this.pages = pages;
		}
		/// <summary>
		/// Cria uma nova instância de Document carregando o arquivo xml.
		/// </summary>
		/// <param name="xmlPath">Caminho do arquivo xml</param>
		public Document(string xmlPath, bool encrypted = true) {
			this.path= xmlPath;
			this.FileName = System.IO.Path.GetFileNameWithoutExtension(xmlPath);
			// The file is loaded decrypted only when encrypted is true.
			this.Load(xmlPath, MAINTAG, encrypted, encrypted);
			XmlNode main = GetElementsByTagName(MAINTAG).Item(0);
			// A missing Status attribute becomes an empty string.
			this.Status = main.Attributes["Status"]?.Value ?? string.Empty;
			this.pages = new List<Page>();
			foreach (XmlElement page in this.GetElementsByTagName("page")) {
				this.pages.Add(new Page(page));
			}
		}
		/// <summary>
		/// Salva o documento processado em um arquivo xml
		/// </summary>
		/// <param name="path">Caminho de saída do arquivo xml</param>
		public void Save(string path, bool encripty = true, bool hide = true) {
			// Adding a second declaration throws when one is already there, and that error is
			// ignored.
			try { this.AppendChild(this.CreateXmlDeclaration("1.0", "UTF-8", "yes")); }
			catch { }
			// Reuses the loaded root when there is one; RemoveAll also clears its attributes, so
			// Status is set again below.
			XmlNode root = GetElementsByTagName(MAINTAG).Item(0) ?? this.CreateElement(MAINTAG);
			root.RemoveAll();
			if(root.Attributes["Status"] == null) ((XmlElement)root).SetAttribute("Status", this.Status);
			else root.Attributes["Status"].Value = this.Status;
			// Pages are written sorted by Index, whatever order they are held in.
			this.pages.OrderBy(page => page.Index).ToList().ForEach(page => {
				root.AppendChild(page.Export(this));
			});
			this.AppendChild(root);
			this.Save(path, MAINTAG, encripty, hide);
		}
		/// <summary>
		/// Salva o documento no caminho de onde foi carregado
		/// </summary>
		public void Save(bool encripty = true, bool hide = true) {
			this.Save(path, encripty, hide);
		}
		public Document Copy() {
			// The copy loads the file at path again and is given cloned pages.
			return new Document(this.path, this.Pages.Select(p => p.Clone()).ToList());
		}
	}
}
