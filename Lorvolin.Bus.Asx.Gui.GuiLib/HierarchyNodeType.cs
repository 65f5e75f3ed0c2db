namespace Lorvolin.Bus.Asx.Gui.GuiLib
{
    /// <summary> Hierarchyノードの種別です。</summary>
    public enum HierarchyNodeType
    {
        /// <summary> 通常のノード</summary>
        Normal
    }
}
