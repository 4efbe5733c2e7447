/*
 * Search mode whose Mode property always returns "BetweenTextVertical".
 */
namespace SelreFen.Models.SearchModes
{
    public class BetweenTextVertical : ISearchMode
    {
        public string Mode {
            get { return "BetweenTextVertical"; }
        }
    }
}
