using System;
using System.Data;
using System.Globalization;
using System.IO;
using Microsoft.Office.Interop.Excel;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;

namespace INTEX.DataBase.Tools
{
    /// <summary>
    /// Writes the reports' .xls workbooks: opens a template, writes a copy of it under a new name
    /// into the working folder, fills its cells and saves it. Rows and columns count from 1.
    /// </summary>
    public class ExcelAgent
    {
        public Application _app = new Application();
        public string Company;
        public string strExcelFile;
        public string FileName;

        private IWorkbook workbook;
        private ISheet sheet;

        public void Open(string path)
        {
            using (FileStream stream = File.OpenRead(path))
            {
                workbook = new HSSFWorkbook(stream);
            }
        }

        /// <summary>
        /// Closes the workbook of that name when this agent holds it open, so it can be written anew.
        /// </summary>
        public void CheckWorkBook(string name)
        {
            if (workbook != null && Path.GetFileNameWithoutExtension(FileName) == name)
            {
                Close();
            }
        }

        /// <summary>
        /// Writes a copy of the open template, named fileName, into the working folder and makes
        /// that path FileName.
        /// </summary>
        public void CreateNewSheet(string fileName, string standard, string ordernum, string orderseq, string remark)
        {
            FileName = Path.Combine(Path.GetTempPath(), fileName);
            Save(FileName);
        }

        public void SetCurrentSheet(int index)
        {
            sheet = workbook.GetSheetAt(index - 1);
        }

        /// <summary>
        /// Writes the values of table, without its column names, from row and column on.
        /// </summary>
        public void DataTableToExcel(DataTable table, int row, int column)
        {
            for (int i = 0; i < table.Rows.Count; i++)
            {
                for (int j = 0; j < table.Columns.Count; j++)
                {
                    Cell(row + i, column + j).SetCellValue(table.Rows[i][j].ToString());
                }
            }
        }

        /// <summary>
        /// Writes value as text; FENDARAReport passes false as flag, which changes nothing here.
        /// </summary>
        public void SetCellValue(int row, int column, object value, bool flag)
        {
            Cell(row, column).SetCellValue(Convert.ToString(value, CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Turns the text cells of the range that hold numbers into numbers.
        /// </summary>
        public void BatchConvert2Number(int row1, int column1, int row2, int column2)
        {
            double number;
            for (int row = row1; row <= row2; row++)
            {
                for (int column = column1; column <= column2; column++)
                {
                    ICell cell = Cell(row, column);
                    if (cell.CellType == CellType.String
                        && double.TryParse(cell.StringCellValue, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                    {
                        cell.SetCellValue(number);
                    }
                }
            }
        }

        /// <summary>
        /// Saves the workbook to path, or to FileName when path is empty.
        /// </summary>
        public void Save(string path)
        {
            using (FileStream stream = File.Create(path == "" ? FileName : path))
            {
                workbook.Write(stream);
            }
        }

        public void Close()
        {
            workbook.Close();
            workbook = null;
            sheet = null;
        }

        private ICell Cell(int row, int column)
        {
            IRow sheetRow = sheet.GetRow(row - 1) ?? sheet.CreateRow(row - 1);
            return sheetRow.GetCell(column - 1) ?? sheetRow.CreateCell(column - 1);
        }
    }
}
