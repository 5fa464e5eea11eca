/*
 * Checks the rules the Encode repository and its helpers keep without reaching a service: argument
 * guards, the XML written for a subscription and read from its reply, the PKCS#10 request text,
 * and property length checks. Each test builds its own data from the shared sample subscription,
 * so no test depends on another.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Encode;
using Encode.mitalio;
using Encode.PKCS;
using Encode.Utilities;
using Encode.XmlRequestEntities;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Pkcs;
using Xunit;
using static Backend.Tests.EncodeTests.EncodeSamples;

namespace Backend.Tests.EncodeTests
{
    /// <summary>The rules the Encode jobs rest on: argument checks, the XML shapes, the PKCS#10 request, length checks.</summary>
    public class EncodeRulesTests
    {
        [Fact]
        public void Guard_RejectsEmptyArgumentsBeforeAnyCall()
        {
            // Nothing listens on this address: a call that got through would fail with a WebException.
            var repo = new EncodeRepository(new wsEncode { Url = "http://127.0.0.1:9/wsEncode" });

            // Assert.Throws requires the exact type, so these lines also pin which calls report
            // ArgumentNullException and which report the base ArgumentException.
            Assert.Throws<ArgumentNullException>(() => new EncodeRepository(null));
            // A single space counts as empty, as do the empty string in the upload and the tab in
            // the request lookup below.
            Assert.Throws<ArgumentException>(() => repo.SendRequest(" "));
            Assert.Throws<ArgumentNullException>(() => repo.GetDistinguishedName("20301234565", null, "1000"));
            Assert.Throws<ArgumentException>(() => repo.UploadRequest("20301234565", "30712345671", "EMP", "", "B"));
            Assert.Throws<ArgumentNullException>(() => repo.PagarOnline(null));
            Assert.Throws<ArgumentException>(() => repo.ObtenerSolicitudPorId("user", "\t", "token", 1));
        }

        [Fact]
        public void SubscriptionXml_HasTheElementsInDeclarationOrder_AndTheReplyIsRead()
        {
            var subscription = Subscription(20301234565, "30712345671");
            // A null password must still be written, as an element marked xsi:nil, rather than
            // being left out.
            subscription.Company.Password = null;
            // Serialized with the es-ES culture, the same culture the samples use when sending a
            // real subscription.
            var root = XElement.Parse(Serializer.ObjectToStringXML(subscription, new CultureInfo("es-ES")));

            Assert.Equal("Suscripcion", root.Name.LocalName);
            // Element order follows the declaration order of the DTO properties; the expected
            // names are the XML names, not the C# property names.
            Assert.Equal(new[] { "empresa", "suscriptor" }, root.Elements().Select(e => e.Name.LocalName));
            Assert.Equal("idorganizacion idcondicioniva idlocalidad idprovincia idpais idtipoempresa razon cuit calle nrocalle piso depto actividadprincipal "
                         + "actividadsecundaria cp tel1 tel2 fax celular mail clave usuario cantempleados nrocuenta",
                string.Join(" ", root.Element("empresa").Elements().Select(e => e.Name.LocalName)));
            Assert.Equal("apellido cuil fechanacimiento cargo tipodocumento numerodocumento proveedor formapago ar mail sexo depto nombre claseCertificadoFD domicilio",
                string.Join(" ", root.Element("suscriptor").Elements().Select(e => e.Name.LocalName)));
            Assert.Equal("true", (string)root.Element("empresa").Element("clave").Attribute(XNamespace.Get("http://www.w3.org/2001/XMLSchema-instance") + "nil"));

            // The reply is read by element name, so the root name Respuesta and the mixed-case
            // ClaseCert must match exactly.
            var reply = Serializer.XmlDeserialize<EncodeSubscriptionResponceDto>(
                "<Respuesta><cuil>20301234565</cuil><cuit>30712345671</cuit><idaplicacion>EMP</idaplicacion><ClaseCert>B</ClaseCert><respuesta>1000</respuesta></Respuesta>");
            Assert.Equal(new[] { "20301234565", "30712345671", "EMP", "B", "1000" }, new[] { reply.Cuil, reply.Cuit, reply.IdAplicacion, reply.ClaseCert, reply.Respuesta });
        }

        [Fact]
        public void Pkcs10Request_VerifiesWithItsKeyPair_AndCarriesNameAndProvider()
        {
            // A 1024-bit key pair keeps the test fast; the service tests use the same generator.
            var keys = PKCS10Generator.AsymentricCipherKeyPairGenerator(1024);
            var pem = PKCS10Generator.GenerateRequest("C=AR, O=EXAMPLE SA, CN=WORKER JUAN, SERIALNUMBER=CUIL 20301234565", Provider, ConfigBits, keys);

            Assert.StartsWith("-----BEGIN CERTIFICATE REQUEST-----", pem);
            var request = (Pkcs10CertificationRequest)new PemReader(new StringReader(pem)).ReadObject();
            // Verify checks the request signature against the public key, proving the request was
            // signed with the matching private key.
            Assert.True(request.Verify(keys.Public));
            Assert.Equal(keys.Public, request.GetPublicKey());
            Assert.True(request.GetCertificationRequestInfo().Subject.Equivalent(new X509Name("C=AR, O=EXAMPLE SA, CN=WORKER JUAN, SERIALNUMBER=CUIL 20301234565"), true));
            // The first request attribute holds a sequence: item 1 is the provider name as a
            // BMPString and item 2 is the configuration bit string.
            var csp = (Asn1Sequence)AttributePkcs.GetInstance(request.GetCertificationRequestInfo().Attributes[0]).AttrValues[0];
            Assert.Equal(Provider, ((DerBmpString)csp[1]).GetString());
            // Each byte is expanded to bits, most significant first, so 0xA0 becomes 10100000. The
            // 13 configured bits are padded to 16, and Substring drops the 3 padding bits.
            Assert.Equal(ConfigBits, string.Concat(((DerBitString)csp[2]).GetBytes().SelectMany(b => Enumerable.Range(0, 8).Select(i => (b >> (7 - i)) & 1))).Substring(0, ConfigBits.Length));
            // A configuration string of "12" is rejected with ArgumentException before any request
            // is built.
            Assert.Throws<ArgumentException>(() => PKCS10Generator.GenerateRequest("CN=X", Provider, "12", keys));
        }

        [Fact]
        public void ValidatePropertiesLength_ReportsIntAndStringPropertiesOverTheirMaxLength()
        {
            var company = Subscription(20301234565, "30712345671").Company;
            // The unchanged sample company yields no errors. The same list is passed in and
            // returned, so errors add to whatever the caller supplies.
            Assert.Empty(EntitiesValidation.ValidatePropertiesLength(company, new List<Exception>()));

            // One digit longer than the eleven-digit sample, which the test expects to be
            // reported.
            company.Cuit = "307123456712";
            // The sample's 1 passes and 10 is reported, so an int is measured against its maximum
            // length too.
            company.IdCondicionIva = 10;
            // A null string produces no error; only the two overlong values appear below.
            company.Depto = null;
            var errors = EntitiesValidation.ValidatePropertiesLength(company, new List<Exception>());
            // Each message is the property name joined directly to the full name of the
            // MaxLengthAttribute type, with no separator.
            Assert.Equal(new[] { "IdCondicionIvaSystem.ComponentModel.DataAnnotations.MaxLengthAttribute", "CuitSystem.ComponentModel.DataAnnotations.MaxLengthAttribute" },
                errors.Select(e => e.Message));
            Assert.All(errors, e => Assert.IsType<FormatException>(e));
        }
    }
}
