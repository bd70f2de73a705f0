/*
 * WinForms combo box backed by a private DataTable with Key, Name and Data columns; it shows Name
 * and uses Key as the selected value. InsertData appends ComboBoxItem entries whose Key is not
 * present yet, and Clear empties the rows. Both methods rebind DataSource to the same table
 * afterwards.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace Landeria.CommonLib.UI.WinForm
{
    public class ComboBoxItem
    {
        public string Key = "";
        public string Name = "";
        public object Data = null;
    
        public ComboBoxItem()
        {
        }
    }

    public class ComboBoxEx : System.Windows.Forms.ComboBox
    {
        private DataTable _dt = new DataTable();

        public ComboBoxEx()
        {
            DataColumn column = new DataColumn();
            column.DataType = System.Type.GetType("System.String");
            column.ColumnName = "Key";
            _dt.Columns.Add(column);

            column = new DataColumn();
            column.DataType = System.Type.GetType("System.String");
            column.ColumnName = "Name";
            _dt.Columns.Add(column);

            column = new DataColumn();
            column.DataType = System.Type.GetType("System.Object");
            column.ColumnName = "Data";
            _dt.Columns.Add(column);

            // These name the DataTable columns, so they work once DataSource is assigned in Clear
            // or InsertData.
            DisplayMember = "Name";
            ValueMember = "Key";
        }
    
        public void Clear()
        {
            _dt.Rows.Clear();
            DataSource = _dt;
        }

        public void InsertData(List<ComboBoxItem> listItem)
        {
            foreach(ComboBoxItem item in listItem)
            {
                bool bLocated = false;
                // Each item is checked against all rows, including rows added earlier in this same
                // call, so duplicates keep the first. Example: keys "1", "1", "2" produce the rows
                // "1" and "2", and row "1" holds the first item's Name.
                foreach(DataRow dr in _dt.Rows)
                {
                    // The comparison is ordinal and case-sensitive, so "a" and "A" become separate
                    // rows.
                    if (dr["Key"].ToString() == item.Key)
                    {
                        bLocated = true;                        
                        break;
                    }
                }                

                if (!bLocated)
                {
                    DataRow drNew = _dt.NewRow();
                    drNew["Key"] = item.Key;
                    drNew["Name"] = item.Name;
                    drNew["Data"] = item.Data;
                    _dt.Rows.Add(drNew);
                }
            }

            DataSource = _dt;
        }
    }
}
