/*
 * Builds the XML text of each part of a new package as strings. The fixed parts (content types,
 * core properties, workbook relationships) are ready-made fields, while the versioned parts are
 * composite-format templates that a method per part fills through String.Format. Each such method
 * asks IsStrict which namespace set to insert and, where the part carries version numbers, picks
 * them in a switch. Nothing is shared or cached between calls, so the methods can be called in any
 * order and each call returns a new string.
 */
using System;
using JalvoRia.ExcelCreator;

namespace JalvoRia.Xlsx
{
	/// <summary>
	/// The XML of each part of a new book. Each versioned part is one template: the Strict
	/// versions differ only in their namespaces, the others only in the numbers that the code
	/// reads back to tell the version (fileVersion lastEdited, AppVersion).
	/// </summary>
	internal static class XlsxInitial
	{
		/// <summary>
		/// Prefixed to every part, so each returned string opens with this declaration line, ending
		/// in CRLF, before its root element.
		/// </summary>
		private const string Declaration = "<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>\r\n";

		/// <summary>
		/// Each namespace comes as a pair: the first is written for every version that IsStrict
		/// rejects, the second for the three it accepts.
		/// </summary>
		private const string MainNs = "http://schemas.openxmlformats.org/spreadsheetml/2006/main";
		private const string MainNsStrict = "http://purl.oclc.org/ooxml/spreadsheetml/main";
		private const string RelNs = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";
		private const string RelNsStrict = "http://purl.oclc.org/ooxml/officeDocument/relationships";
		private const string DrawingNs = "http://schemas.openxmlformats.org/drawingml/2006/main";
		private const string DrawingNsStrict = "http://purl.oclc.org/ooxml/drawingml/main";
		private const string ExtendedNs = "http://schemas.openxmlformats.org/officeDocument/2006/extended-properties";
		private const string ExtendedNsStrict = "http://purl.oclc.org/ooxml/officeDocument/extendedProperties";

		/// <summary>
		/// Not built per version: the same content-types text is used whether or not the book is
		/// Strict.
		/// </summary>
		internal static readonly string Content_Types = Declaration +
			"<Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\">" +
			"<Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/>" +
			"<Default Extension=\"xml\" ContentType=\"application/xml\"/>" +
			"<Override PartName=\"/xl/workbook.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.sheet.main+xml\"/>" +
			"<Override PartName=\"/xl/theme/theme1.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.theme+xml\"/>" +
			"<Override PartName=\"/xl/styles.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.styles+xml\"/>" +
			"<Override PartName=\"/docProps/core.xml\" ContentType=\"application/vnd.openxmlformats-package.core-properties+xml\"/>" +
			"<Override PartName=\"/docProps/app.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.extended-properties+xml\"/>" +
			"</Types>";

		/// <summary>
		/// An empty root that only declares its namespaces; no property values are present in a new
		/// book.
		/// </summary>
		internal static readonly string core = Declaration +
			"<cp:coreProperties xmlns:cp=\"http://schemas.openxmlformats.org/package/2006/metadata/core-properties\"" +
			" xmlns:dc=\"http://purl.org/dc/elements/1.1/\" xmlns:dcterms=\"http://purl.org/dc/terms/\"" +
			" xmlns:dcmitype=\"http://purl.org/dc/dcmitype/\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"/>";

		// Not versioned: a new Strict book keeps these transitional types, which is why the
		// book finds styles and theme by path rather than through these relationships.
		internal static readonly string Relationships = Declaration +
			"<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\">" +
			"<Relationship Id=\"rId1\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/theme\" Target=\"theme/theme1.xml\"/>" +
			"<Relationship Id=\"rId2\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/styles\" Target=\"styles.xml\"/>" +
			"</Relationships>";

		// {0} the relationship type base, ending in "/".
		private const string RootRelationshipsTemplate = Declaration +
			"<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\">" +
			"<Relationship Id=\"rId3\" Type=\"{0}extendedProperties\" Target=\"docProps/app.xml\"/>" +
			"<Relationship Id=\"rId2\" Type=\"http://schemas.openxmlformats.org/package/2006/relationships/metadata/core-properties\" Target=\"docProps/core.xml\"/>" +
			"<Relationship Id=\"rId1\" Type=\"{0}officeDocument\" Target=\"xl/workbook.xml\"/>" +
			"</Relationships>";

		// {0} the namespace, {1} AppVersion.
		private const string AppTemplate = Declaration +
			"<Properties xmlns=\"{0}\">" +
			"<Application>Microsoft Excel</Application>" +
			"<AppVersion>{1}</AppVersion>" +
			"</Properties>";

		// {0} the main namespace.
		private const string StylesTemplate = Declaration +
			"<styleSheet xmlns=\"{0}\">" +
			"<fonts count=\"1\"><font><sz val=\"11\"/><color theme=\"1\"/><name val=\"Calibri\"/><family val=\"2\"/><scheme val=\"minor\"/></font></fonts>" +
			"<fills count=\"2\"><fill><patternFill patternType=\"none\"/></fill><fill><patternFill patternType=\"gray125\"/></fill></fills>" +
			"<borders count=\"1\"><border><left/><right/><top/><bottom/><diagonal/></border></borders>" +
			"<cellStyleXfs count=\"1\"><xf numFmtId=\"0\" fontId=\"0\" fillId=\"0\" borderId=\"0\"/></cellStyleXfs>" +
			"<cellXfs count=\"1\"><xf numFmtId=\"0\" fontId=\"0\" fillId=\"0\" borderId=\"0\" xfId=\"0\"/></cellXfs>" +
			"<cellStyles count=\"1\"><cellStyle name=\"Normal\" xfId=\"0\" builtinId=\"0\"/></cellStyles>" +
			"<dxfs count=\"0\"/>" +
			"<tableStyles count=\"0\" defaultTableStyle=\"TableStyleMedium2\" defaultPivotStyle=\"PivotStyleLight16\"/>" +
			"</styleSheet>";

		// {0} the main namespace, {1} the relationships namespace, {2} the conformance attribute
		// or nothing, {3} lastEdited and lowestEdited, {4} calcId.
		private const string WorkbookTemplate = Declaration +
			"<workbook xmlns=\"{0}\" xmlns:r=\"{1}\"{2}>" +
			"<fileVersion appName=\"xl\" lastEdited=\"{3}\" lowestEdited=\"{3}\"/>" +
			"<workbookPr/>" +
			"<bookViews><workbookView/></bookViews>" +
			"<sheets/>" +
			"<calcPr calcId=\"{4}\"/>" +
			"</workbook>";

		// {0} the main namespace, {1} the relationships namespace.
		private const string WorksheetTemplate = Declaration +
			"<worksheet xmlns=\"{0}\" xmlns:r=\"{1}\">" +
			"<sheetViews><sheetView workbookViewId=\"0\"/></sheetViews>" +
			"<sheetFormatPr defaultRowHeight=\"15\"/>" +
			"<sheetData/>" +
			"<pageMargins left=\"0.7\" right=\"0.7\" top=\"0.75\" bottom=\"0.75\" header=\"0.3\" footer=\"0.3\"/>" +
			"</worksheet>";

		// {0} the DrawingML namespace.
		private const string ThemeTemplate = Declaration +
			"<a:theme xmlns:a=\"{0}\" name=\"Office Theme\">" +
			"<a:themeElements>" +
			"<a:clrScheme name=\"Office\">" +
			"<a:dk1><a:sysClr val=\"windowText\" lastClr=\"000000\"/></a:dk1>" +
			"<a:lt1><a:sysClr val=\"window\" lastClr=\"FFFFFF\"/></a:lt1>" +
			"<a:dk2><a:srgbClr val=\"1F497D\"/></a:dk2>" +
			"<a:lt2><a:srgbClr val=\"EEECE1\"/></a:lt2>" +
			"<a:accent1><a:srgbClr val=\"4F81BD\"/></a:accent1>" +
			"<a:accent2><a:srgbClr val=\"C0504D\"/></a:accent2>" +
			"<a:accent3><a:srgbClr val=\"9BBB59\"/></a:accent3>" +
			"<a:accent4><a:srgbClr val=\"8064A2\"/></a:accent4>" +
			"<a:accent5><a:srgbClr val=\"4BACC6\"/></a:accent5>" +
			"<a:accent6><a:srgbClr val=\"F79646\"/></a:accent6>" +
			"<a:hlink><a:srgbClr val=\"0000FF\"/></a:hlink>" +
			"<a:folHlink><a:srgbClr val=\"800080\"/></a:folHlink>" +
			"</a:clrScheme>" +
			"<a:fontScheme name=\"Office\">" +
			"<a:majorFont><a:latin typeface=\"Cambria\"/><a:ea typeface=\"\"/><a:cs typeface=\"\"/></a:majorFont>" +
			"<a:minorFont><a:latin typeface=\"Calibri\"/><a:ea typeface=\"\"/><a:cs typeface=\"\"/></a:minorFont>" +
			"</a:fontScheme>" +
			"<a:fmtScheme name=\"Office\">" +
			"<a:fillStyleLst>" +
			"<a:solidFill><a:schemeClr val=\"phClr\"/></a:solidFill>" +
			"<a:solidFill><a:schemeClr val=\"phClr\"/></a:solidFill>" +
			"<a:solidFill><a:schemeClr val=\"phClr\"/></a:solidFill>" +
			"</a:fillStyleLst>" +
			"<a:lnStyleLst>" +
			"<a:ln w=\"9525\"><a:solidFill><a:schemeClr val=\"phClr\"/></a:solidFill></a:ln>" +
			"<a:ln w=\"25400\"><a:solidFill><a:schemeClr val=\"phClr\"/></a:solidFill></a:ln>" +
			"<a:ln w=\"38100\"><a:solidFill><a:schemeClr val=\"phClr\"/></a:solidFill></a:ln>" +
			"</a:lnStyleLst>" +
			"<a:effectStyleLst>" +
			"<a:effectStyle><a:effectLst/></a:effectStyle>" +
			"<a:effectStyle><a:effectLst/></a:effectStyle>" +
			"<a:effectStyle><a:effectLst/></a:effectStyle>" +
			"</a:effectStyleLst>" +
			"<a:bgFillStyleLst>" +
			"<a:solidFill><a:schemeClr val=\"phClr\"/></a:solidFill>" +
			"<a:solidFill><a:schemeClr val=\"phClr\"/></a:solidFill>" +
			"<a:solidFill><a:schemeClr val=\"phClr\"/></a:solidFill>" +
			"</a:bgFillStyleLst>" +
			"</a:fmtScheme>" +
			"</a:themeElements>" +
			"<a:objectDefaults/>" +
			"<a:extraClrSchemeLst/>" +
			"</a:theme>";

		/// <summary>
		/// Only these three enum values count as Strict; every other value, including any later
		/// added to xlsxVersion, falls to the transitional namespaces.
		/// </summary>
		private static bool IsStrict(xlsxVersion v)
		{
			// Every template method below relies on this single test, so a new Strict value must
			// be added here or it silently gets transitional namespaces.
			return v == xlsxVersion.Xlsx2013T || v == xlsxVersion.Xlsx2016T || v == xlsxVersion.Xlsx2019T;
		}

		/// <summary>
		/// Any literal brace added to one of the formatted templates must be doubled as {{ or }},
		/// or String.Format throws a FormatException; Relationships, Content_Types and core are not
		/// formatted and need no doubling.
		/// </summary>
		internal static string RootRelationships(xlsxVersion v)
		{
			// The "/" is appended here because the template joins {0} directly to the type names,
			// e.g. the transitional book gets ".../2006/relationships/officeDocument".
			return String.Format(RootRelationshipsTemplate, IsStrict(v) ? RelNsStrict + "/" : RelNs + "/");
		}

		internal static string app(xlsxVersion v)
		{
			// The number written into AppVersion; e.g. Xlsx2016T gives "16.0300" inside the Strict
			// extended-properties namespace.
			string appVersion;
			switch (v)
			{
				case xlsxVersion.Xlsx2010:
					appVersion = "14.0300";
					break;
				case xlsxVersion.Xlsx2013:
				case xlsxVersion.Xlsx2013T:
					appVersion = "15.0300";
					break;
				case xlsxVersion.Xlsx2016:
				case xlsxVersion.Xlsx2016T:
				case xlsxVersion.Xlsx2019:
				case xlsxVersion.Xlsx2019T:
					appVersion = "16.0300";
					break;
				// Any value not listed above, Strict or not, is written as "12.0000".
				default:
					appVersion = "12.0000";
					break;
			}
			// Only the namespace and AppVersion vary; the Application text is the same for every
			// version.
			return String.Format(AppTemplate, IsStrict(v) ? ExtendedNsStrict : ExtendedNs, appVersion);
		}

		internal static string styles(xlsxVersion v)
		{
			// Every version gets the same single font, two fills, one border and one cell format;
			// only the main namespace changes.
			return String.Format(StylesTemplate, IsStrict(v) ? MainNsStrict : MainNs);
		}

		internal static string workbook(xlsxVersion v)
		{
			// lastEdited is what the book reads back to pick its worksheet and theme templates.
			int lastEdited;
			// Kept as text because it is placed into the attribute as written.
			string calcId;
			switch (v)
			{
				case xlsxVersion.Xlsx2010:
					lastEdited = 5;
					calcId = "145621";
					break;
				case xlsxVersion.Xlsx2013:
				case xlsxVersion.Xlsx2013T:
					lastEdited = 6;
					calcId = "152511";
					break;
				// Xlsx2016 shares lastEdited 6 with Xlsx2013, so only calcId tells the two apart
				// in the workbook part.
				case xlsxVersion.Xlsx2016:
				case xlsxVersion.Xlsx2016T:
					lastEdited = 6;
					calcId = "162913";
					break;
				case xlsxVersion.Xlsx2019:
				case xlsxVersion.Xlsx2019T:
					lastEdited = 7;
					calcId = "191029";
					break;
				// Any value not listed above gets lastEdited 4 and calcId 125725.
				default:
					lastEdited = 4;
					calcId = "125725";
					break;
			}
			// Drives three of the five arguments, so namespaces and the conformance attribute
			// always agree with each other.
			bool strict = IsStrict(v);
			// The conformance text starts with a space so that an empty {2} still leaves a
			// well-formed start tag, and {3} fills both lastEdited and lowestEdited with one
			// value; e.g. Xlsx2019T gives lastEdited="7" lowestEdited="7", calcId="191029" and
			// conformance="strict".
			return String.Format(WorkbookTemplate,
				strict ? MainNsStrict : MainNs,
				strict ? RelNsStrict : RelNs,
				strict ? " conformance=\"strict\"" : "",
				lastEdited,
				calcId);
		}

		/// <summary>
		/// The colour scheme in this template holds the same twelve values, in the same order, as
		/// the defaults in ST_SchemeColorVal, so a change to one would leave the other out of step.
		/// </summary>
		internal static string theme(xlsxVersion v)
		{
			// Only the DrawingML namespace changes; the colour, font and format schemes are
			// identical for every version.
			return String.Format(ThemeTemplate, IsStrict(v) ? DrawingNsStrict : DrawingNs);
		}

		/// <summary>
		/// Returns an empty sheet with one view bound to workbook view 0, a default row height and
		/// page margins, but no cells.
		/// </summary>
		internal static string worksheet(xlsxVersion v)
		{
			bool strict = IsStrict(v);
			// Both namespaces are needed because the template declares the r prefix for
			// relationship ids even though the empty sheet uses none yet.
			return String.Format(WorksheetTemplate, strict ? MainNsStrict : MainNs, strict ? RelNsStrict : RelNs);
		}
	}
}
