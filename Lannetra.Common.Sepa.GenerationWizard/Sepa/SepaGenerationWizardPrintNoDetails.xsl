<?xml version="1.0" encoding="utf-8"?>
<!-- Printout of the SEPA wizard's lists as counts per list and owner (input: SepaGenerationWizardForm.GetXmlPrintData). -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" encoding="utf-8" />
  <xsl:template match="/root">
    <html>
      <head>
        <title>IBAN + BIC</title>
        <style>body { font-family: Arial; font-size: 10pt } table { border-collapse: collapse } td, th { border: 1px solid #999; padding: 2px 4px; text-align: left }</style>
      </head>
      <body>
        <h1>IBAN + BIC: <xsl:value-of select="Company" /></h1>
        <p>Stand: <xsl:value-of select="Date" /></p>
        <table>
          <tr><th>Liste</th><th>Art</th><th>Anzahl</th></tr>
          <xsl:for-each select="OwnerLists/OwnerList">
            <tr>
              <td><xsl:value-of select="Title" /></td>
              <td><xsl:value-of select="Owner" /></td>
              <td><xsl:value-of select="Count" /></td>
            </tr>
          </xsl:for-each>
        </table>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
