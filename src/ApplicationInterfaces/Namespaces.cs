// Namespaces that files import but that hold no type: declared so those using lines compile.
namespace ApplicationInterfaces.PairingDevice
{
}

namespace ApplicationInterfaces.UnitOfWork
{
}

namespace ApplicationInterfaces.Services.Service
{
}
