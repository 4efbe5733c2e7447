/*
 * Builds relative API routes for the workflow service. Each property formats a path with the fixed
 * entity id, and the result is joined with UrlApi. Routes are grouped by record kind: lawsuits,
 * phases, progress entries, demands, deposits and activities. Each of the five lawsuit groups
 * pairs a ...ToSync fetch with Update...Link and Update...Sync calls.
 */
namespace MelleRex.Persistence
{
    internal class WSProperties
    {
        /// <summary>
        /// This value fills the {0} segment of every route; for example, LawsuitsToSync yields
        /// "lawsuit/3/LawsuitsToSync". It is static and not readonly, so a change reaches every
        /// route on its next read.
        /// </summary>
        static int entity_id = 3;

        /// <summary>
        /// The token does not appear in any route built here.
        /// </summary>
        internal static string Token = "<API_TOKEN>";
        /// <summary>
        /// The appSettings key "UrlApi" (App.config) points the API at another address; without it
        /// the default below is used.
        /// </summary>
        internal static string UrlApi { get; set; } = System.Configuration.ConfigurationManager.AppSettings["UrlApi"] ?? "http://zflow.workflow.example/api/";

        /// <summary>
        /// The routes are relative with no leading slash. Appended to the default UrlApi, which
        /// ends in "/", this one gives ".../api/lawsuit/3/LawsuitsToSync".
        /// </summary>
        internal static string LawsuitsToSync { get { return string.Format("lawsuit/{0}/LawsuitsToSync", entity_id); } }
        internal static string UpdateLawsuitLink { get { return string.Format("lawsuit/{0}/UpdateLawsuitLink", entity_id); } }
        internal static string UpdateLawsuitSync { get { return string.Format("lawsuit/{0}/UpdateLawsuitSync", entity_id); } }

        internal static string LawsuitPhasesToSync { get { return string.Format("lawsuit/{0}/LawsuitPhasesToSync", entity_id); } }
        internal static string UpdateLawsuitPhaseLink { get { return string.Format("lawsuit/{0}/UpdateLawsuitPhaseLink", entity_id); } }
        internal static string UpdateLawsuitPhaseSync { get { return string.Format("lawsuit/{0}/UpdateLawsuitPhaseSync", entity_id); } }

        internal static string LawsuitPhaseProgressToSync { get { return string.Format("lawsuit/{0}/LawsuitPhaseProgressToSync", entity_id); } }
        internal static string UpdateLawsuitPhaseProgressLink { get { return string.Format("lawsuit/{0}/UpdateLawsuitPhaseProgressLink", entity_id); } }
        internal static string UpdateLawsuitPhaseProgressSync { get { return string.Format("lawsuit/{0}/UpdateLawsuitPhaseProgressSync", entity_id); } }

        internal static string LawsuitDemandsToSync { get { return string.Format("lawsuit/{0}/LawsuitDemandsToSync", entity_id); } }
        internal static string UpdateLawsuitDemandLink { get { return string.Format("lawsuit/{0}/UpdateLawsuitDemandLink", entity_id); } }
        internal static string UpdateLawsuitDemandSync { get { return string.Format("lawsuit/{0}/UpdateLawsuitDemandSync", entity_id); } }

        internal static string LawsuitDepositsToSync { get { return string.Format("lawsuit/{0}/LawsuitDepositsToSync", entity_id); } }
        internal static string UpdateLawsuitDepositLink { get { return string.Format("lawsuit/{0}/UpdateLawsuitDepositLink", entity_id); } }
        internal static string UpdateLawsuitDepositSync { get { return string.Format("lawsuit/{0}/UpdateLawsuitDepositSync", entity_id); } }

        /// <summary>
        /// The activity routes break the lawsuit pattern: besides create and sync fetches, they
        /// include endpoints for canceling, responsible availability and completion.
        /// </summary>
        internal static string ActivityCreate { get { return string.Format("activity/{0}/ActivityCreate", entity_id); } }
        /// <summary>
        /// Unlike its neighbours, this route sits under "updater/" rather than "activity/".
        /// </summary>
        internal static string ActivitiesToSync { get { return string.Format("updater/{0}/Test_ActivitiesToSync", entity_id); } }
        internal static string ActivitiesToCanceling { get { return string.Format("activity/{0}/ActivitiesToCanceling", entity_id); } }
        internal static string ActivitiesToCreateDataJuri { get { return string.Format("activity/{0}/ActivitiesToCreateDataJuri", entity_id); } }

        /// <summary>
        /// These update routes write results back to an activity: its URL, a field value, a case
        /// URL, its sync state or an attachment link.
        /// </summary>
        internal static string UpdateActivityUrl { get { return string.Format("activity/{0}/UpdateActivityUrl", entity_id); } }
        internal static string UpdateActivityFieldValue { get { return string.Format("activity/{0}/UpdateActivityFieldValue", entity_id); } }
        internal static string UpdateActivityCaseUrl { get { return string.Format("activity/{0}/UpdateActivityCaseUrl", entity_id); } }
        internal static string UpdateActivitySync { get { return string.Format("activity/{0}/UpdateActivitySync", entity_id); } }
        internal static string UpdateAttachmentLink { get { return string.Format("activity/{0}/UpdateAttachmentLink", entity_id); } }
        internal static string CheckResponsibleAvailability { get { return string.Format("activity/{0}/CheckResponsibleAvailability", entity_id); } }
        internal static string ActivityCanceled { get { return string.Format("activity/{0}/ActivityCanceled", entity_id); } }
        internal static string ActivityDone { get { return string.Format("activity/{0}/ActivityDone", entity_id); } }
    }
}
