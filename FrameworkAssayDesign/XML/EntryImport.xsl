<?xml version="1.0" encoding="utf-8"?>
<!-- Turns CAssay.FinalPrimerSetXml (root pdex) into the Entry node that SaveAssayXml writes
     into the assay file: the assay and its final primer set as an instrument imports them. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
	<xsl:output method="xml" encoding="utf-8"/>

	<xsl:template match="/pdex">
		<Entry>
			<Name><xsl:value-of select="Name"/></Name>
			<Application><xsl:value-of select="Application"/></Application>
			<Description><xsl:value-of select="Description"/></Description>
			<User><xsl:value-of select="User"/></User>
			<ForwardPCRPrimer>
				<xsl:apply-templates select="PrimerSet/PCRPrimerPair/ParsedSequence[Reverse='False']"/>
			</ForwardPCRPrimer>
			<ReversePCRPrimer>
				<xsl:apply-templates select="PrimerSet/PCRPrimerPair/ParsedSequence[Reverse='True']"/>
			</ReversePCRPrimer>
			<SequencingPrimer>
				<xsl:apply-templates select="PrimerSet/ParsedSequence"/>
			</SequencingPrimer>
			<SequenceToAnalyze><xsl:value-of select="PrimerSet/ParsedSequence/SequenceToAnalyze/Sequence"/></SequenceToAnalyze>
			<Polymorphisms>
				<xsl:copy-of select="Polymorphisms/Pair"/>
			</Polymorphisms>
		</Entry>
	</xsl:template>

	<xsl:template match="ParsedSequence">
		<Name><xsl:value-of select="Name"/></Name>
		<Sequence><xsl:value-of select="Sequence"/></Sequence>
	</xsl:template>
</xsl:stylesheet>
