using System;

namespace StructSerializer
{
    /// <summary>
    /// Layout of one field of a fixed-width record line. The readers walk the attributed public
    /// fields in declaration order; Size is the width of the field, or of each element of an
    /// array. An array has Occurs elements, or as many as the field named by FieldSise holds
    /// (no_entries when FieldSise is empty). Position is the absolute offset the older
    /// positional readers use. IsNumeric pads a string field with zeros on the left.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class StructElementAttribute : Attribute
    {
        public int Position { get; set; }
        public int Size { get; set; }
        public int Occurs { get; set; }
        public string FieldSise { get; set; }
        public bool IsNumeric { get; set; }
    }
}

namespace StructSerializer.Attributes
{
    // FileReadWriterDAL's IPosition.cs imports this namespace; nothing in it is used.
    internal static class NamespaceMarker { }
}

namespace FileReadWriterDAL.StructRead
{
    // FileReadWriterDAL's Vector_5_41/44/60/61/64 import this namespace; nothing in it is used.
    internal static class NamespaceMarker { }
}
