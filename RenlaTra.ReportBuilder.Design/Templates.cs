/*
 * Discovers report design templates by reflection and applies them to report definitions. GetAll
 * scans each loaded assembly that carries a DesignTemplate attribute, then each type in it marked
 * with DesignTemplate, and turns the matching ones into Template records. Their TypeName feeds the
 * other calls. GetLayoutXml lists a template type's DesignField-marked properties for one
 * FieldLocation as a layout XML document. ApplyDesign creates the type, pushes each parameter node
 * into the same-named property as raw XML, and calls the type's own ApplyDesign on the report
 * definition; both calls resolve the name through GetTemplateType, and TemplateField parses one
 * such parameter string back into a value and a style.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Reflection;

namespace RenlaTra.ReportBuilder.Design
{
    /// <summary>
    /// Holds no state: every call rescans the assemblies loaded in the current AppDomain at that
    /// moment, so templates from assemblies loaded later appear on the next call.
    /// </summary>
    public class Templates
    {
        /// <summary>
        /// Gets all templates
        /// </summary>
        /// <returns></returns>
        public List<Template> GetAll()
        {
            // A report type of 0 turns off the report type filter in the overload below, so every
            // discovered template is returned.
            return GetAll(0);
        }

        /// <summary>
        /// Gets all templates
        /// </summary>
        /// <returns></returns>
        public List<Template> GetAll(int reportType)
        {
            List<Template> list = new List<Template>();
            //get loaded assemblies in app domain
            Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
            //loop all assemblies
            foreach (Assembly assembly in assemblies)
            {
                //get the custom attributes
                object[] assemblyAttributes = assembly.GetCustomAttributes(true);
                foreach(object assemblyAttribute in assemblyAttributes)
                {
                    // An assembly is searched only when it carries DesignTemplate as an
                    // assembly-level attribute; marked types inside unmarked assemblies are never
                    // listed.
                    if (assemblyAttribute is DesignTemplate)
                    {
                        //loop the types (classes, interface, ...)
                        Type[] types = assembly.GetTypes();
                        foreach (Type type in types)
                        {
                            //get the custom attributes
                            object[] typeAttributes = type.GetCustomAttributes(true);
                            // Filter example: with reportType 3, a template marked ReportType 0 or
                            // 3 is listed and one marked 5 is not; with reportType 0 or below,
                            // every marked type is listed.
                            foreach (object typeAttribute in typeAttributes)
                                if (typeAttribute is DesignTemplate)
                                {
                                    //template design filter by report type (a template's 0 is every report type)
                                    if ((reportType <= 0) || (((DesignTemplate)typeAttribute).ReportType <= 0) || (reportType == ((DesignTemplate)typeAttribute).ReportType))
                                    {
                                        //create the template
                                        Template template = new Template();
                                        // Title and description are looked up through
                                        // Library.Captions by the type's short name and a caption
                                        // key, with the attribute's own text passed along.
                                        template.Title = Library.Captions.GetCaption(type.Name, "TemplateTitle", ((DesignTemplate)typeAttribute).Title);
                                        template.Description = Library.Captions.GetCaption(type.Name, "TemplateDescription", ((DesignTemplate)typeAttribute).Description);
                                        // The namespace is prefixed to the attribute's image name,
                                        // e.g. "logo.gif" becomes
                                        // "RenlaTra.ReportBuilder.Design.logo.gif". The preview
                                        // image is used as given.
                                        template.ImageUrl = "RenlaTra.ReportBuilder.Design." + ((DesignTemplate)typeAttribute).ImageUrl;
                                        template.PreviewImageUrl = ((DesignTemplate)typeAttribute).PreviewImageUrl;
                                        // TypeName is the namespace-qualified name, the form
                                        // GetTemplateType later hands to Assembly.GetType, so
                                        // callers should pass this value back to GetLayoutXml and
                                        // ApplyDesign.
                                        template.TypeName = type.FullName;
                                        template.TypeRef = type;
                                        list.Add(template);
                                    }
                                }
                        }
                    }
                }
            }
            //return the list
            return list;
        }

        /// <summary>
        /// Gets the layout in xml format from the design template type
        /// </summary>
        /// <param name="typeName">design template type name</param>
        /// <returns></returns>
        public XmlDocument GetLayoutXml(
            string typeName,
            FieldLocation location)
        {
            // typeName must be the full type name as stored in Template.TypeName; when no loaded
            // assembly defines it, type is null here.
            Type type = GetTemplateType(typeName);
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml("<?xml version=\"1.0\" encoding=\"utf-8\"?>" +
                "<layout />");
            // The root records the template type and the location's enum name, for example
            // location="Header" for FieldLocation.Header.
            xmlDoc.DocumentElement.Attributes.SetNamedItem(
                xmlDoc.CreateAttribute("type")).Value = typeName;
            xmlDoc.DocumentElement.Attributes.SetNamedItem(
                xmlDoc.CreateAttribute("location")).Value = Enum.GetName(typeof(FieldLocation), location);
            //get the type properties and their attributes
            PropertyInfo[] properties = type.GetProperties();
            foreach (PropertyInfo property in properties)
            {
                // Only the first DesignField found on a property is kept; any later ones are
                // ignored by the null check below.
                object[] propertyAttributes = property.GetCustomAttributes(true);
                DesignField designField = null;
                foreach (object propertyAttribute in propertyAttributes)
                {
                    if (designField == null)
                        designField = propertyAttribute as DesignField;
                }
                if (designField != null)
                {
                    // Fields of other locations are skipped, so one call yields only the Header,
                    // the DataSection or the Footer fields.
                    if (designField.Location == location)
                    {
                        // Fields are appended in the order GetProperties returns them, not sorted;
                        // orderid is written as an attribute so a consumer can sort them.
                        XmlNode xmlNode = xmlDoc.DocumentElement.AppendChild(
                                    xmlDoc.CreateElement("Field"));
                        xmlNode.Attributes.SetNamedItem(
                            xmlDoc.CreateAttribute("name")).Value = property.Name;
                        xmlNode.Attributes.SetNamedItem(
                            xmlDoc.CreateAttribute("title")).Value =
                            Library.Captions.GetCaption(
                                type.Name,
                                designField.TitleLgCode,
                                designField.Title);
                        xmlNode.Attributes.SetNamedItem(
                            xmlDoc.CreateAttribute("description")).Value =
                            Library.Captions.GetCaption(
                                type.Name,
                                designField.DescriptionLgCode,
                                designField.Description);
                        xmlNode.Attributes.SetNamedItem(
                            xmlDoc.CreateAttribute("type")).Value = property.PropertyType.Name;
                        xmlNode.Attributes.SetNamedItem(
                            xmlDoc.CreateAttribute("orderid")).Value = designField.OrderId.ToString();
                        xmlNode.Attributes.SetNamedItem(
                            xmlDoc.CreateAttribute("defaultValue")).Value = designField.DefaultValue;
                        // Booleans are written as "1" or "0" rather than "true" or "false".
                        xmlNode.Attributes.SetNamedItem(
                            xmlDoc.CreateAttribute("editable")).Value = designField.Editable ? "1" : "0";
                        xmlNode.Attributes.SetNamedItem(
                            xmlDoc.CreateAttribute("selected")).Value = designField.Selected ? "1" : "0";
                    }
                }
            }
            return xmlDoc;
        }

        /// <summary>
        /// Apply layout to the report definition
        /// </summary>
        /// <param name="typeName">design template type name</param>
        /// <param name="typeParameters">template parameters (xml)</param>
        /// <param name="reportDefinition">report definition to apply the layout (xml)</param>
        /// <returns></returns>
        public string ApplyDesign(
            string typeName,
            string typeParameters,
            string reportDefinition)
        {

            // Activator.CreateInstance needs a public parameterless constructor on the template
            // type.
            Type type = GetTemplateType(typeName);
            object templateInstance = Activator.CreateInstance(type);
            //set the type parameters
            XmlDocument xmlTypeParameters = new XmlDocument();
            xmlTypeParameters.LoadXml(typeParameters);
            // Each child of the parameters root must carry a name attribute; a name with no
            // matching public property is ignored.
            foreach (XmlNode xmlNode in xmlTypeParameters.DocumentElement.ChildNodes)
            {
                //property
                string propertyName = xmlNode.Attributes.GetNamedItem("name").Value;
                PropertyInfo templateProperty = type.GetProperty(propertyName);
                if (templateProperty != null)
                {
                    // The property receives the whole node as an XML string, not just an attribute
                    // value, so a template property must accept a string and can decode it with
                    // TemplateField.
                    templateProperty.SetValue(templateInstance, xmlNode.OuterXml, null);
                }
            }
            //apply design
            MethodInfo templateMethod = type.GetMethod("ApplyDesign");
            // The template's ApplyDesign gets the report definition string and its result is
            // turned back into a string; a type without such a method leaves the definition
            // unchanged.
            if (templateMethod != null)
            {
                return templateMethod.Invoke(templateInstance, new object[] { reportDefinition }).ToString();
            }
            else return reportDefinition;

        }

        /// <summary>
        /// Gets a given template as type
        /// </summary>
        /// <param name="typeName">type name</param>
        /// <returns></returns>
        private Type GetTemplateType(string typeName)
        {
            Type type = null;
            //assemblies
            Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
            // Assemblies are searched in AppDomain order and the first one defining the name wins;
            // the result stays null when none does.
            foreach (Assembly assembly in assemblies)
            {
                type = assembly.GetType(typeName);
                if (type != null)
                    break;
            }
            return type;
        }
    }

    /// <summary>
    /// Data record built by GetAll to describe one discovered template; TypeRef holds the Type
    /// itself, TypeName its full name.
    /// </summary>
    public class Template
    {
        private string title;
        private string description;
        private string typeName;
        private string imageUrl;
        private string previewImageUrl;
        private Type typeRef;

        public string Title
        {
            set { title = value; }
            get { return title; }
        }

        public string Description
        {
            set { description = value; }
            get { return description; }
        }

        public string TypeName
        {
            set { typeName = value; }
            get { return typeName; }
        }

        public string ImageUrl
        {
            set { imageUrl = value; }
            get { return imageUrl; }
        }

        public string PreviewImageUrl
        {
            set { previewImageUrl = value; }
            get { return previewImageUrl; }
        }

        public Type TypeRef
        {
            set { typeRef = value; }
            get { return typeRef; }
        }
    }

    /// <summary>
    /// Reads one parameter node string as ApplyDesign passes it. Example: &lt;p name="Color"
    /// value="red"&gt;&lt;style bold="1"/&gt;&lt;/p&gt; gives Value "red" and Style the XML of the
    /// style child element.
    /// </summary>
    public class TemplateField
    {
        private string value;
        private string style;

        public string Value
        {
            get { return value; }
        }

        public string Style
        {
            get { return style; }
        }

        public TemplateField(string fieldValue)
        {
            XmlDocument xmlDoc = new XmlDocument();
            try
            {
                xmlDoc.LoadXml(fieldValue);
                //value
                XmlNode xmlNode = xmlDoc.DocumentElement.Attributes.GetNamedItem("value");
                // When the XML parses but the root has no value attribute, Value stays null; Style
                // likewise stays null without a style child.
                if (xmlNode != null) value = xmlNode.Value;
                //style
                xmlNode = xmlDoc.DocumentElement.SelectSingleNode("style");
                if (xmlNode != null) style = xmlNode.OuterXml;
            }
            catch
            {
                // Input that is not well-formed XML is kept whole as Value, with Style left null.
                this.value = fieldValue;
            }
        }
    }

    /// <summary>
    /// Attribute to be used by design template types
    /// </summary>
    public class DesignTemplate : Attribute
    {
        /// <summary>
        /// 0 makes the template apply to every report type; see the filter in GetAll.
        /// </summary>
        private int reportType = 0;
        private string title;
        private string description;
        private string imageUrl;
        private string previewImageUrl;

        /// <summary>
        /// report type setted to some value will enable this layout to be shown for that report type only
        /// </summary>
        public int ReportType
        {
            get { return reportType; }
            set { reportType = value; }
        }

        /// <summary>
        /// The title of this template
        /// </summary>
        public string Title
        {  
            get { return title; }
        }

        /// <summary>
        /// The description of the template that should be shown to the user
        /// as helpfull text
        /// </summary>
        public string Description
        {
            get { return description; }
            set { description = value; }
        }
        
        public string ImageUrl
        {
            get { return imageUrl; }
            set { imageUrl = value; }
        }
        
        public string PreviewImageUrl
        {
            get { return previewImageUrl; }
            set { previewImageUrl = value; }
        }
        /// <summary>
        /// Title is the only constructor argument and has no setter, so it is fixed once the
        /// attribute is applied; the other settings are named properties.
        /// </summary>
        public DesignTemplate(string title)
        {
            this.title = title;
        }
    }

    /// <summary>
    /// Values start at 1, so the enum's default value 0 matches no named location.
    /// </summary>
    public enum FieldLocation
    {
        Header = 1,
        DataSection = 2,
        Footer = 3
    }

    /// <summary>
    /// Attribute to be used by design template types
    /// </summary>
    public class DesignField : Attribute
    {
        private string title;
        private string titleLgCode;
        private string description;
        private string descriptionLgCode;
        /// <summary>
        /// Title and Location are set only by the constructor; GetLayoutXml compares Location to
        /// choose the fields of one section.
        /// </summary>
        private FieldLocation location;
        private int orderId;
        private bool editable;
        private string defaultValue;
        private bool selected = false;

        public string Title
        {
            get { return title; }
        }

        public string TitleLgCode
        {
            get { return titleLgCode; }
            set { titleLgCode = value; }
        }

        public string Description
        {
            get { return description; }
            set { description = value; }
        }

        public string DescriptionLgCode
        {
            get { return descriptionLgCode; }
            set { descriptionLgCode = value; }
        }

        public FieldLocation Location
        {
            get { return location; }
        }

        public int OrderId
        {
            get { return orderId; }
            set { orderId = value; }
        }

        public bool Editable
        {
            get { return editable; }
            set { editable = value; }
        }

        public string DefaultValue
        {
            get { return defaultValue; }
            set { defaultValue = value; }
        }

        public bool Selected
        {
            get { return selected; }
            set { selected = value; }
        }

        /// <summary>
        /// Both arguments are required when the attribute is applied; TitleLgCode,
        /// DescriptionLgCode and the rest are optional named properties, with Selected false unless
        /// set.
        /// </summary>
        public DesignField(string title, FieldLocation location)
        {
            this.title = title;
            this.location = location;
        }
    }
}
