<?xml version="1.0" encoding="utf-8"?>
<!-- Steps 3 and 5: the template's header or footer fields, each chosen or left out; an editable
     one takes a value. The answer is <Fields> with a <Field name value> for each chosen field. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" encoding="utf-8" indent="yes" />
  <xsl:param name="styles" />
  <xsl:param name="caption1" />
  <xsl:param name="caption2" />
  <xsl:template match="/">
    <html>
      <head>
        <style type="text/css"><xsl:value-of select="$styles" /></style>
        <script type="text/javascript"><![CDATA[
function XmlEscape(text) { return String(text).replace(/&/g, "&amp;").replace(/</g, "&lt;").replace(/>/g, "&gt;").replace(/"/g, "&quot;"); }
function GetStepValue()
{
    var xml = "<Fields>";
    var boxes = document.getElementsByName("Field");
    for (var i = 0; i < boxes.length; i++)
    {
        if (!boxes[i].checked) continue;
        var input = document.getElementById("value_" + boxes[i].value);
        xml += "<Field name=\"" + XmlEscape(boxes[i].value) + "\" value=\"" + XmlEscape(input ? input.value : "") + "\" />";
    }
    return xml + "</Fields>";
}
function SetStepValue(value)
{
    var fields = new DOMParser().parseFromString(value, "text/xml").getElementsByTagName("Field");
    var boxes = document.getElementsByName("Field");
    for (var i = 0; i < boxes.length; i++) boxes[i].checked = false;
    for (var j = 0; j < fields.length; j++)
    {
        var name = fields[j].getAttribute("name");
        var box = document.getElementById("field_" + name);
        if (box) box.checked = true;
        var input = document.getElementById("value_" + name);
        if (input) input.value = fields[j].getAttribute("value");
    }
}
]]></script>
      </head>
      <body>
        <h2><xsl:value-of select="$caption1" /></h2>
        <p><xsl:value-of select="$caption2" /></p>
        <table class="grid">
          <xsl:for-each select="layout/Field">
            <tr>
              <td>
                <label>
                  <input type="checkbox" name="Field" id="field_{@name}" value="{@name}">
                    <xsl:if test="@selected = '1'"><xsl:attribute name="checked">checked</xsl:attribute></xsl:if>
                  </input>
                  <xsl:value-of select="@title" />
                </label>
              </td>
              <td>
                <xsl:if test="@editable = '1'"><input type="text" id="value_{@name}" value="{@defaultValue}" size="50" /></xsl:if>
                <xsl:value-of select="@description" />
              </td>
            </tr>
          </xsl:for-each>
        </table>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
