<?xml version="1.0" encoding="utf-8"?>
<!--
  Primer set information for the info pane of the assay window (AssayWindow.DoTransform).
  Input: PrimerSet.BriefXml. Parameters: index (the primer set's id), type (the assay type),
  offset (the assay's align offset, added to the positions) and path (the program's images folder).
  Positions are shown 1-based plus the offset, as the polymorphism positions are.
  The caller keeps only what lies between <body> and </body>, so body carries no attributes.
-->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" encoding="utf-8" />

  <xsl:param name="index" />
  <xsl:param name="type" />
  <xsl:param name="offset" select="0" />
  <xsl:param name="path" />

  <xsl:template match="/PrimerSet">
    <html>
      <head>
        <title>Primer set <xsl:value-of select="$index" /></title>
      </head>
      <body>
        <h3>Primer set #<xsl:value-of select="$index" /> (<xsl:value-of select="$type" />)</h3>
        <p>Score: <xsl:value-of select="Score" /> (<xsl:value-of select="Quality" />)</p>
        <table border="1" cellspacing="0" cellpadding="2">
          <tr>
            <th>Primer</th>
            <th>Sequence (5'-3')</th>
            <th>5' end</th>
            <th>3' end</th>
            <th>Tm (&#176;C)</th>
            <th>GC (%)</th>
          </tr>
          <xsl:apply-templates select="PCRPrimerPair/ParsedSequence | ParsedSequence" />
        </table>
        <p>
          PCR product: <xsl:value-of select="PCRPrimerPair/AmpliconLength" /> bp,
          GC <xsl:value-of select="PCRPrimerPair/GCContent" /> %,
          score <xsl:value-of select="PCRPrimerPair/Score" />
        </p>
        <xsl:if test="ParsedSequence/SequenceToAnalyze/Sequence">
          <p>Sequence to analyze: <xsl:value-of select="ParsedSequence/SequenceToAnalyze/Sequence" /></p>
        </xsl:if>
        <xsl:choose>
          <xsl:when test="//Warning">
            <p>Warnings:</p>
            <ul>
              <xsl:for-each select="//Warning">
                <li><xsl:value-of select="." /></li>
              </xsl:for-each>
            </ul>
          </xsl:when>
          <xsl:otherwise>
            <p>No warnings.</p>
          </xsl:otherwise>
        </xsl:choose>
      </body>
    </html>
  </xsl:template>

  <xsl:template match="ParsedSequence">
    <tr>
      <td>
        <xsl:choose>
          <xsl:when test="@primerType = 'SequencingPrimer'">Sequencing</xsl:when>
          <xsl:when test="Reverse = 'True'">Reverse PCR</xsl:when>
          <xsl:otherwise>Forward PCR</xsl:otherwise>
        </xsl:choose>
        <xsl:if test="string(Name) != ''"> (<xsl:value-of select="Name" />)</xsl:if>
      </td>
      <td><xsl:value-of select="Sequence" /></td>
      <td><xsl:value-of select="End5PrimingPosition + 1 + $offset" /></td>
      <td><xsl:value-of select="End3PrimingPosition + 1 + $offset" /></td>
      <td><xsl:value-of select="MeltingTemperature" /></td>
      <td><xsl:value-of select="GCContent" /></td>
    </tr>
  </xsl:template>
</xsl:stylesheet>
