/*
 * Describes a tree node's three check states, with -1 for an undetermined state, and the event
 * data that carries a node together with its new state.
 */
using System;
using System.Windows.Forms;

namespace ixvatro.synclient.winform.component.UserContrl
{
    /// <summary>
    /// 存放当前节点的三态。
    /// </summary>
    public enum CheckBoxState
    {
        UnChecked = 0,  //未选
        Checked = 1,    //已选
        UnKnow = -1     //不确定
    }


    public class CheckBoxStateChangedEventArgs : EventArgs
    {
        private CheckBoxState _State;
        private TreeNode _Node;
        public CheckBoxState State
        {
            get { return _State; }
        }

        public TreeNode Node
        {
            get { return _Node; }
        }
        /// <summary>
        /// Both values are fixed here; the properties only read them back.
        /// </summary>
        public CheckBoxStateChangedEventArgs(CheckBoxState state, TreeNode node)
        {
            _State = state;
            _Node = node;
        }
    }
}
