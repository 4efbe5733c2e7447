/*
 * Holds one LawsuitDemand record behind pass-through properties. UpdateUrl and UpdateSycn each
 * create a new MelleRex.WebService.LawsuitDemand and send this object to it. The constructor only
 * starts Fields as an empty dictionary.
 */
using System;
using System.Collections.Generic;

namespace MelleRex.Models.ZFlow
{
    public class LawsuitDemand
    {
        private int entityId;
        private int clientId;
        private int fieldOfLawId;
        private int lawsuitId;
        private int id;
        /// <summary>
        /// A DateTime that defaults to DateTime.MinValue when it is never set.
        /// </summary>
        private DateTime openingDate;
        private string accountable;
        private Dictionary<string, string> fields;
        private string link;
        private string parentLink;
        /// <summary>
        /// An int, so an unset value reads as 0.
        /// </summary>
        private int syncId;
        private string syncAction;

        public int EntityId { get => entityId; set => entityId = value; }
        public int ClientId { get => clientId; set => clientId = value; }
        public int FieldOfLawId { get => fieldOfLawId; set => fieldOfLawId = value; }
        public int LawsuitId { get => lawsuitId; set => lawsuitId = value; }
        public int Id { get => id; set => id = value; }
        public DateTime OpeningDate { get => openingDate; set => openingDate = value; }
        public string Accountable { get => accountable; set => accountable = value; }
        public Dictionary<string, string> Fields { get => fields; set => fields = value; }
        public string Link { get => link; set => link = value; }
        public string ParentLink { get => parentLink; set => parentLink = value; }
        public int SyncId { get => syncId; set => syncId = value; }
        public string SyncAction { get => syncAction; set => syncAction = value; }

        public LawsuitDemand()
        {
            Fields = new Dictionary<string, string>();
        }

        public void UpdateUrl()
        {
            new MelleRex.WebService.LawsuitDemand().UpdateUrl(this);
        }

        /// <summary>
        /// Forwards the status number unchanged to the service.
        /// </summary>
        public void UpdateSycn(int syncStatus)
        {
            new MelleRex.WebService.LawsuitDemand().UpdateSync(this, syncStatus);
        }
    }
}
