<?xml version="1.0" encoding="utf-8"?>
<!-- The save dialog: a new report by name, or one of the entity's CRM reports to save over. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" encoding="utf-8" indent="yes" />
  <xsl:param name="styles" />
  <xsl:param name="script" />
  <xsl:param name="caption1" />
  <xsl:param name="caption2" />
  <xsl:param name="caption3" />
  <xsl:param name="caption4" />
  <xsl:param name="caption5" />
  <xsl:param name="caption6" />
  <xsl:param name="caption7" />
  <xsl:template match="/">
    <html>
      <head>
        <title><xsl:value-of select="$caption1" /></title>
        <style type="text/css"><xsl:value-of select="$styles" /></style>
        <script type="text/javascript"><xsl:value-of select="$script" disable-output-escaping="yes" /></script>
      </head>
      <body>
        <h1><xsl:value-of select="$caption1" /></h1>
        <p class="content"><xsl:value-of select="$caption2" /></p>
        <div class="choice">
          <label><input type="radio" name="SaveAs" id="saveNew" value="new" checked="checked" /><xsl:value-of select="$caption5" /></label>
          <p><xsl:value-of select="$caption7" /><xsl:text> </xsl:text><input type="text" id="reportName" size="40" /></p>
        </div>
        <div class="choice">
          <label><input type="radio" name="SaveAs" id="saveExisting" value="existing" /><xsl:value-of select="$caption6" /></label>
          <p>
            <select id="reportId">
              <xsl:for-each select="relatedreports/report">
                <option value="{@id}"><xsl:value-of select="@name" /></option>
              </xsl:for-each>
            </select>
          </p>
        </div>
        <div class="buttons">
          <button type="button" id="btnOk" onclick="Ok();"><xsl:value-of select="$caption3" /></button>
          <xsl:text> </xsl:text><button type="button" onclick="window.close();"><xsl:value-of select="$caption4" /></button>
        </div>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
