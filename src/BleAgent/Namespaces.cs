// Namespaces that files import but that hold no type: declared so those using lines compile.
namespace BleAgent.Interface
{
}
