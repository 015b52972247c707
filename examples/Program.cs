using System;
using System.Data;
using System.Globalization;
using System.IO;
using JalvoRia.ExcelCreator;
using JalvoRia.ExcelCreator.Xlsx;

// Writes two workbooks into the folder given as the first argument: a new one, and a copy of it
// filled further with the first one as its template.
string folder = args.Length > 0 ? args[0] : ".";
Directory.CreateDirectory(folder);
string bookName = Path.Combine(folder, "example.xlsx");
string copyName = Path.Combine(folder, "example-from-template.xlsx");

using (CreatorExpress creator = new CreatorExpress())
{
	creator.Error += (sender, e) => Console.WriteLine("  error: {0}", e.ErrorNo);

	creator.CreateBook(bookName, 2, xlsxVersion.Xlsx2019);
	creator.Cell("A1").Value = "Item";
	creator.Cell("B1").Value = "Count";
	creator.Cell("C1").Value = "Price";
	creator.Cell("A2").Value = "Apples";
	creator.Cell("B2").Value = 12;
	creator.Cell("C2").Value = 1.25;
	creator.Cell("A3").Value = "Date";
	creator.Cell("B3").Value = new DateTime(2026, 12, 14, 9, 30, 0);
	creator.Cell("A4:C5").Value = 0;
	creator.Cell("A6").Value2("styled", 0);
	Console.WriteLine("{0}, sheet 0: A1:C3 text, numbers and a date; A4:C5 zeros; A6 with attribute {1}", bookName, 0);

	DataTable table = new DataTable();
	table.Columns.Add("Name", typeof(string));
	table.Columns.Add("Quantity", typeof(int));
	table.Columns.Add("Weight", typeof(double));
	table.Rows.Add("Bolt", 100, 0.5);
	table.Rows.Add("Nut", 250, DBNull.Value);
	table.Rows.Add("Washer", 75, 0.1);
	creator.SheetNo = 1;
	creator.Pos(0, 0).Value = "Parts";
	creator.Cell("A2");
	creator.SetDataSource(table);
	Console.WriteLine("{0}, sheet 1: A1 title, A2:C4 from a DataTable of {1} rows", bookName, table.Rows.Count);
	creator.CloseBook(true);
	Console.WriteLine("saved {0} ({1})", bookName, creator.ErrorNo);

	creator.RefAttrMode = true;
	creator.OpenBook(copyName, bookName);
	creator.Cell("D1").Value = "Note";
	creator.Cell("D2").Value = "written from the template";
	Console.WriteLine("{0}, sheet 0: D1:D2 text", copyName);

	// A cell before the last one written can't be written: the sheet is streamed in order.
	creator.ResourceCulture = CultureInfo.GetCultureInfo("en");
	creator.Cell("A1").Value = "too late";
	Console.WriteLine("writing A1 after D2: {0} ({1})", creator.ErrorMessage, creator.ErrorNo);

	creator.CloseBook(true);
	Console.WriteLine("saved {0} ({1})", copyName, creator.ErrorNo);
}
