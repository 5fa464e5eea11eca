/*
 * Contract for reading values tied to the current request: correlation identifiers (parent, root,
 * transaction), session and user identifiers, product details, error and logging flags, and the
 * raw cookies and headers.
 */
namespace MelvaBex.Bcl.Core.Diagnostics
{
    using System.Collections.Specialized;
    using System.Web;

    public interface IRequestValuesService
    {
        string GetParentGuid();

        string GetRootGuid();

        string GetTransactionGuid();

        string GetSessionId();

        string GetUserGuid();

        string GetProduct();

        string GetBusinessUnit();

        bool GetErrored();

        bool GetLogVerticalTransaction();

        string GetApi();

        string GetMetaInfo();

        string GetLogProfile();

        string GetProductView();

        string GetCallStackHash();

        HttpCookieCollection GetCookies();

        NameValueCollection GetHeaders();

        string GetHeader(string name);
    }
}
