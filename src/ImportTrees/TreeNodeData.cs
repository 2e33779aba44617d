/*
 * Wraps a node whose tags are parsed into TreeData, whether it is built from an imported element
 * or from a point and an owning object.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace WelraDex {
    public class TreeNodeData : Node {
        public TreeData data;
        public TreeNodeData(Dictionary<string, object> element) : base(element) {
            data = new TreeData(tags);
        }
        public TreeNodeData(XYZ pt, DataObject obj) : base(pt, obj) {
            data = new TreeData(tags);
        }
    }
}
