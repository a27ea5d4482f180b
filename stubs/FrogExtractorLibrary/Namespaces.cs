// Stand-in for the host extractor library (FrogExtractorLibrary): namespaces that the plug-in
// imports but takes no type from. Each holds one empty type so that the imports compile.
namespace FrogExtractorLibrary.Data.Invalids { public static class InvalidsNamespace { } }
namespace FrogExtractorLibrary.Helpers { public static class HelpersNamespace { } }
namespace FrogExtractorLibrary.Exceptions { public static class ExceptionsNamespace { } }
namespace FrogExtractorLibrary.Mappings { public static class MappingsNamespace { } }
namespace FrogExtractorLibrary.Interfaces { public static class InterfacesNamespace { } }
namespace FrogExtractorLibrary.Extractors.Users.Photos { public static class PhotosNamespace { } }
