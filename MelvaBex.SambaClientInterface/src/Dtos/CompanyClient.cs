/*
 * Carries a client's code, name and contact id alongside the inherited Id.
 */
namespace MelvaBex.SambaClientInterface.Dtos
{
    public class CompanyClient : BaseDto
    {
        public string Code { get; set; }

        public string Name { get; set; }

        public string ContactId { get; set; }
    }
}
