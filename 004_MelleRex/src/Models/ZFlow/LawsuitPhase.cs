/*
 * Holds one LawsuitPhase record behind pass-through properties. UpdateUrl and UpdateSycn each
 * create a new MelleRex.WebService.LawsuitPhase and pass this object to it. Apart from creating an
 * empty Fields dictionary, the constructor leaves every value at its default.
 */
using System;
using System.Collections.Generic;

namespace MelleRex.Models.ZFlow
{
    public class LawsuitPhase
    {
        private int entityId;
        private int clientId;
        private int fieldOfLawId;
        private int lawsuitId;
        private int id;
        /// <summary>
        /// Defaults to DateTime.MinValue until it is assigned.
        /// </summary>
        private DateTime openingDate;
        private string number;
        /// <summary>
        /// Defaults to false; nothing in this class keeps the Current flag in step across other
        /// phases.
        /// </summary>
        private bool current;
        private string type;
        private string accountable;
        private Dictionary<string, string> fields;
        private string link;
        private string parentLink;
        private int syncId;
        private string syncAction;

        public int EntityId { get => entityId; set => entityId = value; }
        public int ClientId { get => clientId; set => clientId = value; }
        public int FieldOfLawId { get => fieldOfLawId; set => fieldOfLawId = value; }
        public int LawsuitId { get => lawsuitId; set => lawsuitId = value; }
        public int Id { get => id; set => id = value; }
        public DateTime OpeningDate { get => openingDate; set => openingDate = value; }
        public string Number { get => number; set => number = value; }
        public bool Current { get => current; set => current = value; }
        public string Type { get => type; set => type = value; }
        public string Accountable { get => accountable; set => accountable = value; }
        public Dictionary<string, string> Fields { get => fields; set => fields = value; }
        public string Link { get => link; set => link = value; }
        public string ParentLink { get => parentLink; set => parentLink = value; }
        public int SyncId { get => syncId; set => syncId = value; }
        public string SyncAction { get => syncAction; set => syncAction = value; }

        public LawsuitPhase()
        {
            Fields = new Dictionary<string, string>();
        }

        public void UpdateUrl()
        {
            new MelleRex.WebService.LawsuitPhase().UpdateUrl(this);
        }

        /// <summary>
        /// Sends the status number as given; its meaning belongs to the service.
        /// </summary>
        public void UpdateSycn(int syncStatus)
        {
            new MelleRex.WebService.LawsuitPhase().UpdateSync(this, syncStatus);
        }
    }
}
