<?xml version="1.0" encoding="utf-8"?>
<!-- The wizard's error page: caption1 its heading, caption2 the wizard's title, param1 the error, param2 its description. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" encoding="utf-8" indent="yes" />
  <xsl:param name="caption1" />
  <xsl:param name="caption2" />
  <xsl:param name="param1" />
  <xsl:param name="param2" />
  <xsl:template match="/">
    <html>
      <head>
        <title><xsl:value-of select="$caption2" /></title>
      </head>
      <body style="font-family: Tahoma, Verdana, Arial, sans-serif; font-size: 11px; margin: 0;">
        <h1 style="font-size: 14px; margin: 0; padding: 8px 10px; background-color: #deddcf;"><xsl:value-of select="$caption2" /></h1>
        <div style="padding: 10px;">
          <h2 style="font-size: 12px;"><xsl:value-of select="$caption1" /></h2>
          <p id="error" style="color: #a00000; font-weight: bold;"><xsl:value-of select="$param1" /></p>
          <p id="description"><xsl:value-of select="$param2" /></p>
        </div>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
