/*
 * Content type "StaticText"; Verify accepts all strings, returning true without inspecting them.
 */
using System;

namespace SelreFen.Models.SearchContentTypes
{
    [Serializable]
    public class StaticTextType : IContentType
    {
        public string Type
        {
            get { return "StaticText"; }
        }

        public bool Verify(string value)
        {
            return true;
        }
    }
}
