/*
 * Plain data holder for one table column's metadata. It carries the ids of the field and its
 * table, the Derive ids and name, the Cname and Ename names, the type, Is_Pk, Is_Nullable and
 * Max_Length as integers, a translation, author and editor names with their dates, a unit, a
 * description and an order. It contains no logic.
 */
using System;
namespace Pelberia.Common
{
    public class TableField
    {
        public TableField()
        {}
        /// <summary>
        /// No field is initialized, so strings read as null, integers as 0 and the two DateTime
        /// values as DateTime.MinValue until they are assigned.
        /// </summary>
        private string tableId;
        private string fieldId;
        private string deriveTableEname;
        private string deriveFieldId;
        private string deriveTableId;
        private string fieldCname;
        private string fieldEname;
        private string fieldType;
        /// <summary>
        /// Is_Pk and Is_Nullable are ints, not bools, and this class enforces no range on either.
        /// </summary>
        private int is_Pk;
        private int is_Nullable;
        private int max_Length;
        private string translate;
        private DateTime createDate;
        private string author;
        private string editor;
        private DateTime lastModifiedDate;
        private int order;
        private string fieldUnit;
        private string fieldDesc;

        //增加列
        public string FieldId
        {
            get { return fieldId; }
            set { fieldId = value; }
        }
        /// <summary>
        /// TableFields uses TableId as the second sort key after Order, so a null TableId can throw
        /// when two fields share an Order.
        /// </summary>
        public string TableId
        {
            get { return tableId; }
            set { tableId = value; }
        }
        public string FieldCname
        {
            get { return fieldCname; }
            set { fieldCname = value; }
        }
        public string FieldEname
        {
            get { return fieldEname; }
            set { fieldEname = value; }
        }
        public string FieldType
        {
            get { return fieldType; }
            set { fieldType = value; }
        }
        public int Is_Pk
        {
            get { return is_Pk; }
            set { is_Pk = value; }
        }
        public int Is_Nullable
        {
            get { return is_Nullable; }
            set { is_Nullable = value; }
        }
        public int Max_Length
        {
            get { return max_Length; }
            set { max_Length = value; }
        }
        public string Translate
        {
            get { return translate; }
            set { translate = value; }
        }
        public DateTime CreateDate
        {
            get { return createDate; }
            set { createDate = value; }
        }
        public string Author
        {
            get { return author; }
            set { author = value; }
        }
        public string Editor
        {
            get { return editor; }
            set { editor = value; }
        }
        public DateTime LastModifiedDate
        {
            get { return lastModifiedDate; }
            set { lastModifiedDate = value; }
        }
        public string FieldUnit
        {
            get { return fieldUnit; }
            set { fieldUnit = value; }
        }
        public string FieldDesc
        {
            get { return fieldDesc; }
            set { fieldDesc = value; }
        }
        public string DeriveTableEname
        {
            get { return deriveTableEname; }
            set { deriveTableEname = value; }
        }
        public string DeriveFieldId
        {
            get { return deriveFieldId; }
            set { deriveFieldId = value; }
        }
        public string DeriveTableId
        {
            get { return deriveTableId; }
            set { deriveTableId = value; }
        }
        /// <summary>
        /// TableFields sorts fields by Order first, so each Order and TableId pair may appear only
        /// once in a collection. For example, two fields of table T both left at Order 0 make the
        /// second Add throw.
        /// </summary>
        public int Order
        {
            get { return order; }
            set { order = value; }
        }
    }
}
