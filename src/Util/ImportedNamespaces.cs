// Namespaces that files import without using any type from them.
namespace OpenSource.Util { }
namespace OpenSource.Util.Base { }
namespace Talrotro.Blpapi.Internal { }
