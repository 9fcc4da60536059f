<?xml version="1.0" encoding="utf-8"?>
<!-- The report page: the toolbar (save, refresh, download, close), the report rendered in a frame by
     a POST of the wizard's parameters, and the message shown after a save with its back toolbar. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" encoding="utf-8" indent="yes" />
  <xsl:param name="styles" />
  <xsl:param name="script" />
  <xsl:param name="toolbar" />
  <xsl:param name="toolbar2" />
  <xsl:param name="caption1" />
  <xsl:param name="caption2" />
  <xsl:param name="caption3" />
  <xsl:param name="caption4" />
  <xsl:param name="param1" />
  <xsl:template match="/">
    <html>
      <head>
        <title><xsl:value-of select="$caption1" /> - <xsl:value-of select="$caption2" /></title>
        <style type="text/css"><xsl:value-of select="$styles" /></style>
        <script type="text/javascript"><xsl:value-of select="$script" disable-output-escaping="yes" /></script>
      </head>
      <body onload="Init();">
        <div id="generator">
          <xsl:value-of select="$toolbar" disable-output-escaping="yes" />
          <xsl:if test="$param1 = '1'"><div id="watermark" class="watermark">Trial version</div></xsl:if>
          <iframe id="reportFrame" name="reportFrame" class="step"></iframe>
        </div>
        <div id="saved" style="display: none;">
          <xsl:value-of select="$toolbar2" disable-output-escaping="yes" />
          <p class="content"><xsl:value-of select="$caption3" /></p>
          <p class="content"><xsl:value-of select="$caption4" /></p>
        </div>
        <form id="reportForm" method="post" action="GenerateReport.aspx" target="reportFrame" style="display: none;">
          <input type="hidden" name="ReportParams" />
          <input type="hidden" name="ObjectTypeId" />
          <input type="hidden" name="DownloadFile" />
          <input type="hidden" name="SaveFile" />
          <input type="hidden" name="ReportName" />
          <input type="hidden" name="ReportID" />
        </form>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
