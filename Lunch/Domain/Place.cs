namespace Fentevo.Domain
{
    /// <summary>A lunch location; SupplierId is the supplier that serves it.</summary>
    public class Place
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int SupplierId { get; set; }
    }
}
