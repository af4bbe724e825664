/*
 * Drives one hidden Excel instance through COM interop, opened on a single workbook, and reads and
 * writes cells of its active sheet. The constructor opens the file and keeps the first workbook
 * and its active sheet. Callers then use Write and Read, and finish either with Save() followed by
 * KillExcel, or with Save(Array, ...), which writes, saves and ends the process itself. Kill finds
 * the Excel process from the application's window handle and terminates it.
 */
using System;
using System.Reflection;
using System.Diagnostics;
using Excel = Microsoft.Office.Interop.Excel;
using System.Runtime.InteropServices;

namespace Pelberia.Common
{
	public class ExcelFile
	{
        public Excel.ApplicationClass excelApp;
		private Excel.Workbooks workbooks;
		private Excel.Workbook workbook;
		private Excel.Sheets sheets;
		public Excel.Worksheet worksheet;
		
		private string excelFileName;
		private static bool isInitialed = false;

		[DllImport("user32.dll", CharSet = CharSet.Auto)]
		public static extern uint GetWindowThreadProcessId(IntPtr hWnd, uint[] processID);

		public int WorksheetRowCount
		{
			// Rows.Count counts every row of the worksheet grid, not just the used ones;
			// WorksheetColCount behaves the same way for columns.
			get { return this.worksheet.Rows.Count; }
		}

		public int WorksheetColCount
		{
			get { return this.worksheet.Columns.Count; }
		}

		public ExcelFile(string fileName)
		{
			excelApp = new Excel.ApplicationClass();
			excelApp.Visible = false;
			excelFileName = fileName;

			Object obj = Missing.Value;
			try
			{
				excelApp.Workbooks.Open(excelFileName,obj,obj,obj,
					obj,obj,obj,obj,obj,obj,obj,obj,obj,obj,obj);
			}
			catch
			{
				// If the open fails, the Excel process is quit and killed before the exception is
				// rethrown, so no hidden instance is left running.
				excelApp.Quit();
				Kill(excelApp);
				throw;
			}
			
			workbooks = excelApp.Workbooks;
			workbook = workbooks[1];
			sheets = (Excel.Sheets)workbook.Worksheets;
			
			this.worksheet = (Excel.Worksheet)workbook.ActiveSheet;
		}


		/// <summary>
		/// 输出Excell 只到内存中
		/// </summary>
		public void Write(int row, int column, object val)
		{
			try
			{
				// Any exception from the assignment is swallowed, so a failed write is never
				// reported to the caller.
				this.worksheet.Cells[row, column] = val;	
			}
			catch
			{
				
			}
		}

		public object Read(int row, int column)
		{

			object result = null;

			try
			{
				// Returns the cell's displayed Text rather than its underlying value, and null
				// when any exception occurs.
				result  = this.worksheet.get_Range(this.worksheet.Cells[row, column], this.worksheet.Cells[row, column]).Text;
			}
			catch
			{
				result = null;
			}

			return result;
		}

		/// <summary>
		/// 把到内存中的Excell写入到文件中
		/// </summary>
		public void Save()
		{
			//set the width to 0
			//第一列
			Excel.Range range = this.worksheet.get_Range(this.worksheet.Cells[1, 1],
				this.worksheet.Cells[1, 1]);
			// A width and height of 0 applied to cell A1 hide all of column A and all of row 1.
			range.ColumnWidth = 0;	
			range.RowHeight = 0;
		
			//自动列宽
			//第二列
			range = this.worksheet.get_Range(this.worksheet.Cells[1, 2],
				this.worksheet.Cells[1, 2]);
			((Excel.Range)range.EntireColumn).AutoFit();

			//从第三列开始
			int index = 3;

			// Auto-fits columns 3 through 19, one column per pass.
			while (index < 20)
			{
				range = this.worksheet.get_Range(this.worksheet.Cells[1, index],
					this.worksheet.Cells[1, index]);
				((Excel.Range)range.EntireColumn).AutoFit();
				index = index + 1;
			}

			if (!workbook.Saved)
			{
				// Closing with SaveChanges set to true writes to excelFileName. Clearing the field
				// stops KillExcel from closing the workbook a second time. A workbook that is
				// already saved stays open.
				this.workbook.Close(true, this.excelFileName, true);
				this.workbook = null;
			}
		}

		public void Save(Array ar, Int32 rowNum, Int32 colNum)
		{
			// The array is placed starting at A1, spanning rowNum rows and colNum columns.
			this.worksheet.get_Range(this.worksheet.Cells[1, 1],this.worksheet.Cells[rowNum, colNum]).Value2=ar;
			Excel.Range range = (Excel.Range)this.worksheet.get_Range(this.worksheet.Cells[1,1],this.worksheet.Cells[rowNum,colNum]);
			range.EntireColumn.AutoFit();

			//设置第一列的宽度
			Excel.Range first = this.worksheet.get_Range(this.worksheet.Cells[1,1],this.worksheet.Cells[1,1]);
			first.ColumnWidth = 0;
			first.RowHeight = 0;
			this.workbook.Save();
			// Ends by quitting and killing Excel, so this instance cannot be used after this call.
			KillExcel();
		}

		//销毁对象
		public void Dispose()
		{
			if (isInitialed && this.excelApp!=null)
				excelApp.Quit();
		}

		public void KillExcel()
		{
			//如果为打开状态则关闭
			if (this.workbook != null)
				this.workbook.Close(true, this.excelFileName, true);
			excelApp.Quit();
			//关闭Excel
			Kill(excelApp);
			//释放内存
			GC.Collect();			
		}

		//关闭Excel进程
		public static bool Kill(Excel.Application excel)
		{
			try
			{
				//关闭Excel
				int hWnd = excel.Hwnd;
				uint[] ProcessID = new uint[1];

				// Fills ProcessID[0] with the id of the process that owns Excel's main window.
				GetWindowThreadProcessId((IntPtr)hWnd, ProcessID);
				Process p = Process.GetProcessById(Convert.ToInt32(ProcessID[0]));
				p.Kill();
				return true;
			}
			catch (System.Exception)
			{
				return false;
			}
		}
	}
}
