<?xml version="1.0" encoding="utf-8"?>
<!-- Step 2: the design templates of the chosen report type; the answer is the template's type name. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" encoding="utf-8" indent="yes" />
  <xsl:param name="styles" />
  <xsl:param name="caption1" />
  <xsl:template match="/">
    <html>
      <head>
        <style type="text/css"><xsl:value-of select="$styles" /></style>
        <script type="text/javascript"><![CDATA[
function GetStepValue() { var input = document.querySelector("input[name=Template]:checked"); return input ? input.value : null; }
function SetStepValue(value) { var inputs = document.getElementsByName("Template"); for (var i = 0; i < inputs.length; i++) if (inputs[i].value == value) inputs[i].checked = true; }
]]></script>
      </head>
      <body>
        <h2><xsl:value-of select="$caption1" /></h2>
        <xsl:for-each select="root/Template">
          <div class="choice">
            <label>
              <input type="radio" name="Template" value="{@typeName}">
                <xsl:if test="position() = 1"><xsl:attribute name="checked">checked</xsl:attribute></xsl:if>
              </input>
              <img src="{@imageUrl}" alt="" />
              <b><xsl:value-of select="@title" /></b>
            </label>
            <div><xsl:value-of select="@description" /></div>
          </div>
        </xsl:for-each>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
