<?xml version="1.0" encoding="utf-8"?>
<!-- Turns the SDF text of a CAN database into its HTML page. Comments hold escaped break tags,
     so they are written with disable-output-escaping. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:template match="/Network">
    <html>
      <head>
        <title>CAN database</title>
      </head>
      <body>
        <h1>CAN database</h1>
        <p><xsl:value-of select="Comment" disable-output-escaping="yes" /></p>
        <h2>Nodes</h2>
        <table border="1">
          <tr><th>Node</th><th>Comment</th></tr>
          <xsl:for-each select="Node">
            <tr>
              <td><xsl:value-of select="Name" /></td>
              <td><xsl:value-of select="Comment" disable-output-escaping="yes" /></td>
            </tr>
          </xsl:for-each>
        </table>
        <h2>Messages</h2>
        <xsl:for-each select="Message">
          <h3><xsl:value-of select="Name" /></h3>
          <p>Id <xsl:value-of select="Id" />, DLC <xsl:value-of select="DLC" />, transmitted by <xsl:value-of select="Transmitter" /></p>
          <p><xsl:value-of select="Comment" disable-output-escaping="yes" /></p>
          <table border="1">
            <tr>
              <th>Signal</th><th>Multiplexer</th><th>Start bit</th><th>Length</th><th>Byte order</th><th>Value type</th>
              <th>Factor</th><th>Offset</th><th>Minimum</th><th>Maximum</th><th>Unit</th><th>Receivers</th><th>Comment</th>
            </tr>
            <xsl:for-each select="Signal">
              <tr>
                <td><xsl:value-of select="Name" /></td>
                <td><xsl:value-of select="Multiplexer" /></td>
                <td><xsl:value-of select="StartBit" /></td>
                <td><xsl:value-of select="Length" /></td>
                <td><xsl:value-of select="ByteOrder" /></td>
                <td><xsl:value-of select="ValueType" /></td>
                <td><xsl:value-of select="Factor" /></td>
                <td><xsl:value-of select="Offset" /></td>
                <td><xsl:value-of select="Minimum" /></td>
                <td><xsl:value-of select="Maximum" /></td>
                <td><xsl:value-of select="Unit" /></td>
                <td><xsl:value-of select="Receivers" /></td>
                <td><xsl:value-of select="Comment" disable-output-escaping="yes" /></td>
              </tr>
            </xsl:for-each>
          </table>
        </xsl:for-each>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
