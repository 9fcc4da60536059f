<?xml version="1.0" encoding="utf-8"?>
<!-- The add-ons' preferences dialog: one tab for each add-on that has preferences, its page in a frame. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" encoding="utf-8" indent="yes" />
  <xsl:param name="caption1" />
  <xsl:param name="caption2" />
  <xsl:param name="caption3" />
  <xsl:param name="caption4" />
  <xsl:param name="caption5" />
  <xsl:template match="/">
    <html>
      <head>
        <title><xsl:value-of select="$caption1" /></title>
      </head>
      <body style="font-family: Tahoma, Verdana, Arial, sans-serif; font-size: 11px; margin: 0;">
        <h1 style="font-size: 14px; margin: 0; padding: 8px 10px; background-color: #deddcf;"><xsl:value-of select="$caption2" /></h1>
        <p style="padding: 0 10px;"><xsl:value-of select="$caption3" /></p>
        <ul id="addons">
          <xsl:for-each select="AddOns/AddOn">
            <li><a href="{@url}" target="preferences" id="addon_{.}"><xsl:value-of select="@title" /></a></li>
          </xsl:for-each>
        </ul>
        <iframe name="preferences" style="width: 100%; height: 300px; border: 0;">
          <xsl:if test="AddOns/AddOn"><xsl:attribute name="src"><xsl:value-of select="AddOns/AddOn[1]/@url" /></xsl:attribute></xsl:if>
        </iframe>
        <div style="text-align: right; padding: 8px 10px;">
          <button type="button" onclick="window.returnValue = true; window.close();"><xsl:value-of select="$caption4" /></button>
          <xsl:text> </xsl:text><button type="button" onclick="window.close();"><xsl:value-of select="$caption5" /></button>
        </div>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
