/*
 * Builds an Excel report of monthly royalty figures per author from a workbook template and
 * returns it as a memory stream. Export loads the saved per-author rows, lays freshly computed
 * daily statistics over the rows that match by month, year and author, and reads two system
 * parameters as the salary base and the percentage. It then copies the template and hands the rows
 * to BuildWorksheetList. That method writes a header row, one data row per author and a sums row,
 * stepping through columns with GetNextColumnLetter. For the final styling passes, GetColumnLetter
 * turns a 1-based column number into letters.
 */
using Newtonsoft.Json;
using GALREVAN.Dictionary.Entities;
using GALREVAN.Dictionary.SystemParameters.Business;
using GALREVAN.Framework.BackgroundProcesses.ImportExport;
using GALREVAN.Framework.Common.Extensions;
using GALREVAN.RoyaltyFundsMng.ExtendBusiness.Interface;
using GALREVAN.RoyaltyFundsMng.ExtendBusiness.Model;
using GALREVAN.RoyaltyFundsMng.ExtendEntities;
using Syncfusion.XlsIO;
using Microsoft.AspNetCore.Hosting;

namespace GALREVAN.RoyaltyFundsMng.ExtendBusiness.Excel {
	public class ExportRoyaltyFundDetailsGroupByAuthorsService : IExportRoyaltyFundDetailsGroupByAuthorsService {
		private readonly IETLRoyaltyFundDetailsServicecs _eTLRoyaltyFundDetailsServicecs;
		private readonly IETLStaticRoyalFundDetailByAuthorsService _eTLStaticRoyalFundDetailByAuthorsService;
		private readonly IWebHostEnvironment _environment;
		private readonly ISysParamService _sysParamService;
		public ExportRoyaltyFundDetailsGroupByAuthorsService(
			IETLRoyaltyFundDetailsServicecs eTLRoyaltyFundDetailsServicecs,
			IETLStaticRoyalFundDetailByAuthorsService eTLStaticRoyalFundDetailByAuthorsService,
			IWebHostEnvironment environment,
			ISysParamService sysParamsService) {
			_eTLRoyaltyFundDetailsServicecs = eTLRoyaltyFundDetailsServicecs;
			_eTLStaticRoyalFundDetailByAuthorsService = eTLStaticRoyalFundDetailByAuthorsService;
			_environment= environment;
			_sysParamService = sysParamsService;
		}
		public async Task<MemoryStream> Export(Guid applicationId, ETLRoyaltyFundDetailsQueryModel queryModel) {
			var webRootPath = _environment.WebRootPath;
			var baseFolder = "ExcelTemplate";
			var templateFile = Path.Combine(webRootPath, baseFolder, "ExportRoyaltyFundDetailsGroupByAuthors.xlsx");
			// A fresh GUID in the name gives each call its own file next to the template, e.g.
			// Virtual_<guid>_ExportRoyaltyFundDetailsGroupByAuthors.xlsx.
			var virtualFile = Path.Combine(webRootPath, baseFolder, $"Virtual_{Guid.NewGuid()}_ExportRoyaltyFundDetailsGroupByAuthors.xlsx");
			ExcelFileHandler? handler = null;
			try {
				// Saved rows are loaded first so that fresh statistics can be laid over them; the
				// list is then changed in place.
				var savedRows = await _eTLStaticRoyalFundDetailByAuthorsService.ListAllAsync(applicationId, queryModel);
				var getStatics = await _eTLRoyaltyFundDetailsServicecs.StaticsGroupByAuthors(applicationId, queryModel);
				foreach (var item in getStatics) {
					// Only the first saved row with the same month, year and author is taken. A
					// matched row is removed and a clone carrying the fresh daily figures is
					// appended, so updated authors move to the end of the list, while unmatched
					// statistics items are appended as they are.
					var oldData = savedRows.FirstOrDefault(x=>x.Month == item.Month && x.Year == item.Year && x.AuthorId == item.AuthorId);
					if(oldData != null) {
						savedRows.Remove(oldData);
						oldData.StaticsByMonth = item.StaticsByMonth;
						oldData.StaticsByMonthJson = item.StaticsByMonthJson;
						savedRows.Add(oldData.Clone());
					} else {
						savedRows.Add(item);
					}
				}
				// Both parameters are looked up by key for the application. The salary value must
				// parse as int and the percentage as float under the current culture's number
				// format, otherwise Parse throws and the export fails through the catch below.
				var salaryParam = await _sysParamService.FindByKeyAsync(applicationId, "luong-co-so");
				var percentageParam = await _sysParamService.FindByKeyAsync(applicationId, "phan-tram-luong-co-so");
				var salary = int.Parse(salaryParam.Value);
				var percentage = float.Parse(percentageParam.Value);
				// Each export fills its own working copy, so exports running at once do not collide.
				File.Copy(templateFile, virtualFile);
				// Only the working copy is opened; the template on disk is only ever copied.
				handler = new ExcelFileHandler(virtualFile, FileMode.Open);
				handler.DefaultConfigureExcel();
				handler.GetWorksheet(0);

				// The parsed salary and percentage are passed down to price each author's summed
				// daily figures.
				await BuildWorksheetList(handler, savedRows,percentage,salary);

				//Save and return the Memory Stream instance
				return await Task.FromResult(handler.SaveMemoryStream());
			} catch (Exception ex) {
				// Rethrows with the same message and keeps the original as the inner exception.
				throw new Exception(ex.Message, ex);
			} finally {
				// The handler is null when the failure came before the working copy was opened;
				// otherwise it is disposed before the copy is deleted.
				if (handler != null)
					handler.Dispose();
				// Runs even on failure so no working copy is left behind.
				File.Delete(virtualFile);
			}
		}
		/// <summary>
		/// Writes header, one row per author and a sums row into the first sheet; the first row drives
		/// the day-column count and the title, so an empty list gives the headers alone.
		/// </summary>
		private async Task BuildWorksheetList(ExcelFileHandler handler, List<ETLStaticRoyalFundDetailByAuthor> model, float percentage, int salary) {
			//Get first worksheet from "Worksheets" collection of the workbook
			var worksheet = handler.GetWorksheet(0);

			// Styling
			var dataStyleWithBorderCenter = handler.CreateStyleTableRowCenter();
			var dataStyleWithBorderRight = handler.CreateStyleTableRowRight();
			var dataStyleWithBorderLeft = handler.CreateStyleTableRowLeft();
			handler.StyleHeader(); //Style heading of the excel file
			#region Data

			// Row 2 holds the column headers and row 1 the merged title; this counter is also
			// advanced once per author, so data rows start at 3.
			var positionHeader = 2 + 0;
			worksheet.Range[$"A{positionHeader}"].Text = "STT";
			worksheet.Range[$"A{positionHeader}"].AutofitColumns();
			worksheet.Range[$"A{positionHeader}"].CellStyle.Font.Bold = true;
			worksheet.Range[$"B{positionHeader}"].Text = "Họ tên";
			worksheet.Range[$"B{positionHeader}"].CellStyle.Font.Bold = true;
			worksheet.Range[$"C{positionHeader}"].Text = "Chức danh";
			worksheet.Range[$"C{positionHeader}"].AutofitColumns();
			var text = "C";

			// One column per day of the first row, starting at D; every author is assumed to have the
			// same number of days, otherwise later columns shift.
			for (int i = 1; i <= model.FirstOrDefault()?.StaticsByMonth.Count; i++) {
				text = GetNextColumnLetter(text);
				worksheet.Range[$"{text}{positionHeader}"].Text = $"{i}/{model.FirstOrDefault()?.Month}";
				worksheet.Range[$"{text}{positionHeader}"].CellStyle.Font.Bold = true;
			}
			// Eleven fixed columns follow the days; with 30 days they run from AH to AR.
			text = GetNextColumnLetter(text);
			worksheet.Range[$"{text}{positionHeader}"].Text = $"Trừ định mức";
			worksheet.Range[$"{text}{positionHeader}"].AutofitColumns();
			worksheet.Range[$"{text}{positionHeader}"].CellStyle.Font.Bold = true;
			text = GetNextColumnLetter(text);
			worksheet.Range[$"{text}{positionHeader}"].Text = $"Tổng hệ số còn lại";
			worksheet.Range[$"{text}{positionHeader}"].AutofitColumns();
			worksheet.Range[$"{text}{positionHeader}"].CellStyle.Font.Bold = true;
			text = GetNextColumnLetter(text);
			worksheet.Range[$"{text}{positionHeader}"].Text = $"Thành tiền";
			worksheet.Range[$"{text}{positionHeader}"].AutofitColumns();
			worksheet.Range[$"{text}{positionHeader}"].CellStyle.Font.Bold = true;
			text = GetNextColumnLetter(text);
			worksheet.Range[$"{text}{positionHeader}"].Text = $"Audio";
			worksheet.Range[$"{text}{positionHeader}"].CellStyle.Font.Bold = true;
			text = GetNextColumnLetter(text);
			worksheet.Range[$"{text}{positionHeader}"].Text = $"Quản lý trang";
			worksheet.Range[$"{text}{positionHeader}"].CellStyle.Font.Bold = true;
			worksheet.Range[$"{text}{positionHeader}"].AutofitColumns();
			text = GetNextColumnLetter(text);
			worksheet.Range[$"{text}{positionHeader}"].Text = $"Khai thác";
			worksheet.Range[$"{text}{positionHeader}"].CellStyle.Font.Bold = true;
			worksheet.Range[$"{text}{positionHeader}"].AutofitColumns();
			text = GetNextColumnLetter(text);
			worksheet.Range[$"{text}{positionHeader}"].Text = $"Hỗ trợ tác phẩm";
			worksheet.Range[$"{text}{positionHeader}"].CellStyle.Font.Bold = true;
			worksheet.Range[$"{text}{positionHeader}"].AutofitColumns();
			text = GetNextColumnLetter(text);
			worksheet.Range[$"{text}{positionHeader}"].Text = $"Nhuận bút khuyến khích vượt định mức";
			worksheet.Range[$"{text}{positionHeader}"].CellStyle.Font.Bold = true;
			worksheet.Range[$"{text}{positionHeader}"].AutofitColumns();
			text = GetNextColumnLetter(text);
			worksheet.Range[$"{text}{positionHeader}"].Text = $"Thưởng bài, ảnh chất lượng tháng";
			worksheet.Range[$"{text}{positionHeader}"].CellStyle.Font.Bold = true;
			worksheet.Range[$"{text}{positionHeader}"].AutofitColumns();
			text = GetNextColumnLetter(text);
			worksheet.Range[$"{text}{positionHeader}"].Text = $"Tổng cộng";
			worksheet.Range[$"{text}{positionHeader}"].CellStyle.Font.Bold = true;
			worksheet.Range[$"{text}{positionHeader}"].AutofitColumns();
			text = GetNextColumnLetter(text);
			worksheet.Range[$"{text}{positionHeader}"].Text = $"Ghi chú";
			worksheet.Range[$"{text}{positionHeader}"].CellStyle.Font.Bold = true;
			worksheet.Range[$"{text}{positionHeader}"].AutofitColumns();
			// The title is merged across row 1 up to the last header column and takes month and
			// year from the first row; for an empty list both print as empty text.
			worksheet.Range[$"A{1}:{text}{1}"].Merge();
			worksheet.Range[$"A{1}:{text}{1}"].Value = "NHUẬN BÚT BÁO IN THÁNG " + model.FirstOrDefault()?.Month + " NĂM " + model.FirstOrDefault()?.Year;
			for (int i = 0; i < model?.Count; i++) {
				// Null JSON is read as an empty array, giving 0; [1.5, 2.25] gives 3.75. This sum,
				// not the stored fields, drives the coefficient, money and total cells.
				var sumStaticsByMonth = JsonConvert.DeserializeObject<List<double>>(model[i]?.StaticsByMonthJson ?? "[]").Sum();
				worksheet.Range[$"A{positionHeader + 1}"].Text = $"{i + 1}";
				worksheet.Range[$"A{positionHeader + 1}"].CellStyle = dataStyleWithBorderCenter;
				worksheet.Range[$"B{positionHeader + 1}"].Text = $"{model[i]?.AuthorName}";
				worksheet.Range[$"B{positionHeader + 1}"].CellStyle = dataStyleWithBorderLeft;
				worksheet.Range[$"C{positionHeader + 1}"].Text = $"{model[i]?.AuthorPseudonym}";
				worksheet.Range[$"C{positionHeader + 1}"].CellStyle = dataStyleWithBorderCenter;
				// Each data row restarts at C so its day values land under the day headers from D
				// onward.
				text = "C";
				for (var j = 0; j < model[i]?.StaticsByMonth.Count; j++) {
					text = GetNextColumnLetter(text);
					// A null day value is written as 0, and others are rounded to three decimals,
					// e.g. 1.23456 becomes 1.235.
					worksheet.Range[$"{text}{positionHeader + 1}"].Number = (model[i]?.StaticsByMonth[j])==null
						?0
						:Math.Round((double)model[i]?.StaticsByMonth[j], 3);
					worksheet.Range[$"{text}{positionHeader + 1}"].CellStyle = dataStyleWithBorderCenter;
				}
				text = GetNextColumnLetter(text);
				// The deduction is written from the stored field without rounding, or 0 when it is
				// null.
				worksheet.Range[$"{text}{positionHeader + 1}"].Number = (model[i]?.Deductible == null)
					? 0
					: (double)model[i]?.Deductible;
				worksheet.Range[$"{text}{positionHeader + 1}"].CellStyle = dataStyleWithBorderCenter;
				text = GetNextColumnLetter(text);
				// Writes 0 when RemainingCoefficient is null; otherwise it writes the rounded JSON
				// sum, not the field's own value.
				worksheet.Range[$"{text}{positionHeader + 1}"].Number = (model[i]?.RemainingCoefficient==null)
					? 0
					:Math.Round(sumStaticsByMonth, 3);
				worksheet.Range[$"{text}{positionHeader + 1}"].CellStyle = dataStyleWithBorderCenter;
				text = GetNextColumnLetter(text);
				// Money is the JSON sum times the salary times the percentage, e.g. 3.75 ×
				// 1,000,000 × 0.1 = 375,000. The TotalMoney field only decides between this and 0.
				worksheet.Range[$"{text}{positionHeader + 1}"].Number = (model[i]?.TotalMoney==null)
					? 0
					:sumStaticsByMonth * salary * percentage;
				worksheet.Range[$"{text}{positionHeader + 1}"].CellStyle = dataStyleWithBorderCenter;
				// The same currency format is applied to each following money column up to the
				// total.
				worksheet.Range[$"{text}{positionHeader + 1}"].CellStyle.NumberFormat = "#,##0 [$đ]";
				text = GetNextColumnLetter(text);
				worksheet.Range[$"{text}{positionHeader + 1}"].Number = (model[i]?.Audio == null)
					? 0
					: (double)model[i]?.Audio;
				worksheet.Range[$"{text}{positionHeader + 1}"].CellStyle = dataStyleWithBorderCenter;
				worksheet.Range[$"{text}{positionHeader + 1}"].CellStyle.NumberFormat = "#,##0 [$đ]";
				text = GetNextColumnLetter(text);
				worksheet.Range[$"{text}{positionHeader + 1}"].Number = (model[i]?.PageManager == null)
					? 0
					: (double)model[i]?.PageManager;
				worksheet.Range[$"{text}{positionHeader + 1}"].CellStyle = dataStyleWithBorderCenter;
				worksheet.Range[$"{text}{positionHeader + 1}"].CellStyle.NumberFormat = "#,##0 [$đ]";
				text = GetNextColumnLetter(text);
				worksheet.Range[$"{text}{positionHeader + 1}"].Number = (model[i]?.Exploit == null)
					? 0
					: (double)model[i]?.Exploit;
				worksheet.Range[$"{text}{positionHeader + 1}"].CellStyle = dataStyleWithBorderCenter;
				worksheet.Range[$"{text}{positionHeader + 1}"].CellStyle.NumberFormat = "#,##0 [$đ]";
				text = GetNextColumnLetter(text);
				worksheet.Range[$"{text}{positionHeader + 1}"].Number = (model[i]?.SupportiveWords == null)
					? 0
					: (double)model[i]?.SupportiveWords;
				worksheet.Range[$"{text}{positionHeader + 1}"].CellStyle = dataStyleWithBorderCenter;
				worksheet.Range[$"{text}{positionHeader + 1}"].CellStyle.NumberFormat = "#,##0 [$đ]";
				text = GetNextColumnLetter(text);
				worksheet.Range[$"{text}{positionHeader + 1}"].Number = (model[i]?.ExceedanceBonus == null)
					? 0
					: (double)model[i]?.ExceedanceBonus;
				worksheet.Range[$"{text}{positionHeader + 1}"].CellStyle = dataStyleWithBorderCenter;
				worksheet.Range[$"{text}{positionHeader + 1}"].CellStyle.NumberFormat = "#,##0 [$đ]";
				text = GetNextColumnLetter(text);
				worksheet.Range[$"{text}{positionHeader + 1}"].Number = (model[i]?.MonthlyQualityReward == null)
					? 0
					: (double)model[i]?.MonthlyQualityReward;
				worksheet.Range[$"{text}{positionHeader + 1}"].CellStyle = dataStyleWithBorderCenter;
				worksheet.Range[$"{text}{positionHeader + 1}"].CellStyle.NumberFormat = "#,##0 [$đ]";
				text = GetNextColumnLetter(text);
				// Total is the fresh payment plus the six bonus columns; a null bonus counts as 0.
				worksheet.Range[$"{text}{positionHeader + 1}"].Number = (model[i]?.TotalAmount == null)
					? 0
					: (sumStaticsByMonth * salary * percentage)
					  + (model[i]?.Audio ?? 0)
					  + (model[i]?.PageManager ?? 0)
					  + (model[i]?.Exploit ?? 0)
					  + (model[i]?.SupportiveWords ?? 0)
					  + (model[i]?.ExceedanceBonus ?? 0)
					  + (model[i]?.MonthlyQualityReward ?? 0);
				worksheet.Range[$"{text}{positionHeader + 1}"].CellStyle = dataStyleWithBorderCenter;
				worksheet.Range[$"{text}{positionHeader + 1}"].CellStyle.NumberFormat = "#,##0 [$đ]";
				text = GetNextColumnLetter(text);
				worksheet.Range[$"{text}{positionHeader + 1}"].Text = $"{model[i]?.Description}";
				worksheet.Range[$"{text}{positionHeader + 1}"].CellStyle = dataStyleWithBorderLeft;

				// Moves to the next sheet row; the sums row below works out its position from the
				// count rather than from this counter.
				positionHeader++;
			}

		#endregion Data

		#region Tổng cộng

		// Data occupies rows 3 to 2 + Count, so the sums row comes next. With 5 authors it is row
		// 8 and each formula reads rows 3 to 7; an empty list puts it at row 3.
		var posTake = 2 + model.Count + 1;
			worksheet.Range[$"A{posTake}:C{posTake}"].Merge();

			worksheet.Range[$"A{posTake}"].Text = $"Tổng cộng";
			worksheet.Range[$"A{posTake}"].CellStyle.Font.Bold = true;
			worksheet.Range[$"A{posTake}"].CellStyle.HorizontalAlignment = ExcelHAlign.HAlignCenter;
			var assignColumnName = "D";
			// Formulas cover the day columns plus the ten numeric columns after them, leaving the
			// note column without one. With 30 days that is D through AQ; an empty list skips the
			// loop.
			for (var i = 1; i <= model.FirstOrDefault()?.StaticsByMonth.Count + 10; i++) {
				worksheet.Range[$"{assignColumnName}{posTake}"].Formula = $"SUM({assignColumnName}{2+1}:{assignColumnName}{posTake - 1})";
				worksheet.Range[$"{assignColumnName}{posTake}"].CellStyle.NumberFormat = "0.00";
				assignColumnName = GetNextColumnLetter(assignColumnName);
			}
			// Borders, bold and the currency format go on every column the sheet reports,
			// replacing the 0.00 format set just above.
			for (var i = 1; i <= worksheet.Columns.Count(); i++) {
				worksheet.Range[$"{GetColumnLetter(i)}{posTake}"].CellStyle = dataStyleWithBorderCenter;
				worksheet.Range[$"{GetColumnLetter(i)}{posTake}"].CellStyle.Font.Bold = true;
				worksheet.Range[$"{GetColumnLetter(i)}{posTake}"].CellStyle.NumberFormat = "#,##0 [$đ]";
			}
            // Reapplies the shared centred style and bold from D (column 4) across the day columns
            // and the two coefficient columns that follow them.
            for (int i = 1;i <= model.FirstOrDefault()?.StaticsByMonth.Count + 2; i++)
            {
				worksheet.Range[$"{GetColumnLetter(i + 3)}{posTake}"].CellStyle = dataStyleWithBorderCenter;
				worksheet.Range[$"{GetColumnLetter(i + 3)}{posTake}"].CellStyle.Font.Bold = true;

			}
		}
		#endregion Tổng cộng

		/// <summary>
		/// Advances a column name by one: D becomes E, Z becomes AA, AD becomes AE and AZ becomes
		/// BA. Names of three or more letters come back unchanged.
		/// </summary>
		private string GetNextColumnLetter(string currentLetter) {
			if (currentLetter.Length == 1) {
				if (currentLetter[0] == 'Z')
					return "AA"; // Nếu đã là 'Z', chuẩn bị lên 'AA'

				return ((char)(currentLetter[0] + 1)).ToString(); // Thay đổi ký tự tiếp theo trong bảng chữ cái

			} else if (currentLetter.Length == 2) {
				if (currentLetter[1] == 'Z') {
					char nextFirstChar = (char)(currentLetter[0] + 1);
					return $"{nextFirstChar}A"; // Thêm ký tự cho ký tự đầu tiên và trở lại 'A'
				}

				char nextSecondChar = (char)(currentLetter[1] + 1);
				return $"{currentLetter[0]}{nextSecondChar}"; // Thay đổi ký tự thứ hai trong bảng chữ cái
			}

			return currentLetter; // Trường hợp ngoại lệ, không thay đổi tên cột
		}
		/// <summary>
		/// Converts a 1-based column number to letters in base 26 with no zero digit. For 28, the
		/// first remainder is 1 ('B') and 1 is left, whose remainder 0 gives 'A', so the result is
		/// AB. Zero or a negative number gives an empty string.
		/// </summary>
		private string NumberToColumnLetter(int columnNumber)
		{
			string columnLetter = "";
			while (columnNumber > 0)
			{
				int remainder = (columnNumber - 1) % 26;
				columnLetter = Convert.ToChar(65 + remainder) + columnLetter;
				columnNumber = (columnNumber - remainder) / 26;
			}
			return columnLetter;
		}
		/// <summary>
		/// Used by the sums-row styling loops, which count columns by number rather than by letter.
		/// </summary>
		private string GetColumnLetter(int columnIndex)
		{
			return NumberToColumnLetter(columnIndex);
		}
	}
}
