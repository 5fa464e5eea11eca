/*
 * Builds the sample subscription and chains the repository calls the service tests share: send a
 * subscription and read its reply, turn a distinguished-name table into subject text, and make a
 * PKCS#10 request from it. The provider name and configuration bits are passed into each request,
 * and the rules tests check them against the same constants.
 */
using System.Data;
using System.Globalization;
using System.Linq;
using Encode;
using Encode.PKCS;
using Encode.Utilities;
using Encode.XmlRequestEntities;

namespace Backend.Tests.EncodeTests
{
    /// <summary>A subscription as 007 builds it, and the issuance steps as 007 joins them.</summary>
    internal static class EncodeSamples
    {
        /// <summary>
        /// The provider name written into each request; the service tests also look for it in the
        /// provider lookup list.
        /// </summary>
        public const string Provider = "Microsoft Enhanced Cryptographic Provider v1.0";
        /// <summary>
        /// One character per bit of the configuration bit string placed in each request.
        /// </summary>
        public const string ConfigBits = "1101111000011";

        /// <summary>
        /// Every company field derives from the CUIT, so subscriptions with different CUITs do not
        /// collide. NumeroDocumento takes the eight digits after the first two of the CUIL, so
        /// 20301234565 gives 30123456.
        /// </summary>
        public static SubscriptionDto Subscription(long cuil, string cuit) => new SubscriptionDto
        {
            Company = new CompanyDto
            {
                UserName = cuit, Password = "7", OrganizationId = "EMP", IdCondicionIva = 1, Locality = 2001, StateProvinceId = 2,
                CountryId = 1, CompanyTypeId = 1, CompanyName = "EXAMPLE COMPANY " + cuit, Cuit = cuit, Street = "AV SIEMPRE VIVA",
                NroCalle = 742, Piso = "3", ActividadPrincipal = "620100", ActividadSecuendaria = "", PostalCode = "1900",
                PhoneNumber1 = "221 555 0100", PhoneNumber2 = "", EmailAddress = "company@example.com", Depto = "", Fax = "", CellphoneNumber = "",
            },
            Subscriber = new SubscriberDto
            {
                Apellido = "WORKER", Nombre = "JUAN", Ar = 31, TipoDocumento = "DNI", NumeroDocumento = int.Parse(cuil.ToString().Substring(2, 8)),
                Sexo = "M", EmailAddress = "employee@example.com", Cuil = cuil, FechaNacimiento = "01/02/1990", ClaseCertificadoFD = "B",
                Cargo = 4, Proveedor = Provider, FormaPago = "VP", Depto = "", Domicilio = "CALLE 1",
            },
        };

        /// <summary>
        /// Serializes the subscription, sends it, and returns the reply's Respuesta field, which
        /// the service tests treat as the new request id.
        /// </summary>
        public static string Send(EncodeRepository repo, SubscriptionDto subscription) =>
            Serializer.XmlDeserialize<EncodeSubscriptionResponceDto>(
                repo.SendRequest(Serializer.ObjectToStringXML(subscription, new CultureInfo("es-ES")))).Respuesta;

        /// <summary>
        /// Joins the rows as atributo=valor pairs separated by ", ", in row order, for example
        /// "C=AR, O=EXAMPLE SA".
        /// </summary>
        public static string DnText(DataTable dn) =>
            string.Join(", ", dn.Rows.Cast<DataRow>().Select(r => r["atributo"] + "=" + r["valor"]));

        public static string Request(DataTable dn, Org.BouncyCastle.Crypto.AsymmetricCipherKeyPair keys) =>
            PKCS10Generator.GenerateRequest(DnText(dn), Provider, ConfigBits, keys);
    }
}
