// Stand-in for the maker's framework (GALREVAN.Framework), which is not served here: its Excel file
// handler, over ClosedXML through the Syncfusion.XlsIO stand-in.
using ClosedXML.Excel;
using Syncfusion.XlsIO;

namespace GALREVAN.Framework.BackgroundProcesses.ImportExport;

public class ExcelFileHandler : IDisposable
{
    private readonly FileStream _file;
    private readonly XLWorkbook _workbook;
    private IXLWorksheet _worksheet;

    public ExcelFileHandler(string path, FileMode mode)
    {
        _file = new FileStream(path, mode, FileAccess.ReadWrite);
        _workbook = new XLWorkbook(_file);
    }

    /// <summary>The framework sets the file version to xlsx here; ClosedXML writes only xlsx, so nothing is left to set.</summary>
    public void DefaultConfigureExcel()
    {
    }

    /// <summary>The sheet at a 0-based index; later styling of the header goes to it.</summary>
    public IWorksheet GetWorksheet(int index)
    {
        _worksheet = _workbook.Worksheet(index + 1);
        return new XlsIOWorksheet(_worksheet);
    }

    public IStyle CreateStyleTableRowCenter() => CreateStyleTableRow(ExcelHAlign.HAlignCenter);
    public IStyle CreateStyleTableRowRight() => CreateStyleTableRow(ExcelHAlign.HAlignRight);
    public IStyle CreateStyleTableRowLeft() => CreateStyleTableRow(ExcelHAlign.HAlignLeft);

    /// <summary>The title row of the last sheet taken: bold and centred.</summary>
    public void StyleHeader()
    {
        _worksheet.Row(1).Style.Font.SetBold().Alignment.SetHorizontal(XLAlignmentHorizontalValues.Center);
    }

    /// <summary>The workbook as xlsx, positioned at 0.</summary>
    public MemoryStream SaveMemoryStream()
    {
        var stream = new MemoryStream();
        _workbook.SaveAs(stream);
        stream.Position = 0;
        return stream;
    }

    public void Dispose()
    {
        _workbook.Dispose();
        _file.Dispose();
    }

    private IStyle CreateStyleTableRow(ExcelHAlign alignment)
    {
        var style = new XlsIOStyle(XLWorkbook.DefaultStyle) { HorizontalAlignment = alignment };
        // OutsideBorder is for ranges: a style standing alone takes each side.
        var border = style.Style.Border;
        border.LeftBorder = border.RightBorder = border.TopBorder = border.BottomBorder = XLBorderStyleValues.Thin;
        return style;
    }
}
