using System.Collections.Generic;

namespace Export.Entity.ProductTree
{
    /// <summary>
    /// 层级树的节点
    /// </summary>
    public class TreeNode
    {
        public int id;
        public string name;
        /// <summary>
        /// 1 为层级节点
        /// </summary>
        public int type;
        public List<TreeNode> children = new List<TreeNode>();

        public TreeNode(int id, string name)
        {
            this.id = id;
            this.name = name;
        }
    }
}
