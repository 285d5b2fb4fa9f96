namespace VELTEVEX.Connect.Core.Models.DIY
{
    /// <summary>
    /// One how-to video of a maintenance type (JSON under VideoResourceKey).
    /// </summary>
    public class Video
    {
        public string Title { get; set; }
        public string Url { get; set; }
    }

    /// <summary>
    /// A video as the DIY page shows it in its list: title, player HTML and the cleaned URL.
    /// </summary>
    public class DiyVideo
    {
        public string Title { get; set; }
        public string Html { get; set; }
        public string VideoUrl { get; set; }
    }
}
