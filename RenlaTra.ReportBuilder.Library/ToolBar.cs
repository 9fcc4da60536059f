/*
 * Server control that renders a menu bar as an HTML table: a left cell holds one span per button
 * and a right cell holds the title. Buttons come from the Items list, which ASP.NET fills from the
 * control's inner markup. Each button is drawn either as a separator image or as a clickable span
 * with an optional icon and text. Rendering depends on HtmlTextWriter queuing AddAttribute calls
 * for the next RenderBeginTag, so attributes must be added just before the tag they belong to. An
 * empty shadow div follows the table when ShowShadow is set.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Drawing;
using System.Resources;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Web.UI.WebControls;
using System.Collections.Generic;
using System.Security.Permissions;

namespace RenlaTra.ReportBuilder.Library
{
    /// <summary>
    /// ParseChildren maps the markup's inner elements onto the Items default property.
    /// </summary>
    [ToolboxData("<{0}:ToolBar ID=\"ToolBar\" runat=\"server\"> </{0}:ToolBar>")]
    [DefaultProperty("Items")] 
    [ParseChildren(true, "Items")]
    public class ToolBar : WebControl
    {
        List<ToolBarButton> buttons;

        //construtor
        #region Constructor
        public ToolBar()
        {
            buttons = new List<ToolBarButton>();
            // Default style class for the outer table. A CssClass set in markup replaces it,
            // because markup values are applied after construction.
            CssClass = "mnuBar";
        }
        #endregion

        //properties
        #region Properties
        [Editor("System.ComponentModel.Design.CollectionEditor, System.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof(System.Drawing.Design.UITypeEditor))]
        [PersistenceMode(PersistenceMode.InnerDefaultProperty)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Category("Behavior"),
        Description("The tool bar buttons collection")]
        public List<ToolBarButton> Items
        {
            // Returns the live list, so callers and the page parser add buttons to it directly.
            // There is no setter.
            get { return buttons; }
        }

        string title;
        [NotifyParentProperty(true),
        Category("Appearance"),
        Bindable(true),
        Localizable(false),
        DefaultValue(""),
        Description("Tool bar title text")]
        public virtual string Title
        {
            get { return title; }
            set { title = value; }
        }

        bool showShadow;
        [Category("Appearance"),
        Description("Display toolbar shadow"),
        NotifyParentProperty(true),
        Localizable(false),
        Bindable(true),
        DefaultValue("")]
        public bool ShowShadow
        {
            get { return showShadow; }
            set { showShadow = value; }
        }
        #endregion

        //render toolbar
        #region Render
        protected override void Render(HtmlTextWriter writer)
        {
            // The table id is a fixed value and is not derived from the control's ID.
            writer.AddAttribute(HtmlTextWriterAttribute.Id, "mnuBar1");
            writer.AddAttribute(HtmlTextWriterAttribute.Cellpadding, "0");
            writer.AddAttribute(HtmlTextWriterAttribute.Cellspacing, "0");
            writer.AddAttribute(HtmlTextWriterAttribute.Class, CssClass);
            writer.RenderBeginTag(HtmlTextWriterTag.Table);

            writer.RenderBeginTag(HtmlTextWriterTag.Tr); 
            writer.AddAttribute(HtmlTextWriterAttribute.Class, "icMenu");
            writer.AddAttribute(HtmlTextWriterAttribute.Align, "left");
            writer.AddAttribute(HtmlTextWriterAttribute.Nowrap, "");
            writer.RenderBeginTag(HtmlTextWriterTag.Td);

            foreach (ToolBarButton btn in buttons)
            {
                // A separator renders only a spacer image between two non-breaking spaces. Its
                // other properties are not used.
                if (btn.IsSeperator)
                {
                    writer.Write("&nbsp;");
                    writer.AddAttribute(HtmlTextWriterAttribute.Src, "/_imgs/mnu_hSpacer.gif");
                    writer.RenderBeginTag(HtmlTextWriterTag.Img);
                    writer.RenderEndTag();
                    writer.Write("&nbsp;");
                }
                else
                {
                #region Image List element
                writer.AddAttribute(HtmlTextWriterAttribute.Id, btn.ID);
                writer.AddAttribute(HtmlTextWriterAttribute.Tabindex, "0");
                writer.AddAttribute(HtmlTextWriterAttribute.Class, "menu");
                
                // Horizontal padding depends on content: icon with text gets 4px/5px, icon only
                // gets 3px/3px, and text only gets 7px/7px. The pl and pr attributes repeat the
                // left and right values as plain numbers.
                if (btn.ImageUrl != null && btn.ImageUrl.Length > 0)
                {
                    if (btn.Text != null && btn.Text.Length > 0)
                    {
                        writer.AddAttribute(HtmlTextWriterAttribute.Style, "padding: 3px 5px 0px 4px");
                        writer.AddAttribute("pl", "4");
                        writer.AddAttribute("pr", "5");
                    }
                    else
                    {
                        writer.AddAttribute(HtmlTextWriterAttribute.Style, "padding: 3px 3px 0px 3px");
                        writer.AddAttribute("pl", "3");
                        writer.AddAttribute("pr", "3");
                    }
                }
                else
                {
                    writer.AddAttribute(HtmlTextWriterAttribute.Style, "padding: 3px 7px 0px 7px");
                    writer.AddAttribute("pl", "7");
                    writer.AddAttribute("pr", "7");
                }

                // The button's Action string goes into a custom action attribute on the same span,
                // and the inline click handler refers to it by that name.
                writer.AddAttribute(HtmlTextWriterAttribute.Onclick, 
                                    "window.execScript(action)");
                writer.AddAttribute(HtmlTextWriterAttribute.Title, btn.ToolTip);

                writer.AddAttribute("action", btn.Action);
                writer.RenderBeginTag(HtmlTextWriterTag.Span);
                
                writer.AddAttribute(HtmlTextWriterAttribute.Class, "mnuBtn");
                writer.RenderBeginTag(HtmlTextWriterTag.Div);

                // Icon and text are both optional. A button with neither renders an empty div
                // inside its span.
                if (btn.ImageUrl != null && btn.ImageUrl.Length > 0)
                {
                    writer.AddAttribute(HtmlTextWriterAttribute.Class, "mnuBtn");
                    writer.AddAttribute(HtmlTextWriterAttribute.Src, btn.ImageUrl);
                    writer.RenderBeginTag(HtmlTextWriterTag.Img);
                    writer.RenderEndTag();
                }
                if (btn.Text != null && btn.Text.Length > 0)
                {
                    writer.Write("&nbsp;" + btn.Text);
                }
                // Closes the div, then the button span.
                writer.RenderEndTag();
                writer.RenderEndTag();
                #endregion
                }
            }
            // Closes the buttons cell. The next cell holds a nested table for the title.
            writer.RenderEndTag();
            writer.RenderBeginTag(HtmlTextWriterTag.Td);
            // This attribute is queued after the td has been opened, so the class applies to the
            // nested table, not to the cell.
            writer.AddAttribute(HtmlTextWriterAttribute.Class, "stdTable");
            writer.RenderBeginTag(HtmlTextWriterTag.Table);
            writer.RenderBeginTag(HtmlTextWriterTag.Tr);
            writer.AddAttribute(HtmlTextWriterAttribute.Class, "mnuTitle mnuRight");
            writer.RenderBeginTag(HtmlTextWriterTag.Td);
            writer.AddAttribute(HtmlTextWriterAttribute.Id, "mnuTitle");
            writer.AddAttribute(HtmlTextWriterAttribute.Class, "mnuTitle");
            writer.RenderBeginTag(HtmlTextWriterTag.Nobr);
            
            // Title is null until set, and writing null outputs nothing.
            writer.Write(Title); 

            // Closes the nobr, title cell, inner row, inner table, outer cell, outer row and outer
            // table, in that order.
            writer.RenderEndTag();
            writer.RenderEndTag();
            writer.RenderEndTag();
            writer.RenderEndTag();
            writer.RenderEndTag();
            writer.RenderEndTag();
            writer.RenderEndTag();

            // The shadow is a separate empty div placed after the table and styled only by its
            // class.
            if (showShadow)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Class, "toolbarShadow");
                writer.RenderBeginTag(HtmlTextWriterTag.Div);
                writer.RenderEndTag();
            }
        }
        #endregion
    }
}
