<?xml version="1.0" encoding="utf-8"?>
<!-- Step 4.2: the chart settings (type, data value and its function, category value, axis titles);
     WizardStep4_2.js fills the field lists from the query and builds the answer. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" encoding="utf-8" indent="yes" />
  <xsl:param name="styles" />
  <xsl:param name="script" />
  <xsl:param name="caption1" /><xsl:param name="caption2" /><xsl:param name="caption3" /><xsl:param name="caption4" />
  <xsl:param name="caption5" /><xsl:param name="caption6" /><xsl:param name="caption7" /><xsl:param name="caption8" />
  <xsl:param name="caption9" />
  <xsl:param name="param1" /><xsl:param name="param2" /><xsl:param name="param3" /><xsl:param name="param4" />
  <xsl:param name="param5" /><xsl:param name="param6" /><xsl:param name="param7" /><xsl:param name="param8" />
  <xsl:template match="/">
    <html>
      <head>
        <style type="text/css"><xsl:value-of select="$styles" /></style>
        <script type="text/javascript"><xsl:value-of select="$script" disable-output-escaping="yes" /></script>
      </head>
      <body onload="Init();">
        <h2><xsl:value-of select="$caption1" /></h2>
        <table class="grid">
          <tr>
            <td><xsl:value-of select="$caption2" /></td>
            <td>
              <select id="chartType">
                <option value="Column">Column</option>
                <option value="Bar">Bar</option>
                <option value="Line">Line</option>
                <option value="Pie">Pie</option>
                <option value="Area">Area</option>
              </select>
            </td>
          </tr>
          <tr>
            <td><xsl:value-of select="$caption8" /></td>
            <td>
              <xsl:value-of select="$caption3" /><xsl:text> </xsl:text><select id="dataField"></select>
              <xsl:text> </xsl:text><xsl:value-of select="$caption4" /><xsl:text> </xsl:text>
              <select id="dataFunction">
                <option value="Sum">Sum</option>
                <option value="Count">Count</option>
                <option value="Avg">Avg</option>
                <option value="Min">Min</option>
                <option value="Max">Max</option>
              </select>
            </td>
          </tr>
          <tr>
            <td><xsl:value-of select="$caption9" /></td>
            <td><select id="categoryField"></select></td>
          </tr>
          <tr>
            <td><xsl:value-of select="$caption5" /></td>
            <td>
              <xsl:value-of select="$caption6" /><xsl:text> </xsl:text><input type="text" id="axisXTitle" />
              <xsl:text> </xsl:text><xsl:value-of select="$caption7" /><xsl:text> </xsl:text><input type="text" id="axisYTitle" />
            </td>
          </tr>
        </table>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
