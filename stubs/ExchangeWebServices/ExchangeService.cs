// Stand-in for the EWS Managed API (Microsoft.Exchange.WebServices.Data): only what MelleRex's
// FenrelorOutlookManager calls. The mailbox is a local folder: a file:// service Url names its root
// (otherwise %TEMP%\ExchangeWebServices), with one subfolder per impersonated user and per well-known folder.
// Save() writes the message as <id>.eml to Drafts; SendAndSaveCopy() moves it to SentItems and drops a copy
// in the Pickup folder for delivery.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Microsoft.Exchange.WebServices.Data
{
    /// <summary>
    /// Messages are found by file name alone: FolderPath creates the user's folder (named "mailbox"
    /// when no user is impersonated) on each call, FindItems lists its .eml files sorted only by
    /// write time, and Item.Locate looks for an id in Drafts, then SentItems, then Inbox, throwing
    /// when none holds it.
    /// </summary>
    public enum WellKnownFolderName { Inbox, Drafts, SentItems }
    public enum SortDirection { Ascending, Descending }
    public enum BasePropertySet { IdOnly, FirstClassProperties }
    public enum ConnectingIdType { SmtpAddress }

    public class ExchangeCredentials { }
    public class OAuthCredentials : ExchangeCredentials
    {
        public string Token;
        public OAuthCredentials(string token) { Token = token; }
    }
    public class ImpersonatedUserId
    {
        public ConnectingIdType IdType; public string Id;
        public ImpersonatedUserId(ConnectingIdType idType, string id) { IdType = idType; Id = id; }
    }

    public class ExchangeService
    {
        public Uri Url { get; set; }
        public ExchangeCredentials Credentials { get; set; }
        public ImpersonatedUserId ImpersonatedUserId { get; set; }
        public IDictionary<string, string> HttpHeaders { get; } = new Dictionary<string, string>();

        internal string FolderPath(string folder)
        {
            string root = Url != null && Url.IsFile ? Url.LocalPath : Path.Combine(Path.GetTempPath(), "ExchangeWebServices");
            string path = Path.Combine(root, ImpersonatedUserId?.Id ?? "mailbox", folder);
            Directory.CreateDirectory(path);
            return path;
        }

        public FindItemsResults<Item> FindItems(WellKnownFolderName folder, ItemView view) => FindItems(folder, null, view);

        public FindItemsResults<Item> FindItems(WellKnownFolderName folder, SearchFilter filter, ItemView view)
        {
            IEnumerable<FileInfo> files = new DirectoryInfo(FolderPath(folder.ToString())).GetFiles("*.eml");
            // Only the received time is kept by the store (the file's write time).
            foreach (var order in view.OrderBy.Where(o => o.Key == ItemSchema.DateTimeReceived))
                files = order.Value == SortDirection.Ascending ? files.OrderBy(f => f.LastWriteTimeUtc) : files.OrderByDescending(f => f.LastWriteTimeUtc);
            // Unlike EWS, found messages carry only an Id: Subject, Body and recipients stay
            // empty, and the view's PropertySet is ignored.
            var items = files.Select(f => (Item)new EmailMessage(this) { Id = new ItemId(Path.GetFileNameWithoutExtension(f.Name)) })
                .Where(i => filter == null || filter.Matches(i)).Take(view.PageSize).ToList();
            return new FindItemsResults<Item>(items);
        }
    }

    public class PropertyDefinition { internal string Name; internal PropertyDefinition(string name) { Name = name; } }
    public static class ItemSchema
    {
        public static readonly PropertyDefinition Id = new PropertyDefinition("Id");
        public static readonly PropertyDefinition DateTimeReceived = new PropertyDefinition("DateTimeReceived");
        public static readonly PropertyDefinition MimeContent = new PropertyDefinition("MimeContent");
    }
    public static class EmailMessageSchema
    {
        public static readonly PropertyDefinition IsRead = new PropertyDefinition("IsRead");
    }

    public class PropertySet
    {
        /// <summary>
        /// Both constructors ignore their arguments, so no property set changes what is loaded,
        /// unlike EWS; Load always gives just MimeContent.
        /// </summary>
        public PropertySet(BasePropertySet basePropertySet) { }
        public PropertySet(params PropertyDefinition[] properties) { }
    }

    public abstract class SearchFilter
    {
        internal abstract bool Matches(Item item);
        public class IsEqualTo : SearchFilter
        {
            private readonly PropertyDefinition property; private readonly object value;
            public IsEqualTo(PropertyDefinition property, object value) { this.property = property; this.value = value; }
            // Nothing in this store marks a message read.
            internal override bool Matches(Item item) => property == EmailMessageSchema.IsRead && Equals(value, false);
        }
    }

    public class OrderByCollection : List<KeyValuePair<PropertyDefinition, SortDirection>>
    {
        public void Add(PropertyDefinition property, SortDirection direction) => Add(new KeyValuePair<PropertyDefinition, SortDirection>(property, direction));
    }
    public class ItemView
    {
        public int PageSize;
        public OrderByCollection OrderBy { get; } = new OrderByCollection();
        public PropertySet PropertySet { get; set; }
        public ItemView(int pageSize) { PageSize = pageSize; }
    }

    public class FindItemsResults<T> : IEnumerable<T>
    {
        private readonly List<T> items;
        internal FindItemsResults(List<T> items) { this.items = items; }
        public IEnumerator<T> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();
    }

    public class ItemId
    {
        public string UniqueId { get; }
        public ItemId(string uniqueId) { UniqueId = uniqueId; }
        public static implicit operator ItemId(string uniqueId) => new ItemId(uniqueId);
    }
    public class MimeContent { public byte[] Content { get; set; } }
    public class MessageBody
    {
        public string Text;
        public static implicit operator MessageBody(string text) => new MessageBody { Text = text };
    }

    public abstract class Item
    {
        protected readonly ExchangeService Service;
        protected Item(ExchangeService service) { Service = service; }
        public ItemId Id { get; internal set; }
        public MimeContent MimeContent { get; private set; }

        internal string Locate() => new[] { WellKnownFolderName.Drafts, WellKnownFolderName.SentItems, WellKnownFolderName.Inbox }
            .Select(f => Path.Combine(Service.FolderPath(f.ToString()), Id.UniqueId + ".eml")).FirstOrDefault(System.IO.File.Exists)
            ?? throw new InvalidOperationException("The specified object was not found in the store: " + Id.UniqueId);

        public void Load(PropertySet propertySet) => MimeContent = new MimeContent { Content = System.IO.File.ReadAllBytes(Locate()) };
    }

    public class EmailMessage : Item
    {
        public string Subject { get; set; }
        public MessageBody Body { get; set; }
        public List<string> ToRecipients { get; } = new List<string>();
        public EmailMessage(ExchangeService service) : base(service) { }

        /// <summary>
        /// EWS Bind loads the message's first-class properties; this one only checks that the file
        /// exists.
        /// </summary>
        public static EmailMessage Bind(ExchangeService service, ItemId id)
        {
            var message = new EmailMessage(service) { Id = id };
            message.Locate();
            return message;
        }

        public void Save()
        {
            if (Id == null) Id = new ItemId(Guid.NewGuid().ToString("N"));
            string mime = $"To: {string.Join(", ", ToRecipients)}\r\nSubject: {Subject}\r\nDate: {DateTime.Now:R}\r\nContent-Type: text/html; charset=utf-8\r\n\r\n{Body?.Text}";
            System.IO.File.WriteAllText(Path.Combine(Service.FolderPath(WellKnownFolderName.Drafts.ToString()), Id.UniqueId + ".eml"), mime, Encoding.UTF8);
        }

        public void SendAndSaveCopy()
        {
            if (ToRecipients.Count == 0) throw new InvalidOperationException("At least one recipient is required.");
            Save();
            string draft = Path.Combine(Service.FolderPath(WellKnownFolderName.Drafts.ToString()), Id.UniqueId + ".eml");
            System.IO.File.Copy(draft, Path.Combine(Service.FolderPath("Pickup"), Id.UniqueId + ".eml"), true);
            string sent = Path.Combine(Service.FolderPath(WellKnownFolderName.SentItems.ToString()), Id.UniqueId + ".eml");
            if (System.IO.File.Exists(sent)) System.IO.File.Delete(sent);
            System.IO.File.Move(draft, sent);
        }
    }
}
