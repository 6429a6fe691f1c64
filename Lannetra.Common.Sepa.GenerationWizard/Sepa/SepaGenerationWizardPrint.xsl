<?xml version="1.0" encoding="utf-8"?>
<!-- Printout of the SEPA wizard's lists with every bank item (input: SepaGenerationWizardForm.GetXmlPrintData). -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" encoding="utf-8" />
  <xsl:template match="/root">
    <html>
      <head>
        <title>IBAN + BIC</title>
        <style>body { font-family: Arial; font-size: 10pt } table { border-collapse: collapse; width: 100% } td, th { border: 1px solid #999; padding: 2px 4px; text-align: left }</style>
      </head>
      <body>
        <h1>IBAN + BIC: <xsl:value-of select="Company" /></h1>
        <p>Stand: <xsl:value-of select="Date" /></p>
        <xsl:for-each select="OwnerLists/OwnerList">
          <h2><xsl:value-of select="Title" /> – <xsl:value-of select="Owner" /> (<xsl:value-of select="Count" />)</h2>
          <table>
            <tr><th>Kontoinhaber</th><th>BLZ</th><th>Kontonummer</th><th>IBAN</th><th>BIC</th></tr>
            <xsl:for-each select="Item">
              <tr>
                <td><xsl:value-of select="Accountholder" /></td>
                <td><xsl:value-of select="BankCode" /></td>
                <td><xsl:value-of select="AccountNumber" /></td>
                <td><xsl:value-of select="Iban" /></td>
                <td><xsl:value-of select="Bic" /></td>
              </tr>
            </xsl:for-each>
          </table>
        </xsl:for-each>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
