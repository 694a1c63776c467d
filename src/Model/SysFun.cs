/*
 * Holds one menu node. ParentNodeId refers to another node's NodeId; the example and tests use 0
 * for a node without a parent.
 */
using System;

namespace ServerTestModel
{
    /// <summary>
    /// 系统菜单节点
    /// </summary>
    public class SysFun
    {
        public int NodeId { get; set; }
        public string DisplayName { get; set; }
        public string NodeURL { get; set; }
        public int DisplayOrder { get; set; }
        public int ParentNodeId { get; set; }
    }
}
