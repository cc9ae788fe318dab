/*
 * Holds one grid row, with a preset string for each of four units.
 */
namespace MelriRex.Models.UnitsAndGridPresetsModels
{
    public class PresetModel
    {
        public string InValue { get; set; }
        public string CmValue { get; set; }
        public string MilValue { get; set; }
        public string MmValue { get; set; }
    }
}
