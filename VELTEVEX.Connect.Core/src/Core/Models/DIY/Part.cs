namespace VELTEVEX.Connect.Core.Models.DIY
{
    /// <summary>
    /// One part of a maintenance type's parts list (JSON under PartsListResourceKey).
    /// </summary>
    public class Part
    {
        public string Id { get; set; }
        public string Category { get; set; }
        public string Description { get; set; }
        public string Price { get; set; }
        public string ImageURL { get; set; }
    }
}
