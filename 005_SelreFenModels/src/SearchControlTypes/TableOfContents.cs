using System;

namespace SelreFen.Models.SearchControlTypes
{
    /// <summary>
    /// Rule "TableOfContents": the element is a table whose cells become one field per row and
    /// column.
    /// </summary>
    [Serializable]
    public class TableOfContents : ISearchControl
    {
        public string Rule
        {
            get { return "TableOfContents";}
        }
    }
}
