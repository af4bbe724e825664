/*
 * A tree node for matrix perspectives. Each node holds a parent link, a list of children, and a
 * partial text index. Assigning Parent keeps both sides of the link in step: the node leaves the
 * old parent's Children and joins the new one's. Level and TextIndex are computed on every read by
 * walking up the parent chain.
 */
using System.Collections.Generic;

namespace Pelberia.Editor.ViewModel.ViewModel.Panels.Matrix.Perspectives.TagBase
{
    public abstract class MatrixEditTagOrderedPerspectiveNode
        : MatrixEditTagPerspectiveNode
    {
        private MatrixEditTagOrderedPerspectiveNode _parent = null;
        private string _textIndex;

        public bool IsEditableHierarchy { get; protected set; }
        public string TextIndex
        {
            // The index is built from the parent's full index plus this node's own part. For
            // example, a parent of "a" and a child of "b" gives "ab". When there is no parent, the
            // null concatenates as empty, so a root returns only its own part.
            get { return Parent?.TextIndex + _textIndex; }
            protected set { _textIndex = value; }
        }

        public MatrixEditTagOrderedPerspectiveNode Parent
        {
            get
            {
                return _parent;
            }
            set
            {
                // If we try and set to ourselves do nothing
                if (ReferenceEquals(value, this))
                {
                    return;
                }

                var oldParent = _parent;

                if (oldParent != null)
                {
                    // This is the only place where a node leaves a parent's Children. Assigning
                    // the same parent again removes the node and appends it, so it moves to the
                    // end of that list.
                    oldParent.Children.Remove(this);
                }

                _parent = value;
                if (value != null)
                {
                    value.Children.Add(this);
                }
            }
        }

        public int Level
        {
            get
            {
                if (Parent != null)
                {
                    // A root is at level 0, its children at 1, and so on. Each read recurses to
                    // the root.
                    return Parent.Level + 1;
                }

                return 0;
            }
        }

        public IList<MatrixEditTagOrderedPerspectiveNode> Children { get;  }
            = new List<MatrixEditTagOrderedPerspectiveNode>();

        protected MatrixEditTagOrderedPerspectiveNode(string header, string textIndex, bool isEditableHierarchy,
            string columnTooltip = null)
            : base(header, columnTooltip)
        {
            _textIndex = textIndex;
            IsEditableHierarchy = isEditableHierarchy;
        }
    }
}
