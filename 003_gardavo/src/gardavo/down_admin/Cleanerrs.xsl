<?xml version="1.0" encoding="utf-8"?>
<!-- ADO 保存的记录集(adPersistXML)转换为普通 XML:每个 z:row 一个 row,每列一个元素 -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform" xmlns:rs="urn:schemas-microsoft-com:rowset" xmlns:z="#RowsetSchema" exclude-result-prefixes="rs z">
<xsl:output method="xml" omit-xml-declaration="yes" indent="yes" />
<xsl:template match="/">
<root><xsl:for-each select="/xml/rs:data/z:row"><row><xsl:for-each select="@*"><xsl:element name="{name()}"><xsl:value-of select="." /></xsl:element></xsl:for-each></row></xsl:for-each></root>
</xsl:template>
</xsl:stylesheet>
