<?xml version="1.0" encoding="utf-8"?>
<!-- The wizard stage: the steps in a frame, one after another, with Back, Next, Finish and Cancel. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" encoding="utf-8" indent="yes" />
  <xsl:param name="styles" />
  <xsl:param name="param1" />
  <xsl:param name="param2" />
  <xsl:param name="param3" />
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
        <script type="text/javascript"><xsl:value-of select="$param1" disable-output-escaping="yes" /></script>
      </head>
      <body onload="LoadStep(0);">
        <h1><xsl:value-of select="$caption1" /> <span id="stepOutOf" style="float: right;" data-format="{$caption7}"></span></h1>
        <xsl:if test="$param3 != ''"><div id="watermark" class="watermark"><xsl:value-of select="$param3" /></div></xsl:if>
        <img id="loading" src="{$param2}" alt="" style="display: none;" />
        <iframe id="stepFrame" name="stepFrame" class="step" onload="StepLoaded();"></iframe>
        <div class="buttons">
          <button id="btnBack" type="button" onclick="Back();"><xsl:value-of select="$caption3" /></button>
          <button id="btnNext" type="button" onclick="Next();"><xsl:value-of select="$caption4" /></button>
          <button id="btnFinish" type="button" onclick="Finish();"><xsl:value-of select="$caption5" /></button>
          <button id="btnCancel" type="button" onclick="Cancel();"><xsl:value-of select="$caption6" /></button>
        </div>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
