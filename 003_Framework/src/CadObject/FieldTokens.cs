/*
 * Groups int constants by owning class: each constant adds a field number, counted from 1, to one
 * DbClassId, so PcbText and SchPin get seven each and SchArc and SchCircle one each, while
 * ObjPropId mixes two bases, SchPart and SchTie.
 */
namespace Framework.CadObject
{
    // Field tokens for DbBase.ChangeValue: the owner's DbClassId plus a field number, as the
    // literals in Route.cs (10504...) and Tie.cs (10602) are made.

    public static class UndoSubType
    {
        /// <summary>
        /// A token of one class can equal one of another class only when their DbClassId values
        /// differ by less than the larger of the two field numbers.
        /// </summary>
        public const int PcbTextString = (int)DbClassId.PcbText + 1;
        public const int PcbTextLocation = (int)DbClassId.PcbText + 2;
        public const int PcbTextRotation = (int)DbClassId.PcbText + 3;
        public const int PcbTextHeight = (int)DbClassId.PcbText + 4;
        public const int PcbTextMirrored = (int)DbClassId.PcbText + 5;
        public const int PcbTextLineWidth = (int)DbClassId.PcbText + 6;
        public const int PcbTextLayer = (int)DbClassId.PcbText + 7;
    }

    public static class UndoId
    {
        public const int Obj_PinName = (int)DbClassId.SchPin + 1;
        public const int Obj_PinNum = (int)DbClassId.SchPin + 2;
        public const int Obj_PinNameOffset = (int)DbClassId.SchPin + 3;
        public const int Obj_PinNumOffset = (int)DbClassId.SchPin + 4;
        public const int Obj_PinOri = (int)DbClassId.SchPin + 5;
        public const int Obj_PinType = (int)DbClassId.SchPin + 6;
        public const int Obj_PinShape = (int)DbClassId.SchPin + 7;
    }

    public static class ObjPropId
    {
        public const int Name = (int)DbClassId.SchPart + 1;
        public const int RefDes = (int)DbClassId.SchPart + 2;
        public const int Sections = (int)DbClassId.SchPart + 3;
        public const int Footprint = (int)DbClassId.SchPart + 4;
        public const int PartType = (int)DbClassId.SchPart + 5;
        /// <summary>
        /// Location and SubNet count again from 1 on SchTie, so a token's owner is the class id it
        /// was added to, not the class holding the constant.
        /// </summary>
        public const int Location = (int)DbClassId.SchTie + 1;
        public const int SubNet = (int)DbClassId.SchTie + 2;
    }

    public static class PropId
    {
        /// <summary>
        /// One field each, on SchArc and on SchCircle.
        /// </summary>
        public const int SchArcLocalArc = (int)DbClassId.SchArc + 1;
        public const int SchCircleLocalCircle = (int)DbClassId.SchCircle + 1;
    }
}
