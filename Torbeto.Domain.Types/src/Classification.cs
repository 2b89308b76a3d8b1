/*
 * A classification as plain data: an integer Id, a Name and a Description.
 */
namespace Torbeto.Domain.Types
{
    public class Classification
    {
        public int Id { set; get; }
        public string Name { set; get; }
        public string Description { set; get; }
    }
}
