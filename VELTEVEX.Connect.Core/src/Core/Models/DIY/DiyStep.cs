namespace VELTEVEX.Connect.Core.Models.DIY
{
    /// <summary>
    /// One do-it-yourself step, read from the JSON held under a maintenance type's DoItYourselfResourceKey.
    /// </summary>
    public class DiyStep
    {
        public string Name { get; set; }
        public string StepText { get; set; }
        public string Image { get; set; }
    }
}
