/*
 * Runs a certificate enrolment sequence against one repository. It sends a subscription XML
 * request whose reply code steers the rest, looks up a distinguished name, and uploads a PKCS#10
 * request built from that name and a fresh key pair. It then downloads the issued certificate.
 * Each step needs the previous step's output, and the reply code is reused for both the name
 * lookup and the certificate download.
 */
using System;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Encode;
using Encode.PKCS;
using Encode.Utilities;
using Encode.XmlRequestEntities;

namespace Examples
{
    /// <summary>
    /// encode [cuil] [cuit]: sends a subscription request to the service named by EncodeServiceUrl, fetches its
    /// distinguished name, uploads a PKCS#10 request for a new key pair and prints the issued certificate.
    /// </summary>
    static class EncodeExample
    {
        public static void Run(string[] args)
        {
            // The CUIL feeds the subscriber's number and, through characters 2 to 9, the document
            // number. For 20301234565, Substring(2, 8) gives 30123456; a value shorter than 10
            // characters throws.
            var cuil = args.Length > 0 ? args[0] : "20301234565";
            var cuit = args.Length > 1 ? args[1] : "30712345671";
            const string provider = "Microsoft Enhanced Cryptographic Provider v1.0";

            var subscription = new SubscriptionDto
            {
                Company = new CompanyDto
                {
                    OrganizationId = "EMP", UserName = cuit, Password = "1", IdCondicionIva = 1, Locality = 4001, StateProvinceId = 4, CountryId = 1,
                    CompanyTypeId = 1, CompanyName = "EXAMPLE COMPANY SA", Cuit = cuit, Street = "CORDOBA", NroCalle = 200, Piso = "3",
                    ActividadPrincipal = "620100", ActividadSecuendaria = "", PostalCode = "2000", PhoneNumber1 = "341 555 0100", PhoneNumber2 = "",
                    EmailAddress = "employer@example.com", Depto = "", Fax = "", CellphoneNumber = "",
                },
                Subscriber = new SubscriberDto
                {
                    Apellido = "WORKER", Nombre = "JUAN", Cuil = long.Parse(cuil), TipoDocumento = "DNI", NumeroDocumento = int.Parse(cuil.Substring(2, 8)),
                    FechaNacimiento = "15/03/1990", Cargo = 4, Proveedor = provider, FormaPago = "VP", Ar = 31, EmailAddress = "employee@example.com",
                    Sexo = "M", Depto = "", ClaseCertificadoFD = "B", Domicilio = "SAN MARTIN 100",
                },
            };

            var repo = new EncodeRepository();
            var reply = Serializer.XmlDeserialize<EncodeSubscriptionResponceDto>(
                repo.SendRequest(Serializer.ObjectToStringXML(subscription, new CultureInfo("es-ES"))));
            Console.WriteLine("Subscription request answered " + reply.Respuesta);
            // A reply starting with a minus sign ends the run before any name, key or upload is
            // requested.
            if (reply.Respuesta.StartsWith("-"))
                return;

            // Each row becomes attribute=value, and the rows are joined with a comma and a space.
            // For example, rows (CN, X) and (C, AR) give CN=X, C=AR.
            var dn = string.Join(", ", repo.GetDistinguishedName(cuil, cuit, reply.Respuesta).Rows.Cast<DataRow>().Select(r => r["atributo"] + "=" + r["valor"]));
            Console.WriteLine("Distinguished name: " + dn);

            var keyPair = PKCS10Generator.AsymentricCipherKeyPairGenerator(2048);
            var upload = repo.UploadRequest(cuil, cuit, "EMP", PKCS10Generator.GenerateRequest(dn, provider, "1101111000011", keyPair), "B");
            // Only the first row of the upload result is shown, so an empty result table throws
            // here.
            Console.WriteLine("PKCS#10 request uploaded: " + upload.Rows[0]["codigo"] + " " + upload.Rows[0]["descripcion"]);

            var certificate = new X509Certificate2(Encoding.UTF8.GetBytes(repo.GetMovilCertificate(cuil, cuit, "EMP", reply.Respuesta)));
            Console.WriteLine("Certificate subject: " + certificate.Subject);
            // NotAfter is given in local time.
            Console.WriteLine("Certificate expires: " + certificate.NotAfter.ToString("yyyy-MM-dd HH:mm"));
        }
    }
}
