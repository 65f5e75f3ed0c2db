/*
 * A WinForms TreeView node that carries a HierarchyNodeType. The constructor sets the type, and
 * the private setter keeps outside code from changing it afterwards.
 */
namespace Lorvolin.Bus.Asx.Gui.GuiLib
{
    using System.Windows.Forms;

    /// <summary> Hierarchyツリーノードオブジェクトです。</summary>
    public class HierarchyNode : TreeNode
    {
        #region プロパティー定義
        /// <summary> Hierarchyノードの種別を取得します。</summary>
        public HierarchyNodeType NodeType { get; private set; }
        #endregion

        #region コンストラクター・デストラクター
        /// <summary>
        /// Overloads without a type argument default NodeType to Normal. The overloads that take
        /// text pass it to TreeNode as the node label.
        /// </summary>
        public HierarchyNode() : base() { NodeType = HierarchyNodeType.Normal; }
        public HierarchyNode(string text) : base(text) { NodeType = HierarchyNodeType.Normal; }
        public HierarchyNode(HierarchyNodeType nodeType) : base() { NodeType = nodeType; }
        public HierarchyNode(string text, HierarchyNodeType nodeType) : base(text) { NodeType = nodeType; }
        #endregion

    }

}
