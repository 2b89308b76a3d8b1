using System.Collections.Generic;

namespace Expander {
    /// <summary>
    /// An expanded row of a tree: its id, its parent's id and the expanded rows under it.
    /// </summary>
    public class Node {
        public int Id { get; set; }
        public int? ParentId { get; set; }
        public List<Node> Children { get; } = new List<Node>();
    }
}
