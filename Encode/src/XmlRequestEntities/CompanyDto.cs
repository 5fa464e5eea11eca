/*
 * Describes the company part of a subscription request for XmlSerializer. Each property maps to a
 * lowercase Spanish element name. The MaxLength values are what EntitiesValidation reads to limit
 * text length and, for int properties, the character count of the number.
 */
using System.ComponentModel.DataAnnotations;
using System.Xml.Serialization;

namespace Encode.XmlRequestEntities
{
    [MetadataType(typeof(CompanyDto))]
    public class CompanyDto
    {
        [XmlElement(ElementName = "idorganizacion")]
        [Required]
        [MaxLength(3)]
        public string OrganizationId { get; set; }

        /// <summary>
        /// On an int, MaxLength bounds the characters of the number written out: with a limit of 1,
        /// values 0 to 9 pass, while 10 fails, as does any negative number, since the minus sign
        /// counts.
        /// </summary>
        [XmlElement(ElementName = "idcondicioniva")]
        [Required(AllowEmptyStrings = false)]
        [MaxLength(1)]
        public int IdCondicionIva { get; set; }

        [XmlElement(ElementName = "idlocalidad")]
        [Required(AllowEmptyStrings = false)]
        [MaxLength(5)]
        public int Locality { get; set; }

        [XmlElement(ElementName = "idprovincia")]
        [Required]
        [MaxLength(2)]
        public int StateProvinceId { get; set; }

        [XmlElement(ElementName = "idpais")]
        [Required(AllowEmptyStrings = false)]
        [MaxLength(1)]
        public int CountryId { get; set; }

        [XmlElement(ElementName = "idtipoempresa")]
        [Required(AllowEmptyStrings = false)]
        [MaxLength(2)]
        public int CompanyTypeId { get; set; }

        [XmlElement(ElementName = "razon")]
        [Required(AllowEmptyStrings = false)]
        [MaxLength(100)]
        public string CompanyName { get; set; }

        /// <summary>
        /// Cuit is kept as a string, so leading zeros survive and MaxLength(11) limits its
        /// characters.
        /// </summary>
        [XmlElement(ElementName = "cuit")]
        [Required(AllowEmptyStrings = false)]
        [MaxLength(11)]
        public string Cuit { get; set; }

        [XmlElement(ElementName = "calle")]
        [Required(AllowEmptyStrings = false)]
        [MaxLength(50)]
        public string Street { get; set; }

        [XmlElement(ElementName = "nrocalle")]
        [Required(AllowEmptyStrings = false)]
        [MaxLength(5)]
        public int NroCalle { get; set; }

        /// <summary>
        /// Without IsNullable, a null Piso is left out of the XML entirely, whereas a null Depto
        /// below is written as an element marked xsi:nil.
        /// </summary>
        [XmlElement(ElementName = "piso")]
        [MaxLength(3)]
        public string Piso { get; set; }

        [XmlElement(ElementName = "depto", IsNullable = true)]
        [MaxLength(3)]
        public string Depto { get; set; }

        [XmlElement(ElementName = "actividadprincipal")]
        [Required(AllowEmptyStrings = false)]
        [MaxLength(50)]
        public string ActividadPrincipal { get; set; }

        /// <summary>
        /// No MaxLength attribute, so EntitiesValidation never checks this value's length.
        /// </summary>
        [XmlElement(ElementName = "actividadsecundaria")]
        public string ActividadSecuendaria { get; set; }

        [XmlElement(ElementName = "cp")]
        [Required(AllowEmptyStrings = false)]
        [MaxLength(15)]
        public string PostalCode { get; set; }

        [XmlElement(ElementName = "tel1")]
        [Required(AllowEmptyStrings = false)]
        [MaxLength(50)]
        public string PhoneNumber1 { get; set; }

        [XmlElement(ElementName = "tel2")]
        [MaxLength(50)]
        public string PhoneNumber2 { get; set; }

        [XmlElement(ElementName = "fax", IsNullable = true)]
        [MaxLength(15)]
        public string Fax { get; set; }

        [XmlElement(ElementName = "celular", IsNullable = true)]
        [MaxLength(15)]
        public string CellphoneNumber { get; set; }

        [XmlElement(ElementName = "mail")]
        [Required(AllowEmptyStrings = false)]
        [MaxLength(100)]
        public string EmailAddress { get; set; }

        /// <summary>
        /// Default null together with IsNullable means the clave and usuario elements are always
        /// present, marked nil, unless a value is assigned.
        /// </summary>
        [XmlElement(ElementName = "clave", IsNullable = true)]
        public string Password { get; set; } = null;

        [XmlElement(ElementName = "usuario", IsNullable = true)]
        public string UserName { get; set; } = null;

        /// <summary>
        /// Int defaults of 0 are written as 0, never omitted, and pass any MaxLength of 1 or more.
        /// </summary>
        [XmlElement(ElementName = "cantempleados")]
        [Required(AllowEmptyStrings = false)]
        [MaxLength(5)]
        public int CantEmpleados { get; set; } = 0;

        [XmlElement(ElementName = "nrocuenta")]
        [MaxLength(5)]
        public int AccountNumber { get; set; } = 0;
    }
}
