/*
 * Builds a two-level tree for export: one node per Revit level plus a catch-all node with key -1,
 * each holding one child node per added element. The constructor creates the level nodes from the
 * context's document. AddElement files each element under its level, and Save writes the whole
 * dictionary to tree.json in the given directory.
 */
using Autodesk.Revit.DB;
using Export.Biz;
using Export.Entity.ProductTree;
using System.Collections.Generic;
using System.IO;

namespace Export.Command
{
    /// <summary>
    /// 产品树结构信息管理
    /// </summary>
    public class ProductTreeManager
    {
        private MyExportContext context;
        private Dictionary<int, TreeNode> levelNodes;
        public ProductTreeManager(MyExportContext context)
        {
            this.context = context;
            levelNodes = new Dictionary<int, TreeNode>();
            CreateLevelNode();
        }

        /// <summary>
        /// 根据revit中的层级信息创建层级树的节点
        /// </summary>
        private void CreateLevelNode()
        {
            FilteredElementCollector collector = new FilteredElementCollector(context.document);
            ICollection<Element> elements = collector.OfClass(typeof(Level)).ToElements();
            foreach (Element e in elements)
            {
                int eId = e.Id.IntegerValue;
                if (!levelNodes.ContainsKey(eId))
                {
                    string name = e.Name;
                    TreeNode node = new TreeNode(eId, name);
                    node.type = 1;
                    levelNodes.Add(eId, node);
                }
            }
            //其他层级
            TreeNode otherLevelNode = new TreeNode(-1, "其他");
            // Key -1 directly matches an element whose LevelId is InvalidElementId. It also
            // receives elements whose level id is not among the collected levels.
            levelNodes.Add(-1, otherLevelNode);
        }

        /// <summary>
        /// 把元素放到它所在层级的节点下，没有层级的放到“其他”下
        /// </summary>
        /// <param name="element"></param>
        public void AddElement(Element element)
        {
            TreeNode levelNode;
            if (!levelNodes.TryGetValue(element.LevelId.IntegerValue, out levelNode))
            {
                levelNode = levelNodes[-1];
            }
            // Every call appends a new child, so calling twice for one element gives two entries.
            levelNode.children.Add(new TreeNode(element.Id.IntegerValue, element.Name));
        }

        /// <summary>
        /// 存储化层级树
        /// </summary>
        /// <param name="fileDir"></param>
        public void Save(string fileDir)
        {
            string filePath = fileDir + Path.DirectorySeparatorChar + "tree.json";
            // Newtonsoft.Json writes the int-keyed dictionary as a JSON object whose keys are the
            // ids as strings.
            CommonTools.SerializeJson(levelNodes,filePath);
        }
    }
}
