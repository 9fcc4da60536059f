using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
namespace RenlaTra.ReportBuilder.Library
{
    /// <summary>
    /// Lets a page designer's property grid expand a button so each of its settings can be edited
    /// in place.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class ToolBarButton
    {
        /// <summary>
        /// Every field except isSeperator stays null until a constructor or setter assigns it,
        /// although the designer attributes declare an empty default.
        /// </summary>
        private string id;
        private string text;
        private string toolTip;
        private string imageUrl;
        private string action;
        /// <summary>
        /// Defaults to false, so only the parameterless constructor or the IsSeperator setter makes
        /// a button a divider; setting an id, image or action makes it a button again.
        /// </summary>
        private bool isSeperator;
        /// <summary>
        /// Default constructor
        /// </summary>
        public ToolBarButton()
        {
            // A button built without details is a divider. The other constructors leave this
            // false, and the ID, ImageUrl and Action setters clear it (as when the markup parser
            // builds a button), so any button given an id, image or action is never a divider
            // unless IsSeperator is later set.
            isSeperator = true;
        }
        /// <summary>
        /// Constructor with image and tool tip
        /// </summary>
        /// <param name="id">Batton ID</param>
        /// <param name="imageUrl">Displayed image</param>
        /// <param name="action">JavaScript code to execute when clicked</param>
        /// <param name="toolTip">Displayed tool tip</param>
        public ToolBarButton(string id, string imageUrl, string action, string toolTip)
            : this(id, imageUrl, null, action, toolTip)
        {
        }
        /// <summary>
        /// Constructor with image and label
        /// </summary>
        /// <param name="id">Batton ID</param>
        /// <param name="imageUrl">Displayed image</param>
        /// <param name="text">Displayed label</param>
        /// <param name="action">JavaScript code to execute when clicked</param>
        /// <param name="toolTip">Displayed tool tip</param>
        public ToolBarButton(string id, string imageUrl, string text, string action, string toolTip)
        {
            // Values are stored as given, with no null or empty checks, so callers must supply
            // whatever the toolbar rendering needs.
            this.id = id;
            // The image-and-tool-tip constructor passes null here, giving a button with no label.
            this.text = text;
            this.toolTip = toolTip;
            this.imageUrl = imageUrl;
            // This is script text that runs on click, so anything assigned here becomes code in
            // the page.
            this.action = action;
        }
        /// <summary>
        /// Button ID
        /// </summary> 
        [Category("Appearance"),
        NotifyParentProperty(true),
        DefaultValue(""),
        Description("Batton ID"),
        Bindable(true),
        Localizable(false)]
        public virtual string ID
        {
            get
            {
                return this.id;
            }
            set
            {
                this.id = value;
                this.isSeperator = false;
            }
        }
        /// <summary>
        /// Displayed label
        /// </summary> 
        [Category("Appearance"),
        NotifyParentProperty(true),
        DefaultValue(""),
        Description("Displayed label"),
        Bindable(true),
        Localizable(true)]
        public virtual string Text
        {
            get
            {
                return this.text;
            }
            set
            {
                this.text = value;
            }
        }
        /// <summary>
        /// Displayed tool tip
        /// </summary> 
        [Category("Appearance"),
        NotifyParentProperty(true),
        DefaultValue(""),
        Description("Displayed tool tip"),
        Bindable(true),
        Localizable(true)]
        public virtual string ToolTip
        {
            get
            {
                return this.toolTip;
            }
            set
            {
                this.toolTip = value;
            }
        }
        /// <summary>
        /// Displayed image
        /// </summary> 
        [Category("Appearance"),
        NotifyParentProperty(true),
        DefaultValue(""),
        Description("Displayed image"),
        Bindable(true),
        Localizable(true)]
        public virtual string ImageUrl
        {
            get
            {
                return this.imageUrl;
            }
            set
            {
                this.imageUrl = value;
                this.isSeperator = false;
            }
        }
        /// <summary>
        /// JavaScript code to execute when clicked
        /// </summary> 
        [Category("Behavior"),
        NotifyParentProperty(true),
        DefaultValue(""),
        Description("JavaScript code to execute when clicked"),
        Bindable(true),
        Localizable(false)]
        public virtual string Action
        {
            // Script that runs on click, stored as given. It is not localizable because
            // translating it would change the behaviour.
            get
            {
                return this.action;
            }
            set
            {
                this.action = value;
                this.isSeperator = false;
            }
        }
        /// <summary>
        /// Indicates whether the button is a separator
        /// </summary> 
        [Category("Behavior"),
        NotifyParentProperty(true),
        DefaultValue(""),
        Description("JavaScript code to execute when clicked"),
        Bindable(true),
        Localizable(false)]
        public virtual bool IsSeperator
        {
            get
            {
                return this.isSeperator;
            }
            set
            {
                this.isSeperator = value;
            }
        }
    }
}
