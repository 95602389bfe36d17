/*
 * A tree node with an id, its parent's id, a name and a collection of child nodes, all held
 * through the base class's name-keyed property store.
 */
using FlashLink.ViewModel;
using System.Collections.ObjectModel;

namespace FlashLink.Model
{
    public class TreeNode : CustomViewModel
    {
        public int NodeID
        {
            get { return this.GetPropertyValue<int>("NodeID"); }
            set { this.SetPropertyValue<int>(value, "NodeID"); }
        }

        public int ParentID
        {
            get { return this.GetPropertyValue<int>("ParentID"); }
            set { this.SetPropertyValue<int>(value, "ParentID"); }
        }

        public string NodeName
        {
            get { return this.GetPropertyValue<string>("NodeName"); }
            set { this.SetPropertyValue<string>(value, "NodeName"); }
        }

        public ObservableCollection<TreeNode> ChildNodes
        {
            get { return this.GetPropertyValue<ObservableCollection<TreeNode>>("ChildNodes"); }
            set { this.SetPropertyValue<ObservableCollection<TreeNode>>(value, "ChildNodes"); }
        }

        public TreeNode()
        {
            // Each node starts with an empty child collection, so walking ChildNodes recursively
            // needs no null check. Nothing here checks that a child's ParentID equals its parent's
            // NodeID.
            ChildNodes = new ObservableCollection<TreeNode>();
        }
    }
}
