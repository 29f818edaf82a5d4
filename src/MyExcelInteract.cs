/*
 * Writes a withdrawal list to a file the user picks, as tab-separated text under a .xls name. The
 * header row always comes from the grid's column headers. The data rows come either from the grid
 * cells or, when fromDB is true, from database rows. The output is plain text in the system's
 * default ANSI code page, with one line per row, not a binary workbook.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.IO;

namespace SYDARIX
{
    class MyExcelInteract
    {
        /// <summary>
        /// 显示保存对话框（测试时替换，不弹窗）
        /// </summary>
        internal static Func<SaveFileDialog, DialogResult> ShowSaveDialog = dialog => dialog.ShowDialog();

        /// <summary>
        /// dgv is needed in both modes because it always supplies the header row, and drc must be
        /// non-null when fromDB is true. In database mode each line gets a leading running number
        /// and an extra field after column 6. A 14-item row therefore becomes 16 tab-separated
        /// fields; at least 14 items are needed for column 13 to be read.
        /// </summary>
        public static void DataGridViewToExcel(DataGridView dgv,System.Data.DataRowCollection drc = null,bool fromDB=false)
        {
            SaveFileDialog fileDialog = new SaveFileDialog();
            fileDialog.Filter = "Execl files (*.xls)|*.xls";
            fileDialog.FilterIndex = 0;
            fileDialog.RestoreDirectory = true;
            fileDialog.CreatePrompt = false;
            fileDialog.Title = "保存为Excel文件";
            fileDialog.FileName = "提现列表.xls";
            fileDialog.DefaultExt = "xls";

            // Cancelling the dialog writes nothing; OpenFile creates the chosen file or truncates
            // an existing one.
            if (ShowSaveDialog(fileDialog) == DialogResult.OK)
            {
                Stream myStream;
                myStream = fileDialog.OpenFile();
                // GetEncoding(0) returns the default ANSI code page on .NET Framework, so the
                // headers and values are written in the machine's locale encoding with no
                // byte-order mark.
                StreamWriter sw = new StreamWriter(myStream, System.Text.Encoding.GetEncoding(0));
                string str = "";
                try
                {
                    //写标题  

                    for (int i = 0; i < dgv.ColumnCount; i++)
                    {
                        // A tab goes before every field but the first, so each line has fields
                        // between tabs and no trailing tab.
                        if (i > 0)
                        {
                            str += "\t";
                        }
                        str += dgv.Columns[i].HeaderText;
                    }
                    sw.WriteLine(str);
                    if (fromDB)
                    {
                        //写内容  
                        int rowNumber = 1;
                        for (int j = 0; j < drc.Count; j++)
                        {
                            string tempStr = "";

                            for (int g = 0; g < drc[j].ItemArray.Count(); g++)
                            {
                                if (g > 0)
                                {
                                    tempStr += "\t";
                                }
                                else
                                {
                                    // The running number is added only when g is 0, ahead of the
                                    // first value, and it counts across all rows starting at 1.
                                    // For example, the first row begins with "1" and a tab.
                                    tempStr += rowNumber++ + "\t";
                                }
                                // A DBNull value becomes an empty field, which keeps the later
                                // columns in their places.
                                if (Convert.IsDBNull(drc[j][g]))
                                {
                                    tempStr += "";
                                }
                                else if (g == 9)
                                {
                                    // Column 9 is cast to WithStatus, and the concatenation then
                                    // uses that type's ToString. A value that can't be cast throws
                                    // to the outer catch, which ends the export.
                                    tempStr += (WithStatus)drc[j][g];
                                }
                                else
                                {
                                    tempStr += drc[j][g].ToString().Trim();
                                }
                                // After column 6 an extra field is always added, with its tab
                                // written first. If reading column 6 as decimal or column 13 as
                                // int fails, or MyConvertClass.iTOm throws, the empty catch leaves
                                // that field blank, so the row keeps its field count.
                                if (g == 6) {
                                    tempStr += "\t";
                                    try
                                    {
                                        tempStr += MyConvertClass.iTOm(Convert.ToDecimal(drc[j][g]), Convert.ToInt32(drc[j][13]));
                                    }
                                    catch
                                    {
                                    }
                                }
                            }
                            sw.WriteLine(tempStr);
                        }
                    
                    }
                    else
                    {
                        //写内容  
                        for (int j = 0; j < dgv.Rows.Count; j++)
                        {
                            string tempStr = "";

                            for (int i = 0; i < dgv.Columns.Count; i++)
                            {
                                if (i > 0)
                                {
                                    tempStr += "\t";
                                }
                                // A null cell becomes an empty field. Rows.Count also counts the
                                // grid's new-row placeholder when users may add rows, and that
                                // row's null cells come out as a line of empty fields.
                                if (dgv.Rows[j].Cells[i].Value == null)
                                {
                                    tempStr += "";
                                }
                                else
                                {
                                    tempStr += dgv.Rows[j].Cells[i].Value.ToString().Trim();
                                }
                            }
                            sw.WriteLine(tempStr);
                        }
                    }

                    //结束  
                    sw.Close();
                    myStream.Close();
                }
                catch (Exception e)
                {
                    // Shows the full exception text, including the stack trace, and stops writing;
                    // the finally block still flushes whatever lines were already written.
                    MessageBox.Show(e.ToString());
                }
                finally
                {
                    // Runs on success and after an exception, so the file handle is always
                    // released; closing a writer or stream that is already closed does nothing.
                    sw.Close();
                    myStream.Close();
                }
            }
        }
    }
}
