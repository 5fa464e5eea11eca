/*
 * One lookup-table row, taken from the id_registro and descripcion attributes into an unsigned Id
 * and a Description.
 */
using System.Xml.Serialization;

namespace Encode.XmlRequestEntities
{
    [XmlType(AnonymousType = true)]
    public class ElementDto
    {
        [XmlAttribute(AttributeName = "id_registro")]
        public uint Id { get; set; }
        
        [XmlAttribute(AttributeName = "descripcion")]
        public string Description { get; set; }
    }
}
