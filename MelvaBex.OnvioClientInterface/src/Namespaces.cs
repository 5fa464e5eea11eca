// Namespaces that some files import but whose members none of them use.
namespace MelvaBex.OnvioClientInterface.Domain.Constants
{
}

namespace MelvaBex.OnvioClientInterface.Domain.RetryPolicies
{
}

namespace MelvaBex.OnvioClientInterface.Resources
{
}
