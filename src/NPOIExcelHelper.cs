/*
 * Loads the first sheet of an Excel workbook into a DataTable inside a DataSet using NPOI, and
 * tests whether a file opens as a 2003-format workbook. ExcelToDataSet builds columns from the
 * sheet's first stored row. It copies blank, numeric and text cells, reading listed formats as
 * dates, and skips rows the sheet doesn't hold. A step counter follows progress, so on any
 * exception the last step reached is logged through MainForm._DisLog before the exception is
 * rethrown.
 */
using System;
using System.Data;
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

namespace SYDARIX
{
    public class NPOIExcelHelper
    {
        /// <summary>
        /// 把excel文件转换成DataSet
        /// 可以取到Sheet的名字
        /// 跳过了空行
        /// </summary>
        /// <param name="filePath">excel文件路径</param>
        /// <param name="isColumnName">第一行是否是列名</param>
        /// <returns>返回一个DataSet,错误返回null</returns>
        public static DataSet ExcelToDataSet(string filePath, bool isColumnName)
        {
            FileStream fs = null;
            DataSet ds = new DataSet();//这里用dataset的目的是，读取出来可以知道有多少个SHEET，而不至于单一个datatable的读取
            DataTable data = null;
            DataColumn column = null;
            DataRow dataRow = null;
            IWorkbook workbook = null;
            ISheet sheet = null;
            IRow row = null;
            ICell cell = null;
            int startRow = 0;
            // step records how far the method got, and its logged value tells which call failed.
            int step = 0;
            try
            {
                using (fs = File.OpenRead(filePath))
                {
                    step = 1;
                    // A path with .xlsx after its first character is opened as a 2007 workbook, any
                    // other path with .xls as a 2003 workbook.
                    if (filePath.IndexOf(".xlsx") > 0) // 2007版本
                    {
                        step = 2;
                        workbook = new XSSFWorkbook(fs);
                    }
                    else if (filePath.IndexOf(".xls") > 0) // 2003版本
                    {
                        step = 2;
                        workbook = new HSSFWorkbook(fs);
                    }
                    else
                    {
                        return null;
                    }

                    step = 3;
                    //只读取第一个表单
                    if (workbook != null)
                    {
                        step = 4;
                        sheet = workbook.GetSheetAt(0);
                        step = 5;
                        data = new DataTable();
                        step = 6;

                        if (sheet != null)
                        {
                            step = 7;
                            // LastRowNum is a 0-based index, so the fill loop below runs up to it
                            // inclusively.
                            int rowCount = sheet.LastRowNum;//最后一行的索引
                            step = 8;
                            // The first row that the sheet holds gives the columns; an empty sheet
                            // gives an empty table.
                            if (rowCount >= 0 && sheet.GetRow(sheet.FirstRowNum) != null)
                            {
                                step = 9;
                                IRow firstRow = sheet.GetRow(sheet.FirstRowNum);//第一行
                                step = 10;
                                // LastCellNum is one past the last cell index, so it serves as the
                                // column count. Cells past it in later rows are dropped.
                                int cellCount = firstRow.LastCellNum;//列数
                                step = 11;
                                //构建datatable的列
                                if (isColumnName)
                                {
                                    step = 12;
                                    // Without a header row, startRow stays 0, so filling starts at
                                    // row 0 even when the sheet's first stored row is later.
                                    startRow = firstRow.RowNum + 1;//如果第一行是列名，则从第二行开始读取
                                    // One column per cell index from 0, so row values keep their
                                    // places; a missing header cell gives a column named by DataTable.
                                    for (int i = 0; i < cellCount; ++i)
                                    {
                                        cell = firstRow.GetCell(i);
                                        if (cell != null)
                                        {
                                            step = 13;
                                            // Duplicate header texts make Columns.Add throw; the
                                            // error is logged with step 14 and rethrown.
                                            column = new DataColumn(cell.ToString());
                                            step = 14;
                                            data.Columns.Add(column);
                                            step = 15;
                                        }
                                        else
                                        {
                                            data.Columns.Add(new DataColumn());
                                        }
                                    }
                                    step = 16;
                                }
                                else
                                {
                                    step = 17;
                                    for (int i = 0; i < cellCount; ++i)
                                    {
                                        // Without headers, columns are named column1, column2 and
                                        // so on.
                                        column = new DataColumn("column" + (i + 1));
                                        data.Columns.Add(column);
                                    }
                                    step = 18;
                                }

                                //填充行
                                step = 19;
                                for (int i = startRow; i <= rowCount; ++i)
                                {
                                    row = sheet.GetRow(i);
                                    // Rows the sheet doesn't hold are skipped rather than added as
                                    // blanks. A row that exists but has only blank cells is still
                                    // added.
                                    if (row == null) continue;

                                    dataRow = data.NewRow();
                                    // The loop starts at the row's own first cell, so earlier
                                    // columns keep the DataRow's default DBNull. A missing cell
                                    // inside the range becomes an empty string.
                                    for (int j = row.FirstCellNum; j < cellCount; ++j)
                                    {
                                        cell = row.GetCell(j);
                                        if (cell == null)
                                        {
                                            step = 20;
                                            dataRow[j] = "";
                                        }
                                        else
                                        {
                                            step = 21;
                                            //CellType(Unknown = -1,Numeric = 0,String = 1,Formula = 2,Blank = 3,Boolean = 4,Error = 5,)
                                            switch (cell.CellType)
                                            {
                                                case CellType.Blank:
                                                    dataRow[j] = "";
                                                    break;
                                                case CellType.Numeric:
                                                    short format = cell.CellStyle.DataFormat;
                                                    //对时间格式（2015.12.5、2015/12/5、2015-12-5等）的处理
                                                    if (format == 14 || format == 31 || format == 57 || format == 58)
                                                        dataRow[j] = cell.DateCellValue;
                                                    else
                                                        dataRow[j] = cell.NumericCellValue;
                                                    break;
                                                case CellType.String:
                                                    dataRow[j] = cell.StringCellValue;
                                                    break;
                                            }
                                        }
                                    }
                                    data.Rows.Add(dataRow);
                                }
                                step = 22;
                            }
                            step = 23;
                        }
                        step = 24;
                        // The table is added even when the sheet is empty, so every returned
                        // DataSet holds exactly one table.
                        ds.Tables.Add(data);
                    }
                    step = 25;
                }
            }
            catch
            {
                if (fs != null)
                {
                    fs.Close();
                }
                //  20161214   输出这个代码出错的位置
                MainForm._DisLog("[" + DateTime.Now.ToString("yyyyMMdd HH:mm:ss") + "]Step:" + step);
                throw;
            }

            return ds;
        }

        /// <summary>
        /// 判断文件是否是excel格式（true是excel格式）
        /// </summary>
        /// <param name="filePath">文件全路径名称</param>
        /// <returns></returns>
        public static bool fileIsExcel(string filePath)
        {
            bool result = false;
            FileStream fs = null;
            try
            {

                using (fs = File.OpenRead(filePath))
                {

                    // The workbook is built only to see whether parsing succeeds, and is then
                    // discarded.
                    new HSSFWorkbook(fs);
                    result = true;
                }

            }
            catch
            {
                if (fs != null)
                {
                    fs.Close();
                }
                result = false;
            }

            return result;
        }

    }
}
