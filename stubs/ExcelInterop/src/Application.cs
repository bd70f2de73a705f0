// Stand-in for Microsoft.Office.Interop.Excel (Excel COM interop, not to be had off Windows/Office):
// Application, Workbooks, Workbook and Sheets with only the members the report code calls. A workbook
// is an NPOI workbook (.xls or .xlsx) read from the file and written back by SaveAs.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using NPOI.SS.UserModel;

namespace Microsoft.Office.Interop.Excel
{
    public class Application
    {
        private readonly Workbooks workbooks = new Workbooks();

        public Workbooks Workbooks { get { return workbooks; } }

        /// <summary>Closes every open workbook without saving.</summary>
        public void Quit()
        {
            workbooks.list.Clear();
        }
    }

    public class Workbooks
    {
        internal readonly List<Workbook> list = new List<Workbook>();

        public Workbook Open(string Filename)
        {
            IWorkbook book;
            using (FileStream stream = new FileStream(Filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                book = WorkbookFactory.Create(stream);
            Workbook result = new Workbook(this, book);
            list.Add(result);
            return result;
        }
    }

    public class Workbook
    {
        private readonly Workbooks owner;
        internal readonly IWorkbook book;

        internal Workbook(Workbooks owner, IWorkbook book)
        {
            this.owner = owner;
            this.book = book;
        }

        public Sheets Worksheets { get { return new Sheets(this); } }

        /// <summary>Writes the workbook (in the format it was read in) with its formulas recalculated.</summary>
        public void SaveAs(object Filename)
        {
            try
            {
                book.GetCreationHelper().CreateFormulaEvaluator().EvaluateAll();
            }
            catch (System.Exception)
            {
                // a function NPOI cannot evaluate keeps its cached value; Excel recalculates on open
            }
            for (int i = 0; i < book.NumberOfSheets; i++)
                book.GetSheetAt(i).ForceFormulaRecalculation = true;
            using (FileStream stream = new FileStream(Filename.ToString(), FileMode.Create, FileAccess.Write))
                book.Write(stream, true);
        }

        public void Close(object SaveChanges)
        {
            owner.list.Remove(this);
        }
    }

    public class Sheets : IEnumerable
    {
        private readonly Workbook workbook;

        internal Sheets(Workbook workbook)
        {
            this.workbook = workbook;
        }

        public int Count { get { return workbook.book.NumberOfSheets; } }

        /// <summary>1-based index.</summary>
        public object this[object Index]
        {
            get { return new Worksheet(workbook, workbook.book.GetSheetAt(System.Convert.ToInt32(Index) - 1)); }
        }

        public IEnumerator GetEnumerator()
        {
            for (int i = 1; i <= Count; i++)
                yield return this[i];
        }
    }
}
