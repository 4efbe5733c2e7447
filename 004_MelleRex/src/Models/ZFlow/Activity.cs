/*
 * Defines the data shapes for activity records along with their attachments, fields, users,
 * comments and deadlines. Activity and Attachment carry their own remote operations: each method
 * creates a new MelleRex.WebService.Activity for that single call and passes the object itself to
 * it. No connection or other state is shared between calls. The Activity constructor starts every
 * collection empty, so a newly built instance has no null lists.
 */
using System;
using System.Collections.Generic;

namespace MelleRex.Models.ZFlow
{
    public class Attachment
    {
        public int EntityId { get; set; }
        public int ActivityId { get; set; }
        public string Name { get; set; }
        public string Content { get; set; }
        public Uri Link { get; set; }

        /// <summary>
        /// Sends this attachment, including its Link, to the service; Link must be set beforehand
        /// by the caller, because nothing here fills it in.
        /// </summary>
        public void UpdateLinkOnZion()
        {
            new MelleRex.WebService.Activity().UpdateAttachmentLink(this);
        }
    }

    public class Field
    {
        public string Key { get; set; }
        public string Value { get; set; }
    }

    public class User
    {
        public int Id { get; set; }
        public int Name { get; set; }
        public string Email { get; set; }
    }

    public class Activity
    {
        public string Action { get; set; }
        public int EntityId { get; set; }
        public int Id { get; set; }
        public int TypeId { get; set; }
        public string TypeDescription { get; set; }
        public string Client { get; set; }
        public string ClientCode { get; set; }
        public string Sponsor { get; set; }
        public string SponsorEmail { get; set; }
        public string Subject { get; set; }
        /// <summary>
        /// Dates, times and creation stamps are kept as plain strings, and no parsing or format
        /// check happens in this class.
        /// </summary>
        public string Date { get; set; }
        public string DateFinal { get; set; }
        public string Status { get; set; }
        public string Group { get; set; }
        public string DataJuri { get; set; }
        /// <summary>
        /// Nullable, so "no parent" is null rather than 0.
        /// </summary>
        public int? ParentId { get; set; }
        public string ParentDataJuri { get; set; }
        public string ProcessNumber { get; set; }
        public string ProcessURL { get; set; }
        public string CaseURL { get; set; }
        public string Sharepoint { get; set; }
        public string Parecer { get; set; }
        public string Hour { get; set; }
        public string Content { get; set; }
        public string CreatedAt { get; set; }
        public string Priority { get; set; }

        public string EmailTo { get; set; }
        public string EmailSubject { get; set; }
        public string EmailContent { get; set; }
        public string EmailReplyContent { get; set; }
        public string EmailReplaySubject { get; set; }
        public List<Attachment> Attachments { get; set; }
        /// <summary>
        /// Keyed by name. Adding a key that is already present through Add throws, while assigning
        /// through the indexer overwrites the existing value.
        /// </summary>
        public Dictionary<string, string> Fields { get; set; }

        public string Comment { get; set; }
        public string CommentCreateBy { get; set; }
        public List<Comment> Comments { get; set; }
        public List<Deadline> Deadlines { get; set; }

        public int SyncId { get; set; }
        public string SyncCreateAt { get; set; }

        /// <summary>
        /// Sets up empty collections so callers can add items straight away. A setter can still
        /// replace any of them with null later.
        /// </summary>
        public Activity()
        {
            Fields = new Dictionary<string, string>();
            Attachments = new List<Attachment>();
            Comments = new List<Comment>();
            Deadlines = new List<Deadline>();
        }

        /// <summary>
        /// The catch rethrows with a bare throw, which keeps the original stack trace, so callers
        /// see the same exceptions as they would without the try block.
        /// </summary>
        public void createActivity()
        {
            try
            {
               new MelleRex.WebService.Activity().ActivityCreate(this);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public void UpdateActivityUrl()
        {
            new MelleRex.WebService.Activity().UpdateActivityUrl(this);
        }

        /// <summary>
        /// Passes the field name and value as given, and the local Fields dictionary is not updated
        /// by this call.
        /// </summary>
        public void UpdateActivityFieldValue(string name, string value)
        {
            new MelleRex.WebService.Activity().UpdateActivityFieldValue(this, name, value);
        }

        /// <summary>
        /// Forwards the status number unchanged to UpdateActivitySync; the meaning of each number
        /// is decided by the service.
        /// </summary>
        public void UpdateActivitySycn(int syncStatus)
        {
            new MelleRex.WebService.Activity().UpdateActivitySync(this, syncStatus);
        }

        public void CanceledActivity()
        {
            new MelleRex.WebService.Activity().ActivityCanceled(this);

        }

        public void DoneActivity()
        {
            new MelleRex.WebService.Activity().ActivityDone(this);
        }
    }

    /// <summary>
    /// A plain data holder: its ints start at 0 and its strings at null until they are set.
    /// </summary>
    public class Comment
    {
        public int EntityId {get; set; }
        public int ActivityId { get; set; }
        public int CommentId { get; set; }
        public string Value { get; set; }
        public string CreatedAt { get; set; }
        public string CreatedByName { get; set; }
        public string Subject { get; set; }
    }

    /// <summary>
    /// A data holder like Comment. It carries both DeadlineId and ActivityDeadlineId as separate
    /// ints, and its dates are strings.
    /// </summary>
    public class Deadline
    {
        public int EntityId { get; set; }
        public int ActivityId { get; set; }
        public int DeadlineId { get; set; }
        public int ActivityDeadlineId { get; set; }
        public string SponserName { get; set; }
        public string SponserEmail { get; set; }
        public string Pre { get; set; }
        public string Value { get; set; }
        public string CreatedAt { get; set; }
        public string CreatedByName { get; set; }
        public string CreatedByEmail { get; set; }
        public string Subject { get; set; }
    }
}
