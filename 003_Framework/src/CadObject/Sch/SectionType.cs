/*
 * Kinds of schematic section; Normal is the zero, default value.
 */
namespace Framework.CadObject.Sch
{
	public enum SectionType
	{
		Normal, Power, Hierarchical, PcbArtifact, VirtualPart
	}
}
