/*
 * Models one step of a source workflow. It is read from an Action XML node with its nested
 * InnerActions, ResultTrue and ResultFalse lists, and AppendTo writes it back in a form the XML
 * constructor reads again. ReplaceWithDictionary and ReplaceValue turn a template string into a
 * value by filling {key} placeholders from a dictionary. For two date-input selectors they shift
 * dates by business days depending on SearchElements.Fields.Tipo, and they cut the result to
 * MaxLength when it is above zero. ReplaceValue also expands $_Now tokens, and both rely on
 * getBusinessDay for the day stepping.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;

namespace MelleRex.Models.Source
{
    public class Action
    {
        public string Name { get; set; }
        public string Type { get; set; }
        public string Check { get; set; }
        public string Regex { get; set; }
        public string Replace { get; set; }
        public string Attribute { get; set; }
        public int MaxLength { get; set; }
        public int Index { get; set; }
        public bool Wait { get; set; }
        public bool Initialize { get; set; }
        public List<Action> InnerActions { get; set; }
        public List<Action> ResultTrue { get; set; }
        public List<Action> ResultFalse { get; set; }

        private string where;
        public string Where { get => where; set => where = value; }
        
        private string value;
        public string Value { get => value; set => this.value = value; }

        public Action()
        {
            // Sets Initialize to true but leaves Wait false and Index 0. The XML constructor does
            // the reverse: it gives Wait true and Index -1 when they are absent and leaves
            // Initialize false. AppendTo therefore writes Wait="False" and Index="0" for an action
            // built here.
            Initialize = true;
            InnerActions = new List<Action>();
            ResultTrue = new List<Action>();
            ResultFalse = new List<Action>();
        }
        public Action(XmlNode node)
        {
            try
            {
                Name = node.Attributes["Name"]?.Value;
                Type = node.Attributes["Type"]?.Value;
                Where = node.Attributes["Where"]?.Value;
                Check = node.Attributes["Check"]?.Value;
                Regex = node.Attributes["Regex"]?.Value;
                Replace = node.Attributes["Replace"]?.Value;
                Attribute = node.Attributes["Attribute"]?.Value;
                // Int32.Parse or Boolean.Parse throws on a malformed MaxLength, Index or Wait. The
                // catch below rethrows any failure as a plain Exception carrying only the original
                // message.
                MaxLength = node.Attributes["MaxLength"] != null ? Int32.Parse(node.Attributes["MaxLength"]?.Value) : 0;
                // The stored Value has any literal "&amp;" turned back into "&".
                Value = node.Attributes["Value"]?.Value.Replace("&amp;","&");
                Index = node.Attributes["Index"] != null ? Int32.Parse(node.Attributes["Index"].Value) : -1;
                Wait = node.Attributes["Wait"] != null ? Boolean.Parse(node.Attributes["Wait"].Value) : true;

                // Inner actions are direct "Action" children, or sit under "Loop" as AppendTo
                // writes them.
                InnerActions = new List<Action>();
                foreach (XmlNode innerAction in node.SelectNodes("Action|Loop/Action"))
                {
                    InnerActions.Add(new Action(innerAction));
                }
                ResultTrue = new List<Action>();
                foreach (XmlNode innerAction in node.SelectNodes("ResultTrue/Action"))
                {
                    ResultTrue.Add(new Action(innerAction));
                }
                ResultFalse = new List<Action>();
                foreach (XmlNode resultFalse in node.SelectNodes("ResultFalse/Action"))
                {
                    ResultFalse.Add(new Action(resultFalse));
                }
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
        }
        public XmlElement AppendTo(XmlDocument doc)
        {
            XmlElement action = doc.CreateElement("Action");
            if (Name != null) action.SetAttribute("Name", Name);
            if (Type != null) action.SetAttribute("Type", Type);
            if (Where != null) action.SetAttribute("Where", Where);
            if (Check != null) action.SetAttribute("Check", Check);
            if (Regex != null) action.SetAttribute("Regex", Regex);
            if (Replace != null) action.SetAttribute("Replace", Replace);
            if (Attribute != null) action.SetAttribute("Attribute", Attribute);
            if (Value != null) action.SetAttribute("Value", Value);
            if (MaxLength > 0) action.SetAttribute("MaxLength", MaxLength.ToString());
            if (!Wait) action.SetAttribute("Wait", Wait.ToString());
            if (Index >= 0) action.SetAttribute("Index", Index.ToString());

            if (InnerActions.Count > 0)
            {
                // Inner actions are written under "Loop", which the constructor reads back as well.
                XmlElement eLoop = doc.CreateElement("Loop");
                InnerActions.ForEach(innerAction =>
                {
                    eLoop.AppendChild(innerAction.AppendTo(doc));
                });
                action.AppendChild(eLoop);
            }

            if (ResultTrue.Count > 0)
            {
                XmlElement resultTrue = doc.CreateElement("ResultTrue");
                ResultTrue.ForEach(innerAction =>
                {
                    resultTrue.AppendChild(innerAction.AppendTo(doc));
                });
                action.AppendChild(resultTrue);
            }

            if (ResultFalse.Count > 0)
            {
                XmlElement resultFalse = doc.CreateElement("ResultFalse");
                ResultFalse.ForEach(innerAction =>
                {
                    resultFalse.AppendChild(innerAction.AppendTo(doc));
                });
                action.AppendChild(resultFalse);
            }

            return action;
        }
        public String ReplaceWithDictionary(String value, Dictionary<string,string> dictionaryValues)
        {
            string valueResult = value;
            System.Text.RegularExpressions.Regex.Matches(value, @"\{[^\}]*\}").Cast<Match>().Select(m => m.Value).ToList().ForEach(part =>
            {
                // Trimming '{' and then '}' turns "{Num}" into the key "Num".
                string replace = part.Trim('{').Trim('}');
                string toAdd = string.Empty;
                if (dictionaryValues.ContainsKey(replace))
                {
                    // For Where input[id=data_da_disponibilizStr] with Tipo "Publicação", the date
                    // moves one business day back. For input[id=data_de_publicacaoStr] with Tipo
                    // "Disponibilização" or "Divulgação", it moves one forward. Both checks read
                    // the SearchElements.Fields.Tipo entry, which must be present, and
                    // DateTime.Parse must accept the value.
                    if (Where == "input[id=data_da_disponibilizStr]" && dictionaryValues["SearchElements.Fields.Tipo"] == "Publicação")
                    {
                        toAdd += getBusinessDay(DateTime.Parse(dictionaryValues[replace]), -1).ToString("dd/MM/yyyy");
                    }
                    else if (Where == "input[id=data_de_publicacaoStr]" && (dictionaryValues["SearchElements.Fields.Tipo"] == "Disponibilização" || dictionaryValues["SearchElements.Fields.Tipo"] == "Divulgação"))
                    {
                        toAdd += getBusinessDay(DateTime.Parse(dictionaryValues[replace]), 1).ToString("dd/MM/yyyy");
                    }
                    else
                    {
                        toAdd += dictionaryValues[replace];
                    }

                    if (Replace != null)
                    {
                        // Replace holds ';'-separated rules of the form pattern,replacement,
                        // applied in order as regular expressions. A rule with no comma makes
                        // rules[1] throw IndexOutOfRangeException. For example, Replace="-,"
                        // removes every hyphen.
                        Replace.Split(';').ToList().ForEach(x =>
                        {
                            string[] rules = x.Split(',');
                            toAdd = System.Text.RegularExpressions.Regex.Replace(toAdd, rules[0], rules[1]);
                        });
                    }
                }
                // A placeholder whose key is not in the dictionary is replaced by an empty string,
                // so "Nº {A}/{B}" with only A = "12" gives "Nº 12/".
                valueResult = valueResult.Replace(part, toAdd.Replace("&gt;", ">"));
            });
            // An empty result falls back to the template itself, and MaxLength then keeps at most
            // that many leading characters.
            valueResult = valueResult != string.Empty ? valueResult : value;

            return MaxLength > 0 ? valueResult.Substring(0, Math.Min(valueResult.Length, MaxLength)) : valueResult;
        }
        public string ReplaceValue(String value, Dictionary<string, string> dictionaryValues)
        {
            string valueResult = string.Empty;
            // The pattern matches either a whole {…} token or a run of letters, digits and the
            // characters _ % @ - . / : ? = & ;. Its leading class repeats zero times and matches
            // nothing. Only matched pieces are joined, so other characters are dropped: "a b,c"
            // yields "abc".
            System.Text.RegularExpressions.Regex.Matches(value, @"\{[^\}]*\}|([:=\[\(\{]{0}[a-zA-Z0-9_%@\-\.\/:?=&;]{1,})").Cast<Match>().Select(m => m.Value).ToList().ForEach(part =>
            {
                string replace = part.Trim('{').Trim('}');
                string toAdd = string.Empty;

                // Only a braced token can reach this branch, since $ is outside the plain run's
                // character set. "$_Now" gives today's date, and "$_Now.2" gives two business days
                // ahead. "$_Now>=12?1:2" gives one business day ahead when the current hour is at
                // least 12, and two otherwise.
                if (System.Text.RegularExpressions.Regex.IsMatch(replace, @"\$_Now"))
                {
                    DateTime dateTime = DateTime.Now;
                    int daytoSum = 0;
                    var tryparse = replace.Split('?');
                    if (tryparse.Count() == 1)
                    {
                        if (System.Text.RegularExpressions.Regex.IsMatch(tryparse[0], @"\."))
                        {
                            daytoSum = Int32.Parse(replace.Split('.').Last());
                        }
                    }
                    else
                    {
                        // The first run of comparison characters is taken as the operator, so
                        // "$_Now<12" yields "<" with hour 12. The part after '?' must hold two day
                        // counts separated by ':'.
                        string comparison = System.Text.RegularExpressions.Regex.Matches(tryparse[0], @"([!=<>]{1,2}[<>=]?)").Cast<Match>().Select(match => match.Value).First();
                        string[] op = tryparse[0].Split(new string[] { comparison }, StringSplitOptions.RemoveEmptyEntries);

                        int hour = Int32.Parse(op[1]);
                        string[] daysToAdd = tryparse[1].Split(':');

                        if (comparison == "==" && dateTime.Hour == hour || comparison == "!=" && dateTime.Hour != hour || comparison == "<=" && dateTime.Hour <= hour || comparison == ">=" && dateTime.Hour >= hour || comparison == ">" && dateTime.Hour > hour || comparison == "<" && dateTime.Hour < hour)
                        {
                            daytoSum = Int32.Parse(daysToAdd[0]);
                        }
                        else
                        {
                            daytoSum = Int32.Parse(daysToAdd[1]);
                        }
                    }

                    // A count of zero keeps today unchanged; any other count goes through
                    // getBusinessDay from the current moment.
                    toAdd = daytoSum == 0 ? dateTime.ToString("dd/MM/yyyy") : getBusinessDay(DateTime.Now, daytoSum).ToString("dd/MM/yyyy");
                }

                // A dictionary hit is appended after any $_Now date, with the same selector-based
                // date shifts as ReplaceWithDictionary.
                if (dictionaryValues.ContainsKey(replace))
                {
                    if (Where == "input[id=data_da_disponibilizStr]" && dictionaryValues["SearchElements.Fields.Tipo"] == "Publicação")
                    {
                        toAdd += getBusinessDay(DateTime.Parse(dictionaryValues[replace]), -1).ToString("dd/MM/yyyy");
                    }
                    else if (Where == "input[id=data_de_publicacaoStr]" && (dictionaryValues["SearchElements.Fields.Tipo"] == "Disponibilização" || dictionaryValues["SearchElements.Fields.Tipo"] == "Divulgação"))
                    {
                        toAdd += getBusinessDay(DateTime.Parse(dictionaryValues[replace]), 1).ToString("dd/MM/yyyy");
                    }
                    else
                    {
                        toAdd += dictionaryValues[replace];
                    }
                }

                // A piece with nothing to add is copied as it came, braces included, with every
                // "amp;" removed, so "&amp;" becomes "&".
                if(toAdd != string.Empty) valueResult += toAdd;
                else valueResult += System.Text.RegularExpressions.Regex.Replace(part, @"amp;", string.Empty);
            });

            valueResult = valueResult != string.Empty ? valueResult : value;
            return MaxLength > 0 ? valueResult.Substring(0, Math.Min(valueResult.Length, MaxLength)) : valueResult;
        }
        /// <summary>
        /// Steps one day at a time in the sign of day, counting the dates Shift.isDuringTheWeek
        /// accepts, until day weekdays are counted. The day passed in is returned only for day = 0.
        /// </summary>
        private DateTime getBusinessDay(DateTime dateTime, int day)
        {
            DateTime dtResp = dateTime;

            // The loop body runs at least once. With day = 0 it adds zero days and stops. For day
            // = -2 it steps back, counting only accepted dates, and returns the second such date
            // reached.
            do
            {
                dtResp = dtResp.AddDays(Math.Sign(day));
                if (Helpers.Shift.isDuringTheWeek(dtResp)) day -= Math.Sign(day);
            }
            while (day != 0);

            return dtResp;
        }
    }
}
