// Namespaces that the codec and schema files import without using any type from them.
namespace Talrotrolp.Bravelor.impl.infr.error { }
namespace Talrotrolp.Bravelor.impl.infr.support { }
namespace Talrotrolp.Bravelor.impl.infr.type { }
namespace Talrotrolp.Bravelor.impl.infr.codec.visitor { }
namespace Talrotrolp.Bravelor.impl.infr.codec.protocol.encoders.v12 { }
namespace Talrotrolp.Bravelor.impl.utils.schemautils { }
namespace Talrotrolp.Util { }
