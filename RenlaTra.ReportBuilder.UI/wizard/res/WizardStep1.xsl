<?xml version="1.0" encoding="utf-8"?>
<!-- Step 1: the report types; the answer is the chosen type's id. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" encoding="utf-8" indent="yes" />
  <xsl:param name="styles" />
  <xsl:param name="caption1" />
  <xsl:template match="/">
    <html>
      <head>
        <style type="text/css"><xsl:value-of select="$styles" /></style>
        <script type="text/javascript"><![CDATA[
function GetStepValue() { return document.querySelector("input[name=ReportType]:checked").value; }
function SetStepValue(value) { var input = document.getElementById("ReportType" + value); if (input) input.checked = true; }
]]></script>
      </head>
      <body>
        <h2><xsl:value-of select="$caption1" /></h2>
        <xsl:for-each select="root/ReportType">
          <div class="choice">
            <label>
              <input type="radio" name="ReportType" id="ReportType{@id}" value="{@id}">
                <xsl:if test="position() = 1"><xsl:attribute name="checked">checked</xsl:attribute></xsl:if>
              </input>
              <img src="{@image}" alt="" />
              <b><xsl:value-of select="@title" /></b>
            </label>
            <div><xsl:value-of select="@description" /></div>
          </div>
        </xsl:for-each>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
