<?xml version="1.0" encoding="utf-8"?>
<!-- The start page: the CRM's query page in a frame, and the button that hands its query to the wizard. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" encoding="utf-8" indent="yes" />
  <xsl:param name="styles" />
  <xsl:param name="param1" />
  <xsl:param name="caption1" />
  <xsl:template match="/">
    <html>
      <head>
        <title><xsl:value-of select="$caption1" /></title>
        <style type="text/css"><xsl:value-of select="$styles" /></style>
        <script type="text/javascript"><xsl:value-of select="$param1" disable-output-escaping="yes" /></script>
      </head>
      <body>
        <h1><xsl:value-of select="$caption1" /></h1>
        <iframe id="advFind" name="advFind" class="step" src="/AdvancedFind/AdvFind.aspx"></iframe>
        <div class="buttons">
          <button id="btnStart" type="button" onclick="StartWizard();"><xsl:value-of select="$caption1" /> &gt;</button>
        </div>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
