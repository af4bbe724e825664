/*
 * Plain data holder for one primary-key entry, linking a PkId to a table and a field, with an
 * OrderId.
 */
namespace Pelberia.Common
{
    public class TablePK
    {
        public TablePK()
		{}
        /// <summary>
        /// All strings start as string.Empty and OrderId as 0, so a fresh instance returns no null
        /// until a caller assigns one.
        /// </summary>
        private string pkId = string.Empty;
        private string tableId = string.Empty;
        private string fieldId = string.Empty;
        private string fieldEname = string.Empty;
        private int orderId = 0;

        public string PkId
        {
            get {return this.pkId;}
            set {this.pkId = value;}
        }

        public string TableId
        {
            get {return this.tableId;}
            set {this.tableId = value;}
        }

        public string FieldId
        {
            get {return this.fieldId;}
            set {this.fieldId = value;}
        }

        public string FieldEname
        {
            get {return this.fieldEname;}
            set {this.fieldEname = value;}
        }

        public int OrderId
        {
            get {return this.orderId;}
            set {this.orderId = value;}
        }
    }
}
