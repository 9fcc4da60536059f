<?xml version="1.0" encoding="utf-8"?>
<!-- Step 4.1: the table's column editor, driven by the toolbar (AddColumn, DeleteColumn, MoveColumn)
     and by WizardStep4_1.js, which builds the rows and the answer. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" encoding="utf-8" indent="yes" />
  <xsl:param name="styles" />
  <xsl:param name="script" />
  <xsl:param name="toolbar" />
  <xsl:param name="caption1" />
  <xsl:param name="param1" /><xsl:param name="param2" /><xsl:param name="param3" /><xsl:param name="param4" />
  <xsl:param name="param5" /><xsl:param name="param6" /><xsl:param name="param7" /><xsl:param name="param8" />
  <xsl:param name="param9" /><xsl:param name="param10" /><xsl:param name="param11" /><xsl:param name="param12" />
  <xsl:param name="param13" /><xsl:param name="param14" /><xsl:param name="param15" /><xsl:param name="param16" />
  <xsl:param name="param17" /><xsl:param name="param18" /><xsl:param name="param19" />
  <xsl:template match="/">
    <html>
      <head>
        <style type="text/css"><xsl:value-of select="$styles" /></style>
        <script type="text/javascript"><xsl:value-of select="$script" disable-output-escaping="yes" /></script>
      </head>
      <body onload="Init();">
        <xsl:value-of select="$toolbar" disable-output-escaping="yes" />
        <h2><xsl:value-of select="$caption1" /></h2>
        <table id="columns" class="grid">
          <thead>
            <tr>
              <th><xsl:value-of select="$param1" /></th>
              <th><xsl:value-of select="$param2" /></th>
              <th><xsl:value-of select="$param3" /></th>
              <th><xsl:value-of select="$param4" /></th>
              <th><xsl:value-of select="$param5" /></th>
              <th><xsl:value-of select="$param14" /></th>
            </tr>
          </thead>
          <tbody id="columnRows"></tbody>
        </table>
        <div style="display: none;">
          <span id="captionNewColumn"><xsl:value-of select="$param12" /></span>
          <select id="functionTemplate">
            <option value=""></option>
            <option value="Sum">Sum</option>
            <option value="Count">Count</option>
            <option value="Avg">Avg</option>
            <option value="Min">Min</option>
            <option value="Max">Max</option>
          </select>
          <select id="formatTemplate">
            <option value=""></option>
            <option value="1"><xsl:value-of select="$param6" /></option>
            <option value="2"><xsl:value-of select="$param7" /></option>
            <option value="3"><xsl:value-of select="$param8" /></option>
            <option value="4"><xsl:value-of select="$param9" /></option>
            <option value="5"><xsl:value-of select="$param10" /></option>
            <option value="6"><xsl:value-of select="$param11" /></option>
          </select>
        </div>
        <div id="expressionEditor" class="choice" style="display: none;">
          <b><xsl:value-of select="$param13" /></b>
          <p><xsl:value-of select="$param14" /><br /><textarea id="expressionValue" rows="3" cols="70"></textarea></p>
          <p>
            <xsl:value-of select="$param15" /><xsl:text> </xsl:text><select id="expressionField"></select>
            <xsl:text> </xsl:text><button type="button" onclick="AppendField();"><xsl:value-of select="$param16" /></button>
          </p>
          <p>
            <xsl:value-of select="$param19" /><xsl:text> </xsl:text>
            <select id="expressionDataType">
              <option value="string">string</option>
              <option value="integer">integer</option>
              <option value="money">money</option>
              <option value="datetime">datetime</option>
            </select>
          </p>
          <button type="button" onclick="CloseExpression(true);"><xsl:value-of select="$param17" /></button>
          <xsl:text> </xsl:text><button type="button" onclick="CloseExpression(false);"><xsl:value-of select="$param18" /></button>
        </div>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
