/*
 * Records which nodes are expanded as a forest of nodes keyed by Id, together with a flag that
 * means everything is expanded. Add places a node under its parent when the parent is found and
 * otherwise at the top level. IdList flattens every id into comma-separated text, listing each
 * level before the subtrees beneath it.
 */
using System.Linq;
using System.Collections.Generic;

namespace Expander {
    public class Tree {
        private List<Node> topChildren;
        private bool allExpanded = false;

        public Tree() {
            this.topChildren = new List<Node>();
        }

        /// <summary>
        /// Depth-first search that compares each Id with the node's ParentId; a null ParentId never
        /// matches.
        /// </summary>
        private Node FindParent(Node node, List<Node> children) {
            foreach (Node x in children) {
                if (x.Id == node.ParentId && node.ParentId != null)
                    return x;
                Node r = this.FindParent(node, x.Children);
                if (r != null)
                    return r;
            }
            return null;
        }

        private Node Find(Node node, List<Node> children) {
            foreach (Node x in children) {
                if (x.Id == node.Id)
                    return x;
                Node r = this.Find(node, x.Children);
                if (r != null)
                    return r;
            }
            return null;
        }

        public Node Find(Node node) {
            return this.Find(node, this.topChildren);
        }

        /// <summary>
        /// A duplicate Id is ignored at the level where it would go. A node whose parent is not yet
        /// in the tree goes to the top level and stays there when the parent is added later.
        /// </summary>
        public void Add(Node node) {
            if (node.ParentId == null && !this.topChildren.Any(x => x.Id == node.Id)) {
                this.topChildren.Add(node);
                return;
            }

            Node parent = this.FindParent(node, this.topChildren);
            if (parent != null && !parent.Children.Any(x => x.Id == node.Id))
                parent.Children.Add(node);
            else if (parent == null && !this.topChildren.Any(x => x.Id == node.Id))
                this.topChildren.Add(node);
        }

        /// <summary>
        /// List.Remove relies on Node's equality, not on Id. Any removal also clears the
        /// all-expanded flag.
        /// </summary>
        public void Remove(Node node) {
            Node parent = this.FindParent(node, this.topChildren);
            if (parent != null)
                parent.Children.Remove(node);
            else
                this.topChildren.Remove(node);

            this.allExpanded = false;
        }

        /// <summary>
        /// For A with children B(D) and C, the result is A, B, C, D: siblings come before their
        /// descendants.
        /// </summary>
        private List<string> IdListRecursion(List<Node> children) {
            List<string> list = new List<string>(children.Select(x => x.Id.ToString()));
            foreach (Node x in children)
                list.AddRange(IdListRecursion(x.Children));
            return list;
        }

        /// <summary>
        /// Clears the explicit nodes, so full expansion is carried by the flag alone rather than by
        /// ids.
        /// </summary>
        public void AddAll() {
            topChildren.Clear();
            this.allExpanded = true;
        }

        public void RemoveAll() {
            topChildren.Clear();
            this.allExpanded = false;
        }

        public string IdList {
            get {
                List<string> list = IdListRecursion(this.topChildren);
                return string.Join(",", list.ToArray());
            }
        }

        public bool AllExpanded {
            get { return this.allExpanded; }
            set { this.allExpanded = value; }
        }
    }
}
