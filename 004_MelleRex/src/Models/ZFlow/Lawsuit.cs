/*
 * Holds one lawsuit record as private fields behind pass-through properties, plus two remote
 * calls. UpdateUrl and UpdateSycn each create a new MelleRex.WebService.Lawsuit and pass this
 * object to it, so every property the service reads must be set first. The constructor only
 * creates an empty Fields dictionary; Adverse stays null until it is assigned.
 */
using System;
using System.Collections.Generic;

namespace MelleRex.Models.ZFlow
{
    public class Lawsuit
    {
        private int entityId;
        private int clientId;
        private int fieldOfLawId;
        private int id;
        private int entityFieldOfLawSubGroupId;
        /// <summary>
        /// Both dates are plain strings here, while LawsuitDemand and LawsuitPhase hold OpeningDate
        /// as a DateTime.
        /// </summary>
        private string openingDate;
        private string distributionDate;
        private string folderNumber;
        private bool physical;
        private string client;
        private string accountable;
        private string fieldOfLaw;
        private string subject;
        private Adverse adverse;
        private string link;
        private string syncAction;
        /// <summary>
        /// A string in this class, while the other lawsuit types hold SyncId as an int.
        /// </summary>
        private string syncId;
        private int commentId;
        /// <summary>
        /// Defaults to DateTime.MinValue until it is set.
        /// </summary>
        private DateTime syncCreatedAt;
        private Dictionary<string, string> fields;

        public int EntityId { get => entityId; set => entityId = value; }
        public int ClientId { get => clientId; set => clientId = value; }
        public int FieldOfLawId { get => fieldOfLawId; set => fieldOfLawId = value; }
        public int Id { get => id; set => id = value; }
        public int EntityFieldOfLawSubGroupId { get => entityFieldOfLawSubGroupId; set => entityFieldOfLawSubGroupId = value; }
        public string OpeningDate { get => openingDate; set => openingDate = value; }
        public string DistributionDate { get => distributionDate; set => distributionDate = value; }
        public string FolderNumber { get => folderNumber; set => folderNumber = value; }
        public bool Physical { get => physical; set => physical = value; }
        public string Client { get => client; set => client = value; }
        public string Accountable { get => accountable; set => accountable = value; }
        public string FieldOfLaw { get => fieldOfLaw; set => fieldOfLaw = value; }
        public string Subject { get => subject; set => subject = value; }
        public Adverse Adverse { get => adverse; set => adverse = value; }
        public string Link { get => link; set => link = value; }
        public string SyncAction { get => syncAction; set => syncAction = value; }
        public string SyncId { get => syncId; set => syncId = value; }
        public int CommentId { get => commentId; set => commentId = value; }
        public DateTime SyncCreatedAt { get => syncCreatedAt; set => syncCreatedAt = value; }
        public Dictionary<string, string> Fields { get => fields; set => fields = value; }

        public Lawsuit()
        {
            Fields = new Dictionary<string, string>();
        }

        public void UpdateUrl()
        {
            new MelleRex.WebService.Lawsuit().UpdateUrl(this);
        }

        /// <summary>
        /// Passes the status number straight to UpdateSync; its meaning is decided by the service.
        /// </summary>
        public void UpdateSycn(int syncStatus)
        {
            new MelleRex.WebService.Lawsuit().UpdateSync(this, syncStatus);
        }
    }
}
