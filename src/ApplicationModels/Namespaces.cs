// Namespaces that files import but that hold no type: declared so those using lines compile.
namespace ApplicationModels.Dtos
{
}

namespace ApplicationModels.Interface
{
}

namespace ApplicationModels.Repositories
{
}

namespace ApplicationModels.StorageDto.Authentication
{
}

namespace ApplicationModels.Models.Http
{
}

namespace ApplicationModels.Models.Consent
{
}

namespace ApplicationModels.Thirdparty.DFUUpdata.Model
{
}
