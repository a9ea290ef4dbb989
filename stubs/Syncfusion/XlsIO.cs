// Stand-in for Syncfusion.XlsIO (paid, not served here): the members the layer calls, over ClosedXML.
// A range's CellStyle changes only that range; assigning a style copies it onto the range.
using System.Globalization;
using ClosedXML.Excel;

namespace Syncfusion.XlsIO;

public enum ExcelHAlign
{
    HAlignLeft = XLAlignmentHorizontalValues.Left,
    HAlignCenter = XLAlignmentHorizontalValues.Center,
    HAlignRight = XLAlignmentHorizontalValues.Right
}

public interface IWorksheet
{
    /// <summary>The whole sheet; index it with an address such as "A1" or "A1:C1".</summary>
    IRange Range { get; }
    /// <summary>The columns of the used range.</summary>
    IRange[] Columns { get; }
}

public interface IRange
{
    IRange this[string address] { get; }
    string Text { set; }
    double Number { set; }
    /// <summary>Parsed as if typed into the cell: a number becomes a number.</summary>
    string Value { set; }
    string Formula { set; }
    IStyle CellStyle { get; set; }
    void AutofitColumns();
    void Merge();
}

public interface IStyle
{
    IFont Font { get; }
    ExcelHAlign HorizontalAlignment { set; }
    string NumberFormat { set; }
}

public interface IFont
{
    bool Bold { set; }
}

public class XlsIOWorksheet : IWorksheet
{
    private readonly IXLWorksheet _worksheet;

    public XlsIOWorksheet(IXLWorksheet worksheet)
    {
        _worksheet = worksheet;
    }

    public IRange Range => new XlsIORange(_worksheet.AsRange());

    public IRange[] Columns => _worksheet.RangeUsed()?.Columns().Select(c => (IRange)new XlsIORange(c.AsRange())).ToArray() ?? [];
}

public class XlsIORange : IRange
{
    private readonly IXLRange _range;

    public XlsIORange(IXLRange range)
    {
        _range = range;
    }

    public IRange this[string address] => new XlsIORange(_range.Worksheet.Range(address));
    public string Text { set => _range.Value = value; }
    public double Number { set => _range.Value = value; }
    public string Value { set => _range.Value = double.TryParse(value, CultureInfo.CurrentCulture, out var number) ? number : value; }
    public string Formula { set => _range.FormulaA1 = value; }

    public IStyle CellStyle
    {
        get => new XlsIOStyle(_range.Style);
        set => _range.Style = ((XlsIOStyle)value).Style;
    }

    public void AutofitColumns()
    {
        var first = _range.RangeAddress.FirstAddress;
        var last = _range.RangeAddress.LastAddress;
        _range.Worksheet.Columns(first.ColumnNumber, last.ColumnNumber).AdjustToContents(first.RowNumber, last.RowNumber);
    }

    public void Merge() => _range.Merge();
}

/// <summary>A style of a range, or, made over XLWorkbook.DefaultStyle, one that stands alone until assigned.</summary>
public class XlsIOStyle : IStyle, IFont
{
    public XlsIOStyle(IXLStyle style)
    {
        Style = style;
    }

    public IXLStyle Style { get; }
    public IFont Font => this;
    public bool Bold { set => Style.Font.Bold = value; }
    public ExcelHAlign HorizontalAlignment { set => Style.Alignment.Horizontal = (XLAlignmentHorizontalValues)value; }
    public string NumberFormat { set => Style.NumberFormat.Format = value; }
}
