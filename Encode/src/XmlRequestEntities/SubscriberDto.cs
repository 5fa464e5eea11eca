/*
 * Describes the subscriber part of a subscription request, with lowercase Spanish element names
 * for XmlSerializer and MaxLength limits read by EntitiesValidation.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Xml.Serialization;

namespace Encode.XmlRequestEntities {
    [MetadataType(typeof(SubscriberDto))]
    public class SubscriberDto {
        /// <summary>
        /// Type = typeof(string) matches the declared type on these string properties, so
        /// serialization is the same as without it.
        /// </summary>
        [XmlElement(ElementName = "apellido", Type = typeof(string))]
        [Required(AllowEmptyStrings = false)]
        [MaxLength(20)]
        public string Apellido { get; set; }

        /// <summary>
        /// Cuil is a long, which EntitiesValidation skips because it measures only int and string
        /// properties, so its MaxLength(11) is not checked there.
        /// </summary>
        [XmlElement(ElementName = "cuil")]
        [Required(AllowEmptyStrings = false)]
        [MaxLength(11)]
        public long Cuil { get; set; }

        /// <summary>
        /// FechaNacimiento is plain text, so no date format is enforced here beyond ten characters.
        /// </summary>
        [XmlElement(ElementName = "fechanacimiento", Type = typeof(string))]
        [Required(AllowEmptyStrings = false)]
        [MaxLength(10)]
        public string FechaNacimiento { get; set; }

        [XmlElement(ElementName = "cargo")]
        [Required(AllowEmptyStrings = false)]
        [MaxLength(2)]
        public int Cargo { get; set; }

        [XmlElement(ElementName = "tipodocumento", Type = typeof(string))]
        [Required(AllowEmptyStrings = false)]
        [MaxLength(3)]
        public string TipoDocumento { get; set; }

        /// <summary>
        /// As an int, NumeroDocumento passes up to 999999999, nine digits; 1000000000 has ten
        /// characters and fails.
        /// </summary>
        [XmlElement(ElementName = "numerodocumento")]
        [Required(AllowEmptyStrings = false)]
        [MaxLength(9)]
        public int NumeroDocumento { get; set; }

        [XmlElement(ElementName = "proveedor", Type = typeof(string))]
        [Required(AllowEmptyStrings = false)]
        [MaxLength(100)]
        public string Proveedor { get; set; }

        [XmlElement(ElementName = "formapago", Type = typeof(string))]
        [Required(AllowEmptyStrings = false)]
        [MaxLength(2)]
        public string FormaPago { get; set; }

        /// <summary>
        /// Ar is an int capped at five characters, so 99999 is the largest non-negative value that
        /// passes.
        /// </summary>
        [XmlElement(ElementName = "ar")]
        [Required(AllowEmptyStrings = false)]
        [MaxLength(5)]
        public int Ar { get; set; }

        [XmlElement(ElementName = "mail", Type = typeof(string))]
        [Required(AllowEmptyStrings = false)]
        [MaxLength(100)]
        public string EmailAddress { get; set; }

        /// <summary>
        /// The ErrorMessage set here is not part of the FormatException text EntitiesValidation
        /// builds, which joins the property name with the attribute's ToString.
        /// </summary>
        [XmlElement(ElementName = "sexo", Type = typeof(string))]
        [Required(AllowEmptyStrings = false)]
        [MaxLength(4, ErrorMessage = "The maxium characters")]
        public string Sexo { get; set; }

        [XmlElement(ElementName = "depto", Type = typeof(string))]
        [Required(AllowEmptyStrings = false)]
        [MaxLength(50)]
        public string Depto { get; set; }

        [XmlElement(ElementName = "nombre", Type = typeof(string))]
        [Required(AllowEmptyStrings = false)]
        [MaxLength(50)]
        public string Nombre { get; set; }

        [XmlElement(ElementName = "claseCertificadoFD", Type = typeof(string))]
        [Required(AllowEmptyStrings = false)]
        [MaxLength(1)]
        public string ClaseCertificadoFD { get; set; }

        [XmlElement(ElementName = "domicilio", Type = typeof(string))]
        [Required(AllowEmptyStrings = false)]
        [MaxLength(100)]
        public string Domicilio { get; set; }
    }
}
