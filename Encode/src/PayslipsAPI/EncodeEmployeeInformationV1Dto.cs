/*
 * Employee data for the certificate authority: only Gender, as text.
 */
namespace Encode.PayslipsAPI
{
    public class EncodeEmployeeInformationV1Dto
    {
        public string Gender { get; set; }
    }
}
