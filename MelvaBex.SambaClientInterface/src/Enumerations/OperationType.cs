/*
 * CRUD operation kinds numbered 1 to 4, so default(OperationType), which is 0, matches no named
 * member.
 */
namespace MelvaBex.SambaClientInterface.Enumerations
{
    public enum OperationType
    {
        Create = 1,
        Read = 2,
        Update = 3,
        Delete = 4,
    }
}
