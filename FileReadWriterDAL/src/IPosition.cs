using Model;
using PRUtility;
using io = System.IO;
using StructSerializer;
using StructSerializer.Attributes;

namespace FileReadWriterDAL
{
    /// <summary>
    /// Estructura para mantener el indice del byte al leer
    /// </summary>
    interface IPosition
    {
        /// <summary>
        /// Read index of the next byte, kept by whoever implements this interface.
        /// </summary>
        int current_position { get; set; }
    }
}
