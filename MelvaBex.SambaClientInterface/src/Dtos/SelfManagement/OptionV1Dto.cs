/*
 * Option with code, description and an int Id that defaults to 0.
 */
namespace MelvaBex.SambaClientInterface.Dtos.SelfManagement
{
    public class OptionV1Dto
    {
        public string Code { get; set; }
        public string Description{ get; set; }
        public int Id{ get;set;}
    }
}
