/*
 * Reads and writes an XML search template. The Schematics constructor loads a blueprint document
 * through the Xml helper and hands its search-elements node to SearchElements, which turns each
 * field element into a Field with its control, options, constraints and relations. Saving runs the
 * other way: Schematics.Save builds a new document, and each model class appends its own element
 * through a Save(XmlDocument) method that its parent calls in turn. The element names each Save
 * writes are the names the loader in SearchElements looks up, so a saved file can be read back.
 * The loader supplies defaults for many optional elements, while Save writes most containers even
 * when their lists are empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

using BrireRex.Basic;
using BrireRex.Util;

using SelreFen.Models;
using SelreFen.Models.SearchConstraintTypes;
using SelreFen.Models.SearchRelationTypes;
using SelreFen.Models.SearchControlTypes;
using SelreFen.Models.SearchModes;
using SelreFen.Models.SearchContentTypes;
using SelreFen.Models.SearchNearestTypes;
using SelreFen.Models.Boundaries;

#pragma warning disable

namespace SelreFen
{
  /// <summary>
  /// Holds the blueprint-level values (title, version, page bounds, comment) and the field tree,
  /// and keeps the path it was built with so the parameterless Save can write back to the same
  /// file.
  /// </summary>
  public class Schematics
  {
    #region [Propriedades]

    /// <summary>
    /// Backs Path; the parameterless Save reads this field, so assigning Path changes where that
    /// Save writes.
    /// </summary>
    private String path;
    public String Title { get; set; }
    public String Path { get { return (path); } set { path = value; } }
    public int Version { get; set; }
    public string Comment { get; set; }
    private int _minimumNumberOfPages;
    public int MinimumNumberOfPages { get { return (_minimumNumberOfPages); } set { _minimumNumberOfPages = value; } }
    private int _maximumNumberOfPages;
    public int MaximumNumberOfPages { get { return (_maximumNumberOfPages); } set { _maximumNumberOfPages = value; } }
    public SearchElements SearchElements { get; set; }
    #endregion

    #region [Construtores]
    /// <summary>
    /// Loads the file at path and fills every property. The root must be a blueprint element with
    /// title, version, minimum and maximum attributes, plus header/comment and search-elements
    /// children. A missing attribute or node makes a lookup return null and the following
    /// dereference throw NullReferenceException, and non-numeric version or page values make
    /// Int32.Parse throw FormatException; unlike load failures, these are not wrapped.
    /// </summary>
    public Schematics (String path = null)
    {
      this.path = path;
      Xml xml = new Xml();
      // Any failure while loading, whatever its type, is replaced by a plain Exception with a
      // fixed message, so callers cannot tell a missing file from malformed content.
      try
      {
        xml.Load(path, "search-elements", false, true);
      }
      catch
      {
        throw new Exception("Arquivo de máscara inválido.");
      }
      // All lookups below start from the blueprint element; from header only the comment child is
      // read.
      XmlNode root = xml.SelectSingleNode("blueprint");
      XmlNode header = root.SelectSingleNode("header");
      XmlNode footer = root.SelectSingleNode("footer");
      XmlNode searchElements = root.SelectSingleNode("search-elements");
      Title = root.Attributes["title"].Value;
      Version = Int32.Parse(root.Attributes["version"].Value);
      MinimumNumberOfPages = Int32.Parse(root.Attributes["minimum"].Value);
      MaximumNumberOfPages = Int32.Parse(root.Attributes["maximum"].Value);
      Comment = header.SelectSingleNode("comment").InnerText;
      // Every header, footer and fields entry is parsed here, so one malformed field aborts the
      // whole load.
      SearchElements = new SearchElements(searchElements);
    }

    /// <summary>
    /// Null or empty path throws before any I/O. Otherwise FileInfo splits it, e.g.
    /// C:\data\form.xml into directory C:\data and name form.xml, which the three-argument Save
    /// joins again with a backslash; Encrypt is always true on this route.
    /// </summary>
    public void Save(){
      if (path == null || path == String.Empty) throw new Exception("Must have a valid path!");
      var info = new System.IO.FileInfo(path);
      Save(info.Directory.FullName, info.Name, true);
    }
    #endregion

    #region [Métodos]
    /// <summary>
    /// Builds a fresh document rather than editing the loaded one, so only what the properties hold
    /// is written; the attribute names and nesting mirror what the constructor reads.
    /// </summary>
    public void Save (String Path,  string FileName, bool Encrypt)
    {
      Xml xml = new Xml();
      var Date = DateTime.Now.ToString();
      xml.AppendChild(xml.CreateXmlDeclaration("1.0", "UTF-8", null));
      XmlElement root = xml.CreateElement("blueprint");
      root.SetAttribute("title", Title);
      root.SetAttribute("version", Version.ToString());
      root.SetAttribute("maximum", MaximumNumberOfPages.ToString());
      root.SetAttribute("minimum", MinimumNumberOfPages.ToString());
      XmlElement header = xml.CreateElement("header");
      XmlElement comment = xml.CreateElement("comment");
      comment.InnerText = Comment;
      header.AppendChild(comment);
      root.AppendChild(header);
      // A missing SearchElements is replaced by an empty one and stored on the property, so the
      // file still gets a search-elements node with empty header, fields and footer.
      if (SearchElements == null) SearchElements = new SearchElements();
      // The subtree comes back from SearchElements.Save, which in turn collects each section's and
      // each field's own Save output.
      root.AppendChild(SearchElements.Save(xml));
      xml.AppendChild(root);
      // Path and file name are joined with a literal backslash, e.g. "C:\data" and "form.xml" give
      // "C:\data\form.xml".
      xml.Save(String.Format("{0}\\{1}", Path, FileName), "search-elements", Encrypt, false);
    }
    
    #endregion
  }
  
#region [Sub-classes]
namespace Models
{
  #region [Base-classes]
  /// <summary>
  /// Wraps one IContentType in a public field; the constructor leaves it null.
  /// </summary>
  [Serializable]
    public class ContentType
    {
      public IContentType type;
      public ContentType ()
      {
      }
    }
  /// <summary>
  /// Groups fields into three sections, header, footer and fields, that share the same Field shape
  /// and the same loader.
  /// </summary>
  [Serializable]
    public class SearchElements
    {
      public Header Header { get; set; }
      public Footer Footer { get; set; }
      public Fields Fields { get; set; }
      /// <summary>
      /// Concatenates header, footer, then fields. Union drops repeats, and since Field defines no
      /// equality of its own, one Field object placed in two sections appears once while distinct
      /// but identical-looking objects both remain. All three sections must be non-null or this
      /// throws.
      /// </summary>
      public List<Field> All { get { return (Header.Elements.Union(Footer.Elements)).Union(Fields.Elements).ToList(); } }
      /// <summary>
      /// A null section is left out instead of being written empty; the node-taking constructor
      /// needs all three, so a file written with a section missing cannot be read back by it.
      /// </summary>
      public XmlElement Save(XmlDocument context)
      {
        var searchelements = context.CreateElement("search-elements");
        if (Header != null) searchelements.AppendChild(Header.Save(context));
        if (Fields != null) searchelements.AppendChild(Fields.Save(context));
        if (Footer != null) searchelements.AppendChild(Footer.Save(context));
        return (searchelements);
      }
      /// <summary>
      /// Starts with three empty sections so All and Save work on a new instance.
      /// </summary>
      public SearchElements ()
      {
        Header = new Header();
        Footer = new Footer();
        Fields = new Fields();
      }
      /// <summary>
      /// Requires header, footer and fields children under node; LoadFields turns each into a list
      /// of Fields in document order.
      /// </summary>
      public SearchElements (XmlNode node)
      {
        Header = new Header();
        Footer = new Footer();
        Fields = new Fields();
        Header.Elements = LoadFields(node.SelectSingleNode("header"));
        Footer.Elements = LoadFields(node.SelectSingleNode("footer"));
        Fields.Elements = LoadFields(node.SelectSingleNode("fields"));
      }
      /// <summary>
      /// Turns each child of root into one Field. Every child is cast to XmlElement, so a
      /// non-element child such as an XML comment throws InvalidCastException. Each field needs
      /// search-options, search-constraints and search-relations children, since lookups inside
      /// them are made without a null check; the list containers within them are optional and an
      /// absent one yields an empty list.
      /// </summary>
      private List<Field> LoadFields(XmlNode root)
      {
        var fields = new List<Field>();
        foreach (XmlElement field in root)
        {
          var searchvalues = new List<string>();
          // search-values holds one value element per text; values are kept in document order.
          if(field.SelectSingleNode("search-options").SelectSingleNode("search-values") != null)
          {
            foreach (XmlElement searchvalue in field.SelectSingleNode("search-options").SelectSingleNode("search-values").SelectNodes("value"))
            {
              searchvalues.Add(searchvalue.InnerText);
            }
          }
          var searchareas = new List<ISearchAreaConstraints>();
          // Each area's type text picks the ISearchAreaConstraints implementation through
          // SearchAreaConstraintFactory; type, ranges and regions must all be present.
          if(field.SelectSingleNode("search-constraints").SelectSingleNode("areas") != null)
          {
            foreach (XmlElement area in field.SelectSingleNode("search-constraints").SelectSingleNode("areas").SelectNodes("area"))
            {
              var areaconstraint = SearchAreaConstraintFactory.Construct(area.SelectSingleNode("type").InnerText);
              // Ranges and regions are kept as raw text; nothing here parses them.
              areaconstraint.Ranges = area.SelectSingleNode("ranges").InnerText;
              areaconstraint.Regions = area.SelectSingleNode("regions").InnerText;
              searchareas.Add(areaconstraint);
            }
          }
          var excludedelements = new List<string>();
          if(field.SelectSingleNode("search-constraints").SelectSingleNode("excluded-elements") != null)
          {
            foreach (XmlElement excludedelement in field.SelectSingleNode("search-constraints").SelectSingleNode("excluded-elements").SelectNodes("element"))
            {
              excludedelements.Add(excludedelement.InnerText);
            }
          }
          var relations = new List<IRelation>();
          // Each relation needs type, reference, offset and boundary children; the relation object
          // comes from SearchRelationFactory by its type text.
          if (field.SelectSingleNode("search-relations").SelectSingleNode("relations") != null)
          {
            foreach (XmlElement relation in field.SelectSingleNode("search-relations").SelectSingleNode("relations").SelectNodes("relation"))
            {
              var rel = SearchRelationFactory.Construct(relation.SelectSingleNode("type").InnerText);
              rel.Reference = relation.SelectSingleNode("reference").InnerText;
              // Offset must be an integer string, e.g. "-3" gives -3; anything else throws
              // FormatException.
              rel.Offset = Int32.Parse(relation.SelectSingleNode("offset").InnerText);
              // The boundary text is resolved into an object through BoundaryFactory, and
              // SearchRelations.Save later writes that object's Type back.
              rel.Boundary = BoundaryFactory.Construct(relation.SelectSingleNode("boundary").InnerText);
              relations.Add(rel);
            }
          }
          // Stays null unless both neighborhood and nearest exist, which is also how
          // SearchRelations.Save represents a missing Nearest.
          INearest nearest = null;
          if (field.SelectSingleNode("search-relations").SelectSingleNode("neighborhood") != null
              && field.SelectSingleNode("search-relations").SelectSingleNode("neighborhood").SelectSingleNode("nearest") != null)
          {
            // Once nearest exists its type is required; reference, x and y are optional, and an
            // absent or empty one leaves whatever value the factory gave the new object.
            nearest = NearestFactory.Construct(field.SelectSingleNode("search-relations").SelectSingleNode("neighborhood").SelectSingleNode("nearest").SelectSingleNode("type").InnerText);
            if (field.SelectSingleNode("search-relations").SelectSingleNode("neighborhood").SelectSingleNode("nearest").SelectSingleNode("reference") != null
                && field.SelectSingleNode("search-relations").SelectSingleNode("neighborhood").SelectSingleNode("nearest").SelectSingleNode("reference").InnerText != string.Empty)
              nearest.Reference = field.SelectSingleNode("search-relations").SelectSingleNode("neighborhood").SelectSingleNode("nearest").SelectSingleNode("reference").InnerText;
            if (field.SelectSingleNode("search-relations").SelectSingleNode("neighborhood").SelectSingleNode("nearest").SelectSingleNode("x") != null
                && field.SelectSingleNode("search-relations").SelectSingleNode("neighborhood").SelectSingleNode("nearest").SelectSingleNode("x").InnerText != string.Empty)
              nearest.X = Int32.Parse(field.SelectSingleNode("search-relations").SelectSingleNode("neighborhood").SelectSingleNode("nearest").SelectSingleNode("x").InnerText);
            if (field.SelectSingleNode("search-relations").SelectSingleNode("neighborhood").SelectSingleNode("nearest").SelectSingleNode("y") != null
                && field.SelectSingleNode("search-relations").SelectSingleNode("neighborhood").SelectSingleNode("nearest").SelectSingleNode("y").InnerText != string.Empty)
              nearest.Y = Int32.Parse(field.SelectSingleNode("search-relations").SelectSingleNode("neighborhood").SelectSingleNode("nearest").SelectSingleNode("y").InnerText);
          }
          // search-options carries its own excluded-elements list, separate from the one under
          // search-constraints read above.
          var searchexcludedelements = new List<string>();
          if(field.SelectSingleNode("search-options").SelectSingleNode("excluded-elements") != null)
          {
            foreach (XmlElement searchexcludedelement in field.SelectSingleNode("search-options").SelectSingleNode("excluded-elements").SelectNodes("element"))
            {
              searchexcludedelements.Add(searchexcludedelement.InnerText);
            }
          }
          // required-search-elements uses the same one-element-per-entry layout as the excluded
          // lists.
          var requiredsearchelements = new List<string>();
          if(field.SelectSingleNode("search-options").SelectSingleNode("required-search-elements") != null)
          {
            foreach (XmlElement requiredsearchelement in field.SelectSingleNode("search-options").SelectSingleNode("required-search-elements").SelectNodes("element"))
            {
              requiredsearchelements.Add(requiredsearchelement.InnerText);
            }
          }
          // Builds the Field from the lists gathered above. Optional text defaults to an empty
          // string, export and verification to true, and a missing search-control to a null
          // SearchControl. Inside search-options, numeric limits default to 0 and the three
          // matching flags to true; an empty rect gives a null Rect, the form SearchOptions.Save
          // writes for null. Boolean.Parse ignores case, so the "True"/"False" written by Save
          // read back. Constraints and relations objects are always created, even with empty
          // lists.
          fields.Add(new Field(field.SelectSingleNode("name") != null ? field.SelectSingleNode("name").InnerText : string.Empty,
                               field.SelectSingleNode("full-name") != null ? field.SelectSingleNode("full-name").InnerText : string.Empty,
                               field.SelectSingleNode("comment") != null ? field.SelectSingleNode("comment").InnerText : String.Empty,
                               field.SelectSingleNode("export") != null ? Boolean.Parse(field.SelectSingleNode("export").InnerText) : true,
                               field.SelectSingleNode("verification") != null ? Boolean.Parse(field.SelectSingleNode("verification").InnerText) : true,
                               field.SelectSingleNode("script") != null ? field.SelectSingleNode("script").InnerText : String.Empty,
                               field.SelectSingleNode("search-control") != null ? new SearchControl(field.SelectSingleNode("search-control").SelectSingleNode("type").InnerText,
                                                                                                    Int32.Parse(field.SelectSingleNode("search-control").SelectSingleNode("hypotheses").InnerText))
                                                                                : null,
                               field.SelectSingleNode("search-options") != null ? new SearchOptions(SearchModeFactory.construct(field.SelectSingleNode("search-options").SelectSingleNode("search-mode")?.InnerText),
                                                                                                    ContentTypeFactory.construct(field.SelectSingleNode("search-options").SelectSingleNode("content-type")?.InnerText),
                                                                                                    field.SelectSingleNode("search-options").SelectSingleNode("rect")?.InnerText != string.Empty 
                                                                                                    ? new Location(field.SelectSingleNode("search-options").SelectSingleNode("rect")?.InnerText) 
                                                                                                    : null,
                                                                                                    field.SelectSingleNode("search-options").SelectSingleNode("min-length") != null ? Int32.Parse(field.SelectSingleNode("search-options").SelectSingleNode("min-length").InnerText) : 0,
                                                                                                    field.SelectSingleNode("search-options").SelectSingleNode("max-length") != null ? Int32.Parse(field.SelectSingleNode("search-options").SelectSingleNode("max-length").InnerText) : 0,
                                                                                                    field.SelectSingleNode("search-options").SelectSingleNode("max-space-between-words") != null ? Int32.Parse(field.SelectSingleNode("search-options").SelectSingleNode("max-space-between-words").InnerText) : 0,
                                                                                                    Boolean.Parse(field.SelectSingleNode("search-options").SelectSingleNode("ignore-case") != null ? field.SelectSingleNode("search-options").SelectSingleNode("ignore-case").InnerText : "true"),
                                                                                                    Boolean.Parse(field.SelectSingleNode("search-options").SelectSingleNode("ignore-pattern-whitespace") != null ? field.SelectSingleNode("search-options").SelectSingleNode("ignore-pattern-whitespace").InnerText : "true"),
                                                                                                    Boolean.Parse(field.SelectSingleNode("search-options").SelectSingleNode("whole-words-only") != null ? field.SelectSingleNode("search-options").SelectSingleNode("whole-words-only").InnerText : "true"),
                                                                                                    field.SelectSingleNode("search-options").SelectSingleNode("min-number-of-lines") != null ? Int32.Parse(field.SelectSingleNode("search-options").SelectSingleNode("min-number-of-lines").InnerText) : 0,
                                                                                                    field.SelectSingleNode("search-options").SelectSingleNode("max-number-of-lines") != null ? Int32.Parse(field.SelectSingleNode("search-options").SelectSingleNode("max-number-of-lines").InnerText) : 0,
                                                                                                    field.SelectSingleNode("search-options").SelectSingleNode("max-space-length") != null ? Int32.Parse(field.SelectSingleNode("search-options").SelectSingleNode("max-space-length").InnerText) : 0,
                                                                                                    field.SelectSingleNode("search-options").SelectSingleNode("max-percentage-of-errors") != null ? Int32.Parse(field.SelectSingleNode("search-options").SelectSingleNode("max-percentage-of-errors").InnerText) : 0,
                                                                                                    field.SelectSingleNode("search-options").SelectSingleNode("max-number-of-errors") != null ? Int32.Parse(field.SelectSingleNode("search-options").SelectSingleNode("max-number-of-errors").InnerText) : 0,
                                                                                                    searchvalues.ToArray(),
                                                                                                    searchexcludedelements,
                                                                                                    requiredsearchelements)
                                                                                : null,
                                new SearchConstraints(searchareas, excludedelements),
                                new SearchRelations(relations, nearest)));
        }
        // Fields come back in document order, so a save followed by a load keeps their order.
        return (fields);
      }
    }
    /// <summary>
    /// Pairs a control rule chosen by name through SearchControlFactory with a hypothesis count.
    /// </summary>
    [Serializable]
    public class SearchControl
    {
      public ISearchControl Type;
      public int NumberOfHypotheses { get; set; }
      /// <summary>
      /// Defaults to the rule named "OPTIONAL" with zero hypotheses.
      /// </summary>
      public SearchControl ()
      {
        NumberOfHypotheses = 0;
        Type = SearchControlFactory.construct("OPTIONAL");
      }
      public SearchControl (string type, int numberofhypotheses)
      {
        Type = SearchControlFactory.construct(type);
        NumberOfHypotheses = numberofhypotheses;
      }
      /// <summary>
      /// Writes Type.Rule as the type text, which is the string the loader passes back to
      /// SearchControlFactory.construct, and the count as an integer text the loader reads with
      /// Int32.Parse.
      /// </summary>
      public XmlElement Save(XmlDocument context)
      {
        var searchcontrol = context.CreateElement("search-control");
        var type = context.CreateElement("type");
        var hypotheses = context.CreateElement("hypotheses");
        type.InnerText = Type.Rule;
        hypotheses.InnerText = NumberOfHypotheses.ToString();
        searchcontrol.AppendChild(type);
        searchcontrol.AppendChild(hypotheses);
        return (searchcontrol);
      }
    }
    /// <summary>
    /// Holds area constraints and excluded element names for one field.
    /// </summary>
    [Serializable]
    public class SearchConstraints
    {
      public List<ISearchAreaConstraints> SearchAreas { get; set; }
      public List<string> ExcludedElements { get; set; }
      public SearchConstraints ()
      {
        ExcludedElements = new List<string>();
        SearchAreas = new List<ISearchAreaConstraints>();
      }
      /// <summary>
      /// Stores the given lists themselves rather than copies, so later changes made through the
      /// caller's references show up here.
      /// </summary>
      public SearchConstraints (List<ISearchAreaConstraints> searchareas, List<string> excludedelements)
      {
        ExcludedElements = excludedelements;
        SearchAreas = searchareas;
      }
      /// <summary>
      /// Always writes both the areas and excluded-elements containers, even when empty; the loader
      /// turns an empty container into an empty list, the same as an absent one. Each area gets
      /// type, ranges and regions, the three children the loader requires.
      /// </summary>
      public XmlElement Save (XmlDocument context)
      {
        var searchconstraints = context.CreateElement("search-constraints");
        var searchareas = context.CreateElement("areas");
        var excludedelements = context.CreateElement("excluded-elements");
        foreach (var searcharea in SearchAreas)
        {
          var area = context.CreateElement("area");
          var type = context.CreateElement("type");
          var ranges = context.CreateElement("ranges");
          var regions = context.CreateElement("regions");
          type.InnerText = searcharea.Type;
          ranges.InnerText = searcharea.Ranges;
          regions.InnerText = searcharea.Regions;
          area.AppendChild(type);
          area.AppendChild(ranges);
          area.AppendChild(regions);
          searchareas.AppendChild(area);
        }
        foreach(var excludedelement in ExcludedElements)
        {
          var elem = context.CreateElement("element");
          elem.InnerText = excludedelement;
          excludedelements.AppendChild(elem);
        }
        searchconstraints.AppendChild(searchareas);
        searchconstraints.AppendChild(excludedelements);
        return (searchconstraints);
      }
    }
    /// <summary>
    /// Positional relations to other elements plus at most one nearest-neighbour rule, which may be
    /// null.
    /// </summary>
    [Serializable]
    public class SearchRelations
    {
      public List<IRelation> Relations { get; set; }
      public INearest Nearest { get; set; }
      public SearchRelations ()
      {
        Relations = new List<IRelation>();
        Nearest = null;
      }
      public SearchRelations (List<IRelation> relations, INearest nearest)
      {
        Relations = relations;
        Nearest = nearest;
      }
      /// <summary>
      /// The loader finds children by name, so the order of the two appends only shapes the file.
      /// </summary>
      public XmlElement Save(XmlDocument context)
      {
        var searchrelations = context.CreateElement("search-relations");
        searchrelations.AppendChild(CreateRelations(context));
        searchrelations.AppendChild(CreateNearest(context));
        return (searchrelations);
      }

      /// <summary>
      /// Writes one relation element per entry with reference, type, boundary and offset. Each
      /// relation's Boundary must be non-null because its Type is read. Offset goes through
      /// ToString, e.g. -3 becomes "-3", which the loader's Int32.Parse reads back.
      /// </summary>
      private XmlElement CreateRelations(XmlDocument context)
      {
        var relations = context.CreateElement("relations");
        foreach (var relation in Relations)
        {
          var rel = context.CreateElement("relation");
          var reference = context.CreateElement("reference");
          var type = context.CreateElement("type");
          var boundary = context.CreateElement("boundary");
          var offset = context.CreateElement("offset");
          reference.InnerText = relation.Reference;
          type.InnerText = relation.Type;
          offset.InnerText = relation.Offset.ToString();
          boundary.InnerText = relation.Boundary.Type;
          rel.AppendChild(reference);
          rel.AppendChild(type);
          rel.AppendChild(boundary);
          rel.AppendChild(offset);
          relations.AppendChild(rel);
        }
        return (relations);
      }

      /// <summary>
      /// The neighborhood element is always written; nearest is added only when Nearest is set, and
      /// the loader reads its absence back as null. x and y are always written as integers, so on
      /// reload they replace the factory's values.
      /// </summary>
      private XmlElement CreateNearest(XmlDocument context)
      {
        var neighborhood = context.CreateElement("neighborhood");
        if (Nearest != null)
        {
          var closest = context.CreateElement("nearest");
          var reference = context.CreateElement("reference");
          var type = context.CreateElement("type");
          var x = context.CreateElement("x");
          var y = context.CreateElement("y");
          reference.InnerText = Nearest.Reference;
          type.InnerText = Nearest.Type;
          x.InnerText = Nearest.X.ToString();
          y.InnerText = Nearest.Y.ToString();
          closest.AppendChild(reference);
          closest.AppendChild(type);
          closest.AppendChild(x);
          closest.AppendChild(y);
          neighborhood.AppendChild(closest);
        }
        return (neighborhood);
      }
    }
    /// <summary>
    /// Search settings for one field; 0 in a numeric limit is the value both constructors and the
    /// loader use when nothing is given.
    /// </summary>
    [Serializable]
    public class SearchOptions
    {
      public ISearchMode SearchMode { get; set; }
      public IContentType ContentType { get; set; }
      public Location Rect { get; set; }
      public int MaxLength { get; set; }
      public int MinLength { get; set; }
      public int MaxSpaceBetweenWords { get; set; }
      public bool IgnoreCase { get; set; }
      public bool IgnorePatternWhitespace { get; set; }
      public bool WholeWordsOnly { get; set; }
      public int MaxNumberOfLines { get; set; }
      public int MinNumberOfLines { get; set; }
      public int MaxSpaceLength { get; set; }
      /// <summary>
      /// Filled from an int by the constructor and read back by the loader with Int32.Parse, so
      /// only whole numbers such as 5, written as "5", survive a save and reload.
      /// </summary>
      public double MaxErrorsPercentage { get; set; }
      public int MaxNumberOfErrors { get; set; }
      public List<string> SearchValues { get; set; }
      public List<string> ExcludedElements { get; set; }
      public List<string> RequiredSearchElements { get; set; }

      /// <summary>
      /// Copies searchvalues into a new list but keeps excludedElements and requiredSearchElements
      /// by reference; any null list becomes a new empty one. wholewordsonly defaults to false
      /// here, while the loader passes true when the element is missing.
      /// </summary>
      public SearchOptions (ISearchMode mode, 
                            IContentType type,
                            Location rect = null,
                            int minlength = 0,
                            int maxlength = 0,
                            int maxspacebetweenwords = 0,
                            bool ignorecase = true,
                            bool ignorepatterwhitespace = true,
                            bool wholewordsonly = false,
                            int minnumberoflines = 0,
                            int maxnumberoflines = 0,
                            int maxspacelenght = 0,
                            int maxerrorpercentage = 0,
                            int maxnumberoferrors = 0,
                            string[] searchvalues = null,
                            List<string> excludedElements = null,
                            List<string> requiredSearchElements = null)
      {
        SearchMode = mode;
        ContentType = type;
        Rect = rect;
        MaxLength = maxlength;
        MinLength = minlength;
        MaxSpaceBetweenWords = maxspacebetweenwords;
        IgnoreCase = ignorecase;
        IgnorePatternWhitespace = ignorepatterwhitespace;
        WholeWordsOnly = wholewordsonly;
        MaxNumberOfLines = maxnumberoflines;
        MinNumberOfLines = minnumberoflines;
        MaxSpaceLength = maxspacelenght;
        MaxErrorsPercentage = maxerrorpercentage;
        MaxNumberOfErrors = maxnumberoferrors;
        if (searchvalues != null) SearchValues = searchvalues.ToList();
        else SearchValues = new List<string>();
        ExcludedElements = excludedElements != null ? excludedElements : new List<string>();
        RequiredSearchElements = requiredSearchElements != null ? requiredSearchElements : new List<string>();
      }

      /// <summary>
      /// Sets numeric limits to 0 and the same flag defaults as the other constructor; SearchMode
      /// and ContentType stay null and must be assigned before Save, which reads SearchMode.Mode
      /// and ContentType.Type.
      /// </summary>
      public SearchOptions ()
      {
        Rect = null;
        MaxLength = 0;
        MinLength = 0;
        MaxSpaceBetweenWords = 0;
        IgnoreCase = true;
        IgnorePatternWhitespace = true;
        WholeWordsOnly = false;
        MaxNumberOfLines = 0;
        MinNumberOfLines = 0;
        MaxSpaceLength = 0;
        MaxErrorsPercentage = 0;
        MaxNumberOfErrors = 0;
        SearchValues = new List<string>();
        RequiredSearchElements = new List<string>();
      }
      
      /// <summary>
      /// Writes every option, including empty lists, as text the loader parses back: integers via
      /// ToString and flags as "True"/"False". A null Rect is written as empty text, which the
      /// loader turns back into a null Rect; otherwise Rect.ToString supplies the text the loader
      /// hands to the Location constructor.
      /// </summary>
      public XmlElement Save(XmlDocument context)
      {
        var searchoptions = context.CreateElement("search-options");
        var mode = context.CreateElement("search-mode");
        var rect = context.CreateElement("rect");
        var contenttype = context.CreateElement("content-type");
        var ignorecase = context.CreateElement("ignore-case");
        var ignorepatternwhitespace = context.CreateElement("ignore-pattern-whitespace");
        var wholewordsonly = context.CreateElement("whole-words-only");
        var maxlength = context.CreateElement("max-length");
        var minlength = context.CreateElement("min-length");
        var maxnumberoflines = context.CreateElement("max-number-of-lines");
        var maxspacelength = context.CreateElement("max-space-length");
        var minnumberoflines = context.CreateElement("min-number-of-lines");
        var maxspacebetweenwords = context.CreateElement("max-space-between-words");
        var maxnumberoferrors = context.CreateElement("max-number-of-errors");
        var maxpercentageoferrors = context.CreateElement("max-percentage-of-errors");
        var searchvalues = context.CreateElement("search-values");
        var excludeElements = context.CreateElement("excluded-elements");
        var requiredElements = context.CreateElement("required-search-elements");
        mode.InnerText = SearchMode.Mode;
        if (Rect == null) rect.InnerText = String.Empty;
        else rect.InnerText = Rect.ToString();
        contenttype.InnerText = ContentType.Type;
        ignorecase.InnerText = IgnoreCase.ToString();
        ignorepatternwhitespace.InnerText = IgnorePatternWhitespace.ToString();
        wholewordsonly.InnerText = WholeWordsOnly.ToString();
        maxlength.InnerText = MaxLength.ToString();
        minlength.InnerText = MinLength.ToString();
        maxnumberoflines.InnerText = MaxNumberOfLines.ToString();
        maxspacelength.InnerText = MaxSpaceLength.ToString();
        minnumberoflines.InnerText = MinNumberOfLines.ToString();
        maxspacebetweenwords.InnerText = MaxSpaceBetweenWords.ToString();
        maxnumberoferrors.InnerText = MaxNumberOfErrors.ToString();
        maxpercentageoferrors.InnerText = MaxErrorsPercentage.ToString();
        foreach (var searchvalue in SearchValues)
        {
          var value = context.CreateElement("value");
          value.InnerText = searchvalue;
          searchvalues.AppendChild(value);
        }
        ExcludedElements.ForEach(element => {
          var elem = context.CreateElement("element");
          elem.InnerText = element;
          excludeElements.AppendChild(elem);
        });
        RequiredSearchElements.ForEach(element => {
          var elem = context.CreateElement("element");
          elem.InnerText = element;
          requiredElements.AppendChild(elem);
        });
        searchoptions.AppendChild(mode);
        searchoptions.AppendChild(rect);
        searchoptions.AppendChild(contenttype);
        searchoptions.AppendChild(ignorecase);
        searchoptions.AppendChild(ignorepatternwhitespace);
        searchoptions.AppendChild(wholewordsonly);
        searchoptions.AppendChild(maxlength);
        searchoptions.AppendChild(minlength);
        searchoptions.AppendChild(maxnumberoflines);
        searchoptions.AppendChild(maxspacelength);
        searchoptions.AppendChild(minnumberoflines);
        searchoptions.AppendChild(maxspacebetweenwords);
        searchoptions.AppendChild(maxnumberoferrors);
        searchoptions.AppendChild(maxpercentageoferrors);
        searchoptions.AppendChild(searchvalues);
        searchoptions.AppendChild(excludeElements);
        searchoptions.AppendChild(requiredElements);
        return (searchoptions);
      }
    }
    /// <summary>
    /// One searchable element of the template: name, flags and script plus four search sections,
    /// each written by its own Save.
    /// </summary>
    [Serializable]
    public class Field
    {
      public string Name { get; set; }
      public string FullName { get; set; }
      public string Comment { get; set; }
      public bool Export { get; set; }
      public bool Verification { get; set; }
      public string ValidationScript { get; set; }
      public SearchControl SearchControl { get; set; }
      public SearchOptions SearchOptions { get; set; }
      public SearchConstraints SearchConstraints { get; set; }
      public SearchRelations SearchRelations { get; set; }
      /// <summary>
      /// Fills every section with defaults, but SearchOptions gets a null mode and content type, so
      /// those must be set before Save.
      /// </summary>
      public Field ()
      {
        SearchControl = new SearchControl();
        SearchOptions = new SearchOptions(null, null);
        SearchConstraints = new SearchConstraints();
        SearchRelations = new SearchRelations();
        Export = true;
        Verification = true;
        ValidationScript = string.Empty;
      }
      /// <summary>
      /// Sets only name, comment and flags; the four search sections stay null, and Save
      /// dereferences all four, so they must be assigned before saving.
      /// </summary>
      public Field (string name, string comment, bool export = true, bool verification = true)
      {
        Name = name;
        Comment = comment;
        Export = export;
        Verification = verification;
      }
      /// <summary>
      /// Takes every part as given, including the null control the loader passes when
      /// search-control is absent.
      /// </summary>
      public Field (string name,
                    string fullname,
                    string comment,
                    bool export,
                    bool verification,
                    string validationScript,
                    SearchControl control,
                    SearchOptions options,
                    SearchConstraints constraints,
                    SearchRelations relations)
      {
        Name = name;
        FullName = fullname;
        Comment = comment;
        Export = export;
        Verification = verification;
        SearchControl = control;
        SearchOptions = options;
        SearchConstraints = constraints;
        SearchRelations = relations;
        ValidationScript = validationScript;
      }
      /// <summary>
      /// Writes the simple values first, then the four sections; the loader reads script back as
      /// ValidationScript and export and verification as booleans.
      /// </summary>
      public XmlElement Save(XmlDocument context)
      {
        var field = context.CreateElement("field");
        var name = context.CreateElement("name");
        var fullname = context.CreateElement("full-name");
        var comment = context.CreateElement("comment");
        var export = context.CreateElement("export");
        var verify = context.CreateElement("verification");
        var script = context.CreateElement("script");
        name.InnerText = Name;
        fullname.InnerText = FullName;
        comment.InnerText = Comment;
        export.InnerText = Export.ToString();
        verify.InnerText = Verification.ToString();
        script.InnerText = ValidationScript;
        field.AppendChild(name);
        field.AppendChild(fullname);
        field.AppendChild(comment);
        field.AppendChild(export);
        field.AppendChild(verify);
        field.AppendChild(script);
        field.AppendChild(this.SearchControl.Save(context));
        field.AppendChild(this.SearchConstraints.Save(context));
        field.AppendChild(this.SearchRelations.Save(context));
        field.AppendChild(this.SearchOptions.Save(context));
        return (field);
      }
    }
    
    /// <summary>
    /// Header, Fields and Footer differ only in the element name they write; each writes its Fields
    /// in list order, and the loader reads them back in the same order.
    /// </summary>
    [Serializable]
    public class Header
    {
      public List<Field> Elements { get; set; }
      
      public Header ()
      {
        Elements = new List<Field>();
      }

      public XmlElement Save(XmlDocument context)
      {
        var header = context.CreateElement("header");
        foreach (var field in Elements)
          header.AppendChild(field.Save(context));
        return (header);
      }
    }

    /// <summary>
    /// Written under "fields", which SearchElements.Save places between header and footer.
    /// </summary>
    [Serializable]
    public class Fields
    {
      public List<Field> Elements { get; set; }
      
      public Fields ()
      {
        Elements = new List<Field>();
      }

      public XmlElement Save(XmlDocument context)
      {
        var fields = context.CreateElement("fields");
        foreach (var field in Elements)
          fields.AppendChild(field.Save(context));
        return (fields);
      }
    }
    /// <summary>
    /// Written under "footer"; SearchElements.Save appends it after fields, while All lists footer
    /// before fields.
    /// </summary>
    [Serializable]
    public class Footer
    {
      public List<Field> Elements { get; set; }
      
      public Footer ()
      {
        Elements = new List<Field>();
      }

      public XmlElement Save(XmlDocument context)
      {
        var footer = context.CreateElement("footer");
        foreach (var field in Elements)
          footer.AppendChild(field.Save(context));
        return (footer);
      }
    }
  }
#endregion
}
#endregion
